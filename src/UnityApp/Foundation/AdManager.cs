/*
 * Wraps Google Mobile Ads: ShowBannerAd and Show first check a PlayerPrefs flag that RemoveAd
 * writes, then use the ad ids of AppConfig's scheme. The banner and interstitial are made once and
 * kept in static fields; the reward video uses the library's shared instance. Load failures are
 * only logged.
 */
using GoogleMobileAds.Api;
using UnityEngine;

namespace UnityApp.Foundation
{
    public enum AdType
    {
        Interstitial,
        RewardVideo
    }

    /// <summary>
    /// Read by Revival as the scheme of the pending revival offer.
    /// </summary>
    public enum AdSchemeType
    {
        ExpertVideoReviveScheme,
        PeriodicVideoReviveScheme
    }

    [System.Serializable]
    public class AdSchemeConfig
    {
        public AdSchemeType revivalScheme;
        public string bannerId;
        public string interstitialId;
        public string rewardVideoId;
    }

    [System.Serializable]
    public class RateAppConfig
    {
    }

    /// <summary>
    /// Banner, interstitial and reward video; none is shown once ads are removed.
    /// </summary>
    public static class AdManager
    {
        private const string REMOVE_AD = "remove_ad";

        private static BannerView banner;
        private static InterstitialAd interstitial;

        /// <summary>
        /// An unset key reads 0, so ads show until RemoveAd(true) stores 1.
        /// </summary>
        private static bool IsRemoved()
        {
            return PlayerPrefs.GetInt(REMOVE_AD) == 1;
        }

        public static void ShowBannerAd()
        {
            if (IsRemoved())
            {
                return;
            }
            // Created and loaded only on the first call; later calls just show the same banner, so
            // its load is not tried again here.
            if (banner == null)
            {
                banner = new BannerView(AppConfig.GetAdSchemeConfig().bannerId, AdSize.Banner, AdPosition.Bottom);
                banner.OnAdFailedToLoad += OnAdFailedToLoad;
                banner.LoadAd(new AdRequest.Builder().Build());
            }
            banner.Show();
        }

        public static void HideBannerAd()
        {
            if (banner != null)
            {
                banner.Hide();
            }
        }

        /// <summary>
        /// Only stores the flag; a banner already on screen stays until HideBannerAd.
        /// </summary>
        public static void RemoveAd(bool value)
        {
            PlayerPrefs.SetInt(REMOVE_AD, value ? 1 : 0);
        }

        public static void Show(AdType type)
        {
            if (IsRemoved())
            {
                return;
            }
            if (type == AdType.Interstitial)
            {
                // Built once per run; only its load is repeated when no ad is ready.
                if (interstitial == null)
                {
                    interstitial = new InterstitialAd(AppConfig.GetAdSchemeConfig().interstitialId);
                    interstitial.OnAdFailedToLoad += OnAdFailedToLoad;
                }
                if (!interstitial.IsLoaded())
                {
                    interstitial.LoadAd(new AdRequest.Builder().Build());
                }
                interstitial.Show();
            }
            else
            {
                RewardBasedVideoAd video = RewardBasedVideoAd.Instance;
                if (!video.IsLoaded())
                {
                    video.LoadAd(new AdRequest.Builder().Build(), AppConfig.GetAdSchemeConfig().rewardVideoId);
                }
                video.Show();
            }
        }

        private static void OnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
        {
            Debug.Log("AdManager : " + args.Message);
        }
    }
}
