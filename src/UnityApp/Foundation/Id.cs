/*
 * The AutoAuth and AndroidPermission enums, and Id, a serializable holder of one id string per
 * platform.
 */
using UnityEngine;

namespace UnityApp.Foundation
{
    public enum AutoAuth
    {
        /// <summary>
        /// Explicit values keep stored or serialized numbers meaningful if members are reordered.
        /// </summary>
        Yes = 0,
        No = 1
    }

    public enum AndroidPermission
    {
        WRITE_EXTERNAL_STORAGE
    }

    /// <summary>
    /// One game-service id per platform.
    /// </summary>
    [System.Serializable]
    public class Id
    {
        [SerializeField]
        private string android;

        [SerializeField]
        private string ios;

        public string GetPlatformBasedId()
        {
            return android;
        }
    }
}
