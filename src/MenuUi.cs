/*
 * Drives the main menu screen. When the view opens, it shows the banner ad or hides it depending
 * on whether ad removal was bought, fills the localized labels and scores, and may show the
 * one-time WhatsNew panel. Once the open transition finishes, it may run a best-score celebration.
 * Each button handler checks UiManager.eligibleForClick, clears it, and sets it again in the
 * button-sound callback, so a second tap cannot fire while one action is still pending. The
 * Facebook login and share paths set the flag again from external callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityApp.Foundation;
using com.ralvetro.services.PushNotificationService;

public class MenuUi : UiView
{
	public AudioSource bgSound;
	public GameObject periodicRevivalButton;
	public GameObject adRemoveButton;
	public GameObject fbConnectButton;
	public Text fbConnectButtonText;
	public Text fbLikeButtonText;
	public Text fbShareButtonText;
	public SettingsButton settingsMenu;

	public Transform bestScoreCelebration;
	public ParticleSystem bestScoreParticles;
	public Text bestScoreCelebrationText;

	public Image soundButton;
	public Sprite soundOnSprite, soundOffSprite;

	public Text scoreLbl;
    public Text scoreTxt;
    public Text bestScoreLbl;
    public Text bestScoreTxt;

	public GameObject fbObject;

	public GameObject[] objects;
	public WhatsNew whatsNew;
    public Canvas canvas;

	public Text moregameBtnText;
	public Text numberModeBtnText;

    protected override void Start()
    {
        base.Start();

		periodicRevivalButton.SetActive(false);
		bestScoreCelebration.gameObject.SetActive(false);

		UnityApp.Foundation.SoundManager.Play(bgSound, null);
    }

	protected override void OnEnable()
	{
		base.OnEnable();
		// Subscribed in OnEnable and removed in OnDisable, so a disabled menu does not receive
		// Facebook or revival events.
		FBActionHandler.fbEventHandler += FBEventHandler;

		Revival.OnAccept += OnRevivalAccept;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		if(bestScoreCelebration != null)
		{
			bestScoreCelebration.gameObject.SetActive(false);
		}

		FBActionHandler.fbEventHandler -= FBEventHandler;

		Revival.OnAccept -= OnRevivalAccept;
	}

	/// <summary>
	/// Any Facebook event restores input; this is what ends the input lock that ConnectFB sets.
	/// </summary>
	private void FBEventHandler(FB_EVENTS events)
	{
		UnityApp.Foundation.UiManager.eligibleForClick = true;		
	}

	/// <summary>
	/// Reports which ad scheme paid for an accepted revival. Other schemes send no report.
	/// </summary>
	private void OnRevivalAccept()
	{
		if(Revival.pendingRevivalAdScheme == AdSchemeType.ExpertVideoReviveScheme)
		{
			AnalyticsManager.Report("Expert_Revival_Took_By_Video");
		}
		else if(Revival.pendingRevivalAdScheme == AdSchemeType.PeriodicVideoReviveScheme)
		{
			AnalyticsManager.Report("Periodic_Revival_Took_By_Video");
		}
	}

	private void ReportFBLoginStatus()
	{
		// PlayerPrefs.GetInt returns 0 for a missing key, so the first call reports and stores 1,
		// and every later call does nothing.
		int reported = PlayerPrefs.GetInt("fb_login_status_reported");
		if(reported == 0)
		{
			PlayerPrefs.SetInt("fb_login_status_reported", 1);
			AnalyticsManager.Report("Find Me - FB_Login");
		}
	}
	
	protected override void OnBackButtonPressed (UiView view)
	{
		base.OnBackButtonPressed (view);

		// The back button closes only the topmost thing, checked in this order: Facebook UI,
		// notification popup, WhatsNew, settings menu. Only when none of these is open does it
		// offer to quit.
		if(FBUI.IsOpen())
		{
			FBUI.CloseFBUI();
		}
		else if(PushNotification.isNotificationPopUpOpen)
		{
			PushNotification.Instance.HideNotification();
		}
		else if (whatsNew.IsOpen())
		{
			whatsNew.CloseUI();
		}
		else if(SettingsButton.isOn && !ModalManager.isOpen)
		{
			settingsMenu.Close();
		}
		else if(!ModalManager.isOpen)
		{
			ButtonOptions buttonOptions = ButtonOptions.GetSharedInstance();
			buttonOptions.positiveButtonText = LocaleManager.Translate(LocaleKey.yes);
			buttonOptions.positiveButtonAction = delegate{
				Application.Quit();
			};
			buttonOptions.negativeButtonText = LocaleManager.Translate(LocaleKey.no);
			
			ModalOptions modalOptions = ModalOptions.GetSharedInstance();
			modalOptions.title = LocaleManager.Translate(LocaleKey.exit);
			modalOptions.body = LocaleManager.Translate(LocaleKey.quit_game);
			modalOptions.icon = ModalIconName.Failed;
			modalOptions.overlayAlpha = 0.9f;
			modalOptions.buttonOptions = buttonOptions;
			ModalManager.DisplayModal(modalOptions);
		}
		else
		{
			ModalManager.CloseModal(null);
		}
	}

	public override void OnUiViewOpening()
	{
        base.OnUiViewOpening();
		
		// A purchased ad removal hides the removal button and the banner; otherwise both are
		// shown.
		bool hasBought = Inventory.HasBought("com.ralvetro.findit.removead");
		adRemoveButton.SetActive(!hasBought);
		if(hasBought)
		{
			AdManager.HideBannerAd();
		}
		else {
			AdManager.ShowBannerAd();
		}
	
		moregameBtnText.text = LocaleManager.Translate(LocaleKey.more_games);
		// The three translated words are joined with no separator.
		numberModeBtnText.text = LocaleManager.Translate(LocaleKey.one) +
			LocaleManager.Translate(LocaleKey.two) +
			LocaleManager.Translate(LocaleKey.three);

		bestScoreCelebrationText.text = LocaleManager.Translate(LocaleKey.best) + "\n" + LocaleManager.Translate(LocaleKey.score);

        UpdateUi(LocaleManager.Translate(LocaleKey.score),
            ScoreManager.GetLastScore().ToString(),
            LocaleManager.Translate(LocaleKey.best),
            ScoreManager.GetBestScore().ToString());

		if (whatsNew.IsAvailableUI())
		{
			whatsNew.SetWhatsNew();
			whatsNew.ShowUI();
		}
	}

	public override void OnUiViewOpenFinish()
	{
		base.OnUiViewOpenFinish();

		// The last score, not the stored best, is passed in; DoCelebration compares it against its
		// own saved value.
		DoCelebration(ScoreManager.GetLastScore());
	}

	public override void OnUiViewClosing()
	{
		base.OnUiViewClosing();
		periodicRevivalButton.SetActive(false);
	}

	public override void OnUiViewCloseFinish()
	{
		base.OnUiViewCloseFinish();
		// Revival.Deny runs after every close transition of the menu.
		Revival.Deny();

		if(bestScoreParticles.gameObject.activeSelf)
		{
			bestScoreParticles.Stop();
			bestScoreParticles.gameObject.SetActive(false);
		}
        // This puts the canvas back after DoCelebration moved it into camera space for the
        // particles.
        if (canvas.renderMode != RenderMode.ScreenSpaceOverlay)
        {
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        }
	}
	
	public override void SetActive (bool value, bool raiseEvent = true)
	{
		base.SetActive (value, raiseEvent);

		// On hide, the settings panel is collapsed at once without animation, and the sound sprite
		// is refreshed.
		if(!value)
		{
			settingsMenu.SetActive(false);
			SetSoundButtonSprite();
		}
		SetActiveObjects(objects, value);

		//Social Object		
		fbObject.SetActive(value);
	}
	
	public void UpdateUi(string scoreLabel, string score, string bestScoreLabel, string bestScore)
	{
		scoreLbl.text = scoreLabel;
		scoreTxt.text = score;

		bestScoreLbl.text = bestScoreLabel;
		bestScoreTxt.text = bestScore;
	}
		
	public void ToggleSound()
	{
		if(UiManager.eligibleForClick)
		{
			// Music follows the new mode: turning sound on plays it, turning it off stops it. The
			// button sound plays after the toggle, so it uses the new mode too.
			if(SoundManager.soundMode == SoundMode.Off)
			{
				bgSound.Play();
			}
			else
			{
				bgSound.Stop();
			}
			
			UiManager.eligibleForClick = false;
			SoundManager.Toggle();	
			SetSoundButtonSprite();
			SoundManager.Play(SoundName.Button);
			UiManager.eligibleForClick = true;
		}
	}

	private void SetSoundButtonSprite()
	{
		soundButton.sprite = SoundManager.soundMode == SoundMode.Off ? soundOnSprite : soundOffSprite;
	}

	private void OnLevelWasLoaded()
	{
		settingsMenu.SetActive(false);
	}

	public void Play(int mode)
	{
		// mode is cast straight to GameManager.Mode, so the button must pass the enum's integer
		// value. A player who has never finished the tutorial is sent to it first.
		if(UiManager.eligibleForClick)
		{
			SoundManager.Play(SoundName.Button);

			GameManager.SetMode((GameManager.Mode)mode);
			if(!GameManager.TutorialWasPlayed())
			{
				GameManager.PlayTutorial(true);
			}
			else
			{
				GameManager.Play(true);
			}
		}
	}

	/// <summary>
	/// Its body is identical to Play.
	/// </summary>
	public void ChristmasPlay(int mode)
	{
		if(UiManager.eligibleForClick)
		{
			SoundManager.Play(SoundName.Button);
			
			GameManager.SetMode((GameManager.Mode)mode);
			if(!GameManager.TutorialWasPlayed())
			{
				GameManager.PlayTutorial(true);
			}
			else
			{
				GameManager.Play(true);
			}
		}
	}

	public void RemoveAd()
	{
		// Input comes back right after BuyItem is called, inside the sound callback, not when the
		// purchase result arrives. On success, the button disappears and ads are switched off.
		if(UiManager.eligibleForClick)
		{
			UiManager.eligibleForClick = false;
			SoundManager.Play(SoundName.Button, delegate {
				Inventory.BuyItem("com.ralvetro.findit.removead", delegate(bool success) {
					if(success)
					{
						adRemoveButton.SetActive(false);
						AnalyticsManager.Report("Ad_Remove_Purchased");
						AdManager.RemoveAd(true);
						AdManager.HideBannerAd();
					}
				});

				UiManager.eligibleForClick = true;
			});
		}
	}

	public void PlayTutorial()
	{
		if(UiManager.eligibleForClick)
		{
			GameManager.SetMode(GameManager.Mode.Normal);
			GameManager.PlayTutorial(true);

			SoundManager.Play(SoundName.Button);
		}
	}

	public void Rate()
	{
		if(UiManager.eligibleForClick)
		{
			UiManager.eligibleForClick = false;
			SoundManager.Play(SoundName.Button, delegate {
				Application.OpenURL(LinkManager.GetLink(LinkName.ShortRateAppLink));
				UiManager.eligibleForClick = true;
			});
		}
	}

	public void FBLike()
	{
		if(UiManager.eligibleForClick)
		{
			UiManager.eligibleForClick = false;
			SoundManager.Play(SoundName.Button, delegate {
				string link;
				if(UnityApp.Foundation.Helper.IsAndroidAppInstalled("com.facebook.katana"))
				{
					link = "fb://page/000000000000000";
				}
				else 
				{
					link = LinkManager.GetLink(LinkName.CyravanFBPageLink);
				}
				
				Application.OpenURL(link);
				UiManager.eligibleForClick = true;
			});
		}
	}

	public void FBShare()
	{
		if(UiManager.eligibleForClick)
		{
			UiManager.eligibleForClick = false;
			SoundManager.Play(SoundName.Button, delegate {
				FBActionHandler.Instance.ShareScoreOnFB(ScoreManager.GetBestScore());
				UiManager.eligibleForClick = true;
			});
		}
	}

	public void ConnectFB()
	{
		// No sound callback sets the flag again here; FBEventHandler does that when the login
		// raises an event.
		if(UiManager.eligibleForClick)
		{
			UiManager.eligibleForClick = false;
			FBActionHandler.Instance.FBLogin();
		}
	}

	public void ShowLeaderboardUi()
	{
		if(UiManager.eligibleForClick)
		{
			UiManager.eligibleForClick = false;
			SoundManager.Play(SoundName.Button, delegate {
				GameCenterManager.ShowLeaderboardUi(null);
				UiManager.eligibleForClick = true;
			});
		}
	}

	public void ShowAchievementUi()
	{
		if(UiManager.eligibleForClick)
		{
			UiManager.eligibleForClick = false;
			SoundManager.Play(SoundName.Button, delegate {
				GameCenterManager.ShowAchievementsUi(null);
				UiManager.eligibleForClick = true;
			});
		}
	}

	/// <summary>
	/// Null entries in the array are skipped.
	/// </summary>
	public static void SetActiveObjects(GameObject[] objects, bool value)
	{
		for(int i=0; i<objects.Length; i++)
		{
			if(objects[i] != null)
			{
				objects[i].SetActive(value);
			}
		}
	}
	
	public void SomethingWrongModal()
	{
		ModalManager.DisplayLoader(true);
	}
	
	public void RestorePurchase()
	{
		if (UiManager.eligibleForClick)
		{
			Inventory.RestoreTransactions(null);
		}
	}

	public void ShareScreen()
	{
		if(UiManager.eligibleForClick)
		{
			UiManager.eligibleForClick = false;
			SoundManager.Play(SoundName.Button, delegate
			                  {
				// With storage permission, the share includes a screenshot; otherwise permission
				// is requested first.
				bool hasPermission = Helper.HasPermission(AndroidPermission.WRITE_EXTERNAL_STORAGE);
				if(hasPermission)
				{
					InternalShare();
				}
				else
				{
					InternalRequestPermission();
				}
			});
		}
	}

	/// <summary>
	/// Of the three callbacks, the first shares with a screenshot. The second restores input and
	/// shows a dialog that can either ask again, through a recursive call, or share without the
	/// screenshot. The third shares without the screenshot.
	/// </summary>
	private void InternalRequestPermission()
	{
		Helper.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE,
		                             p => {
			InternalShare();
		},
		                             p => {
			UiManager.eligibleForClick = true;
			Helper.ShowAndroidAlertDialog(
				LocaleManager.Translate(LocaleKey.access_permission),
				LocaleManager.Translate(LocaleKey.needs_read_write),
				LocaleManager.Translate(LocaleKey.accept),
				LocaleManager.Translate(LocaleKey.share_anyway),								
				delegate {
					InternalRequestPermission();
				},
				delegate {
					InternalShare(false);
				}
			);
		},
								 p => {
			InternalShare(false);
		});
	}

	/// <summary>
	/// The settings menu closes first, and the text is built only in its callback. Because Close
	/// does nothing when the menu is already shut or animating, the share runs only if the menu is
	/// open and idle. With a best score of 0, a generic invitation is sent; otherwise the score is
	/// put into the message. Both share paths restore input in their completion callbacks.
	/// </summary>
	private void InternalShare(bool shareWithScreen = true)
	{
		settingsMenu.Close(delegate {
			string title = LocaleManager.Translate(LocaleKey.shared_title);
			
			string body;
			int bestScore = ScoreManager.GetBestScore();
			if(bestScore == 0)
			{
				body = LocaleManager.Translate(LocaleKey.download_this_amazing_game);
			}
			else
			{
				body = LocaleManager.Translate(LocaleKey.just_managed_a_score, bestScore.ToString());
			}
			
			if (shareWithScreen)
			{
				Helper.ShareScreen(this, title, body, delegate {
					UiManager.eligibleForClick = true;
				});
			}
			else
			{
				Helper.ShareImage(title, body, null, delegate {
					settingsMenu.Close();
					UiManager.eligibleForClick = true;
				});
			}
		});
	}

	public void PeriodicRevival()
	{
		Revival.Accept();
	}

	public void DoCelebration(int bestScore)
	{
		// Example: with 12 saved and a score of 15, the particles and the scaled banner play and
		// 15 is saved; the same 15 next time shows nothing. The key is missing on first use, so
		// GetInt returns 0 and any positive score celebrates.
		int celebrationBest = PlayerPrefs.GetInt("celebration_best_score");
		if(celebrationBest < bestScore)
		{
            // The particles need a camera-space canvas; OnUiViewCloseFinish switches it back to
            // overlay.
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = Camera.main;

            bestScoreParticles.gameObject.SetActive(true);
			bestScoreParticles.Play();

			PlayerPrefs.SetInt("celebration_best_score", bestScore);
			bestScoreCelebration.gameObject.SetActive(true);
			StartCoroutine(BestScoreAnim());
		}
		else
		{
			bestScoreCelebration.gameObject.SetActive(false);
		}
	}

	private IEnumerator BestScoreAnim()
	{
		// Despite its name, speed is the duration. Each frame adds deltaTime/0.1 to i, so at 60
		// fps (i grows by about 0.167) the scale eases from 1.8 down to 1 in about six frames.
		float speed = 0.1f;
		for(float i = 0; i < 1; i += Time.deltaTime / speed)
		{						
			bestScoreCelebration.localScale = Vector3.Lerp( Vector3.one * 1.8f, Vector3.one, i);
			yield return null;
		}
		// The loop stops before i reaches 1, so the scale is set exactly here.
		bestScoreCelebration.localScale = Vector3.one;
	}

	public void ShowRewardVideo()
	{
		AdManager.Show(AdType.RewardVideo);
	}
	
	public void ShowInterstitial()
	{
		AdManager.Show(AdType.Interstitial);
	}
}
