using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityApp.Foundation
{
    public enum UiViewName
    {
        Menu,
        Hud,
        Stats,
        Language,
        MoreGames
    }

    [System.Serializable]
    public class UiConfig
    {
        public Image uiOverlay;
        public UiViewName firstView;
        public float fadeTime = 0.15f;
    }

    /// <summary>
    /// Static owner of the views: one is open at a time, and a change fades the overlay in over the
    /// old view and out over the new one.
    /// </summary>
    public static class UiManager
    {
        /// <summary>
        /// The shared tap lock: a handler that starts a tap's work clears it and sets it back when
        /// done.
        /// </summary>
        public static bool eligibleForClick = true;

        public static bool isViewOnTransition { get; private set; }

        private static MonoBehaviour mono;
        private static UiConfig config;
        private static UiView currentView;
        private static readonly Dictionary<UiViewName, UiView> views = new Dictionary<UiViewName, UiView>();

        /// <summary>
        /// Registers every view of the scene, inactive ones too, hides them and opens the first.
        /// </summary>
        public static void Initialize(MonoBehaviour _mono, UiConfig _config, Action callback)
        {
            mono = _mono;
            config = _config;
            views.Clear();
            foreach (UiView view in UnityEngine.Object.FindObjectsOfType<UiView>(true))
            {
                // A view nested in another one (the tutorial panel) opens with it, not on its own.
                if (!IsNested(view))
                {
                    views[view.name.view] = view;
                    view.SetActive(false, false);
                }
            }
            ChangeView(config.firstView, callback);
        }

        private static bool IsNested(UiView view)
        {
            for (Transform parent = view.transform.parent; parent != null; parent = parent.parent)
            {
                if (parent.GetComponent<UiView>() != null)
                {
                    return true;
                }
            }
            return false;
        }

        public static UiView GetCurrentUiView()
        {
            return currentView;
        }

        public static void OnBackButtonPressed(UiView view)
        {
            if (view != null)
            {
                view.BackButtonPressed();
            }
        }

        /// <summary>
        /// Ignored while another change runs. The callback runs once the new view has opened.
        /// </summary>
        public static void ChangeView(UiViewName name, Action callback = null)
        {
            if (!isViewOnTransition)
            {
                isViewOnTransition = true;
                mono.StartCoroutine(Transition(views[name], callback));
            }
        }

        public static void FadeOut()
        {
            mono.StartCoroutine(Fade(config.uiOverlay.color.a, 0));
        }

        private static IEnumerator Transition(UiView next, Action callback)
        {
            UiView previous = currentView;
            if (previous != null)
            {
                previous.OnUiViewClosing();
                yield return Fade(0, 1);
                previous.SetActive(false);
            }

            currentView = next;
            next.SetActive(true);
            next.OnUiViewOpening();
            yield return Fade(1, 0);
            next.OnUiViewOpenFinish();

            if (previous != null)
            {
                previous.OnUiViewCloseFinish();
            }

            isViewOnTransition = false;
            if (callback != null)
            {
                callback();
            }
        }

        private static IEnumerator Fade(float from, float to)
        {
            for (float i = 0; i < 1; i += Time.deltaTime / config.fadeTime)
            {
                SetOverlayAlpha(Mathf.Lerp(from, to, i));
                yield return null;
            }
            SetOverlayAlpha(to);
        }

        private static void SetOverlayAlpha(float alpha)
        {
            Color color = config.uiOverlay.color;
            config.uiOverlay.color = new Color(color.r, color.g, color.b, alpha);
        }
    }
}
