/*
 * Builds the more-games screen with one tile per usable house ad. It uses the remotely loaded ads
 * when HouseAd reports ready, and the bundled preloaded ones otherwise. Back navigation hands off
 * to viewChanger.
 */
using UnityApp.Foundation;
using UnityEngine;
using UnityEngine.UI;

public class MoreGamesUi : UiView
{
	[SerializeField]
	private Transform holder;
	[SerializeField]
	private GameObject itemPrefab;

	[SerializeField]
	private TitleBar titleBar;
	[SerializeField]
	private UiViewChanger viewChanger;

	protected override void Awake()
	{
		base.Awake();

		InitItems();

		AnalyticsManager.Report("Scene_More_Games");
	}

	protected override void OnBackButtonPressed(UiView view)
	{
		base.OnBackButtonPressed(view);

		viewChanger.ChangeView();
	}

	protected override void Start()
	{
		base.Start();

		titleBar.SetTitle(LocaleManager.Translate("more_games"));
	}

	public override void OnUiViewOpening()
	{
		base.OnUiViewOpening();

		Debug.Log("OnUiViewOpening - Moregames");
	}

	public override void OnUiViewOpenFinish()
	{
		base.OnUiViewOpenFinish();

		Debug.Log("OnUiViewOpenFinish");

		AnalyticsManager.Report("Scene_More_Games");
	}

	/// <summary>
	/// Runs once from Awake, so ads that finish loading later only appear when this view is created
	/// again.
	/// </summary>
	private void InitItems()
	{
		if(HouseAd.isReady)
		{
			for(var x = 0; x < HouseAd.GetTotalPerfectHouseAd(); x++)
			{
				CreateItem(HouseAd.GetPerfectHouseAd(x).texture,HouseAd.GetPerfectHouseAd(x).GetPlatformBasedUrl());
			}
		} else
		{
			// Reading this count loads the bundled JSON and textures on first use.
			for(var x = 0; x< HouseAd.totalPerfectPreloadedHouseAd; x++)
			{
				CreateItem(HouseAd.GetPreloadedPerfectHouseAd(x).texture, HouseAd.GetPreloadedPerfectHouseAd(x).GetPlatformBasedUrl());
			}
		}
	}

	private void CreateItem(Texture2D texture, string url)
	{
		var instance = Instantiate(itemPrefab);

		instance.transform.SetParent(holder);
		// SetParent keeps the world transform by default, so the scale is reset to one under
		// holder.
		instance.transform.localScale = Vector3.one;

		var item = instance.GetComponent<MoreGameUiItem>();

		item.SetInfo(texture, url);
	}
}
