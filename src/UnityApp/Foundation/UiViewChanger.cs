/*
 * Button handler that, when taps are allowed, plays the button sound and asks UiManager for the
 * set view.
 */
using UnityEngine;

namespace UnityApp.Foundation
{
    /// <summary>
    /// A button's way to another view.
    /// </summary>
    public class UiViewChanger : MonoBehaviour
    {
        [SerializeField]
        private UiViewName view;

        public void ChangeView()
        {
            if (UiManager.eligibleForClick)
            {
                SoundManager.Play(SoundName.Button);
                UiManager.ChangeView(view);
            }
        }
    }
}
