/*
 * Base view type: UiManager keys views by the UiViewId in name and calls the opening and closing
 * hooks around its fades; subclasses override the empty virtual methods they need.
 */
using UnityEngine;

namespace UnityApp.Foundation
{
    [System.Serializable]
    public class UiViewId
    {
        public UiViewName view;
    }

    /// <summary>
    /// Base of the screens UiManager opens and closes; the hooks run in the order of a change.
    /// </summary>
    public class UiView : MonoBehaviour
    {
        /// <summary>
        /// Hides Component.name, so name here is the view id, not the object's name string.
        /// </summary>
        public new UiViewId name;

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnBackButtonPressed(UiView view)
        {
        }

        internal void BackButtonPressed()
        {
            OnBackButtonPressed(this);
        }

        public virtual void OnUiViewOpening()
        {
        }

        public virtual void OnUiViewOpenFinish()
        {
        }

        public virtual void OnUiViewClosing()
        {
        }

        public virtual void OnUiViewCloseFinish()
        {
        }

        /// <summary>
        /// UiManager passes false when hiding every view at start.
        /// </summary>
        public virtual void SetActive(bool active, bool raiseEvent = true)
        {
            gameObject.SetActive(active);
        }
    }
}
