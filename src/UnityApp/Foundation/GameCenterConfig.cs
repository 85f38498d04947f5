/*
 * Passed to GameCenterManager.Initialize; autoAuth is the fallback auto-sign-in choice.
 */
using UnityEngine;
using System;

namespace UnityApp.Foundation
{
    [System.Serializable]
    public class GameCenterConfig
    {
        public AutoAuth autoAuth;
        public bool achievementCompletionBanner = true;
    }
}
