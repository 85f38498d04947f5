/*
 * Shows one featured house ad as a full-screen overlay that fades in and out, reached through a
 * static singleton so other code can call Show and Close without a reference. A Show call picks a
 * random ad from HouseAd's lists, checks the gameplay frequency gate, loads the texture at zero
 * alpha and schedules ShowInternal after a delay. Update then ramps the alpha up over fadeDelay
 * seconds, and a close ramps the same counter back to zero before CloseInternal hides the parent
 * and raises OnCloseFeaturedUi. The static flags enable, show, close and counter hold the fade
 * state, and the component is disabled between fades so Update runs only during one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

    public class FeaturedAdUi : MonoBehaviour
    {

        /// <summary>
        /// Reads through the singleton, so Awake must have set self before this is used.
        /// </summary>
        public static bool isOpen
        {
            get { return self._isOpen; }
        }

        [SerializeField]
        private GameObject parent;

        [SerializeField]
        private float fadeDelay = 0.5f;
        [SerializeField]
        private float loadDelay = 0.5f;

        /// <summary>
        /// Divided by 255 in Update, so 115 gives the background a final alpha of about 0.45.
        /// </summary>
        [RangeAttribute(0, 255)]
        [SerializeField]
        private int overlayFade = 115;

        [SerializeField]
        private Image featuredAdBg;
        [SerializeField]
        private RawImage featuredAd;
        [SerializeField]
        private Image closeImage;

        [SerializeField]
        private bool closeTransition = true;

        /// <summary>
        /// Ads are allowed only on gameplay counts that are multiples of this; zero or less blocks
        /// every ad.
        /// </summary>
        [SerializeField]
        private int frequency = 18;

        [SerializeField]
        private bool firstTimeAutoLoad;

        private static Action afterShownFeaturedUiAction;

        public event Action<HouseAdInfo> OnShowFeaturedUi;
        public event Action<HouseAdInfo> OnCloseFeaturedUi;

        private static FeaturedAdUi self;
        private static HouseAdInfo _featuredAdInfo;

        private static bool enable, show, close;
        private static float counter;
        private static bool enableImageClick;
        private bool _isOpen;

        private static bool setHouseAdEvent;
        /// <summary>
        /// ShowFeatureAdAfterLoadedHouseAd auto-shows only if HouseAd finishes loading within
        /// houseAdLoadDelay seconds of this time.
        /// </summary>
        private static DateTime setOnHouseAdLoadCompleteEventTime;
        private float houseAdLoadDelay = 2;
        /// <summary>
        /// Starts at -1 so the first request is never treated as the same gameplay as the last
        /// shown ad.
        /// </summary>
        private static int gameplayForFeaturedAd = -1;


        // Use this for initialization
        private void Awake()
        {
            // Only the first instance becomes the singleton and registers the HouseAd handlers.
            if (self == null)
            {
                self = this;
                SetHouseAdEvent();
            }
        }

        // Use this for initialization
        private void Start()
        {
            // The overlay stays hidden and Update stays off until a Show activates them.
            parent.SetActive(false);
            Reset();
        }


        public static void Close()
        {
            self.OnClickCloseButton();
        }


        public void OnClickCloseButton()
        {
            // With closeTransition on, a second tap during the fade-out is ignored because close
            // is already set. A close during the fade-in stops the fade-in and fades out from full.
            if (!close && closeTransition)
            {
                show = false;
                counter = fadeDelay;
                enabled = true;
                close = true;
                enable = true;
                enableImageClick = false;
            }
            else if (!closeTransition)
            {
                enable = false;
                enableImageClick = false;
                parent.SetActive(false);


                _isOpen = false;

                if (OnCloseFeaturedUi != null)
                {
                    OnCloseFeaturedUi(_featuredAdInfo);
                }
            }
        }

        private void CloseInternal()
        {
            parent.SetActive(false);

            _isOpen = false;

            if (OnCloseFeaturedUi != null)
            {
                OnCloseFeaturedUi(_featuredAdInfo);
            }
        }


        // Update is called once per frame
        private void Update()
        {
            if (enable)
            {
                if (show)
                {
                    // With fadeDelay 0.5 and counter 0.25, the ad and close image reach alpha 0.5
                    // and the background 115*0.25/0.5/255, about 0.23.
                    counter += Time.deltaTime;
                    if (counter <= fadeDelay)
                    {
                        SetAlpha(featuredAdBg, overlayFade*counter/fadeDelay/255f);
                        SetAlpha(counter/fadeDelay);
                    }
                    else
                    {
                        // Once counter passes fadeDelay, clicks are accepted, Reset stops Update,
                        // and alpha is set to exactly 1 because the last frame may have stopped
                        // short of it.
                        enableImageClick = true;
                        Reset();
                        SetAlpha(1);

                        // The callback runs once per fade-in and is then cleared.
                        if (afterShownFeaturedUiAction != null)
                        {
                            afterShownFeaturedUiAction();
                            afterShownFeaturedUiAction = null;
                        }
                    }
                }

                if (close)
                {
                    // Counts down from the fadeDelay that OnClickCloseButton stored, so alpha
                    // falls from 1 to 0.
                    counter -= Time.deltaTime;
                    if (counter >= 0)
                    {
                        SetAlpha(featuredAdBg, overlayFade*counter/fadeDelay/255f);
                        SetAlpha(counter/fadeDelay);
                    }
                    else
                    {
                        // Reset runs first so the flags are clear and Update is off before the
                        // close event fires.
                        Reset();
                        CloseInternal();
                    }
                }
            }
        }

        private static void SetAlpha(MaskableGraphic graphic, float alpha)
        {
            graphic.color = new Color(graphic.color.r, graphic.color.g, graphic.color.b, alpha);
        }

        private static void SetAlpha(float alpha)
        {
            SetAlpha(self.featuredAd, alpha);
            SetAlpha(self.closeImage, alpha);
        }

        private void Reset()
        {
            show = close = false;
            counter = 0;
            enable = false;
            enabled = false;
        }

        public static bool Show(Action callback)
        {
            // Uses gameplay count 0, which passes the gate whenever frequency is positive, unless
            // 0 was the last shown count.
            return Show(0, true, 0.0f, callback);
        }

        public static bool Show(int currentGamePlayed = 0, bool skipSameGameplay = true, float delay = 0.0f, Action callback = null)
        {
            // Stored before the checks, so it replaces any callback still pending.
            afterShownFeaturedUiAction = callback;

            if (self._isOpen)
                return true;

            if (!IsAvailableFeaturedAd(currentGamePlayed, skipSameGameplay))
                return false;

            HouseAdInfo houseAd = new HouseAdInfo();
            bool hasAd = false;

            // Prefers ads from a ready HouseAd and otherwise falls back to the preloaded list.
            if (HouseAd.isReady && HouseAd.allPerfectFeaturedAd.Length > 0)
                hasAd = HouseAd.GetRandomFeaturedAd(HouseAd.allPerfectFeaturedAd, out houseAd, false);

            else if (HouseAd.allPerfectPreloadedFeaturedAd.Length > 0)
                hasAd = HouseAd.GetRandomFeaturedAd(HouseAd.allPerfectPreloadedFeaturedAd, out houseAd, false);

            if (hasAd)
            {
                Show(houseAd, currentGamePlayed, skipSameGameplay, delay);
                return true;
            }

            return false;
        }

        private static void Show(HouseAdInfo houseAd, int currentGamePlayed, bool skipSameGameplay = true, float delay = 0.0f)
        {
            if (self._isOpen)
                return;

            if (!IsAvailableFeaturedAd(currentGamePlayed, skipSameGameplay))
                return;

            // A delay of zero or less falls back to loadDelay, so the overlay appears at once only
            // if loadDelay is also zero.
            if (delay <= 0.0f)
                delay = self.loadDelay;

            enableImageClick = false;

            _featuredAdInfo = houseAd;
            self.featuredAd.texture = _featuredAdInfo.featuredAdInfo.texture;
            // Alphas are zeroed before the parent is activated so the overlay never shows at full
            // alpha before the fade.
            SetAlpha(self.featuredAdBg, 0);
            SetAlpha(0);

            if (delay > 0.0f)
                self.Invoke("ShowInternal", delay);
            else
                self.ShowInternal();

            // Recorded so a later request with the same count is skipped when skipSameGameplay is
            // set.
            gameplayForFeaturedAd = currentGamePlayed;
        }


        private void OnHouseAdJsonRequestComplete(bool success, string jsonString)
        {
            // On a failed request a random preloaded ad is shown at once; on success with HouseAd
            // not ready, a preloaded ad is shown after houseAdLoadDelay seconds.
            if (firstTimeAutoLoad)
            {
                if (!success && HouseAd.totalPerfectPreloadedFeaturedAd > 0)
                    Show(HouseAd.allPerfectPreloadedFeaturedAd[UnityEngine.Random.Range(0, HouseAd.totalPerfectPreloadedFeaturedAd)], 0, true, 0.0f);

                if (success && !HouseAd.isReady && HouseAd.totalPerfectPreloadedFeaturedAd > 0)
                    Invoke("ShowFeaturedAdIfHouseAdNotReady", houseAdLoadDelay);
            }
        }

        /// <summary>
        /// Called by name through Invoke after the load delay.
        /// </summary>
        private void ShowInternal()
        {
            parent.SetActive(true);

            _isOpen = true;

            if (OnShowFeaturedUi != null)
            {
                OnShowFeaturedUi(_featuredAdInfo);
            }

            show = true;
            enable = enabled = true;
        }

        private void ShowFeatureAdAfterLoadedHouseAd()
        {
            if (firstTimeAutoLoad)
            {
                // Show() with defaults uses gameplay count 0, so this fires only for the first
                // load that completes within the delay window.
                if (DateTime.Now.Subtract(setOnHouseAdLoadCompleteEventTime).TotalSeconds < houseAdLoadDelay)
                    Show();
            }
        }

        private void ShowFeaturedAdIfHouseAdNotReady()
        {
            Show(HouseAd.allPerfectPreloadedFeaturedAd[UnityEngine.Random.Range(0, HouseAd.totalPerfectPreloadedFeaturedAd)], 0, true, 0.0f);
        }

        public void OnClickAdImage()
        {
            // Clicks are ignored during the fade-in and once a close has started, since both leave
            // this false.
            if (enableImageClick)
            {
                Application.OpenURL(_featuredAdInfo.GetPlatformBasedUrl());
                OnClickCloseButton();
            }
        }

        /// <summary>
        /// With frequency 18, counts 0, 18 and 36 pass and 5 does not; with skipSameGameplay, a
        /// count equal to the last shown one fails first.
        /// </summary>
        private static bool IsAvailableFeaturedAd(int currentGamePlayed, bool skipSameGameplay)
        {
            if (skipSameGameplay && currentGamePlayed == gameplayForFeaturedAd)
                return false;

            if (currentGamePlayed == 0)
                if (self.frequency > 0)
                    return true;

            if (self.frequency > 0 && (currentGamePlayed % self.frequency) == 0)
                return true;

            return false;
        }

        private void SetHouseAdEvent()
        {
            // The static flag keeps the handlers from being added twice while it stays set.
            if (!setHouseAdEvent)
            {
                setHouseAdEvent = true;

                HouseAd.OnHouseAdLoadComplete += ShowFeatureAdAfterLoadedHouseAd;
                HouseAd.OnJsonRequestComplete += OnHouseAdJsonRequestComplete;
                setOnHouseAdLoadCompleteEventTime = DateTime.Now;
            }
        }
    }
