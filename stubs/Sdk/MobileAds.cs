// Stand-in for Google Mobile Ads for Unity (not the SDK itself): ads load at once and showing one
// prints it.
using System;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public enum AdPosition { Bottom }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize();
	}

	public class BannerView
	{
		readonly string adUnitId;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public bool IsShown { get; private set; }

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { this.adUnitId = adUnitId; }
		public void LoadAd(AdRequest request) { }
		public void Show() { if (!IsShown) Console.WriteLine("[ads] banner shown: " + adUnitId); IsShown = true; }
		public void Hide() { if (IsShown) Console.WriteLine("[ads] banner hidden"); IsShown = false; }
	}

	public class InterstitialAd
	{
		readonly string adUnitId;
		bool loaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

		public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }
		/// <summary>
		/// Loading succeeds at once and OnAdFailedToLoad is never raised, here and for BannerView;
		/// the SDK loads ads over the network, which takes time and can fail.
		/// </summary>
		public void LoadAd(AdRequest request) { loaded = true; }
		public bool IsLoaded() { return loaded; }
		public void Show() { if (loaded) Console.WriteLine("[ads] interstitial shown: " + adUnitId); loaded = false; }
	}

	public class RewardBasedVideoAd
	{
		public static RewardBasedVideoAd Instance { get; private set; } = new RewardBasedVideoAd();
		string adUnitId;

		public void LoadAd(AdRequest request, string adUnitId) { this.adUnitId = adUnitId; }
		public bool IsLoaded() { return adUnitId != null; }

		public void Show()
		{
			if (adUnitId == null) return;
			Console.WriteLine("[ads] reward video shown: " + adUnitId);
			adUnitId = null;
		}
	}
}
