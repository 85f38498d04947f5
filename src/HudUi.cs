/*
 * Runs the in-game HUD for play and the tutorial. OnEnable subscribes to static game, row and
 * score events and OnDisable removes them, so the handlers only run while the view is enabled. In
 * the tutorial, each ready row puts hand indicators under the right cells and swaps their sprite
 * every 0.3 seconds. In play, UpdateUi refreshes the score and, once the best score reaches the
 * threshold, the best-score bar. A new-record banner slides in and out in a coroutine, and
 * isRunning lets only one run play at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityApp.Foundation;

public class HudUi : UiView {

	public GameObject tutorialUi;

	public AudioSource bgSound;
	
	public AudioSource bgSoundChristmas;

	public GameObject scoreObject;

	public BestScoreProgress bestScoreProgress;

	public ScoreDisplayFitter scoreDisplayeFitter;

	public ProgressBar progressBar;

	public GameObject indicatorParent;

	public SpriteRenderer[] indicators;

	public GameObject[] objects;

	public Sprite tapHand;

	public Sprite unTapHand;
	
	private bool tap;
	
	//Ana menuye donunce best backstage geliyordu onu engellemek icin eklendi.
	private bool bestScoreProgressBarWasShown;
	
	/// <summary>
	/// Set while ExceededBestScoreAnim runs; new records are ignored until the banner is back at
	/// startPos.
	/// </summary>
	private bool isRunning;

	/// <summary>
	/// Below this best score, both the best-score bar and the new-record banner stay hidden: a best
	/// of 19 shows neither, and 20 allows both.
	/// </summary>
	private int bestScoreProgressThreshold = 20;

	public Toggle godMode;

	public Text tutorialOkButtonText;

	public RectTransform newRecordRect;

	public Text newRecordText;
	
	public GameObject christmasThemeObj;

	public Text tutorialText;

	public Color camBgColor;

	WaitForSeconds wait = new WaitForSeconds(2);
	
	/// <summary>
	/// The banner drops from startPos past its rest spot to middlePos, settles up to endPos, holds,
	/// and returns the same way.
	/// </summary>
	private Vector2 startPos = new Vector2(0, 70);

	private Vector2 middlePos = new Vector2(0, -80);

	private Vector2 endPos = new Vector2(0, -45);

	/// <summary>
	/// Seconds per banner leg. Each frame adds deltaTime/0.15 to lerp, so at 60 fps (about 0.0167 s
	/// a frame) a leg takes about 9 frames. The whole show takes about 0.6 s plus the 2 s hold.
	/// </summary>
	float speed = 0.15f;
	
	protected override void Awake() {
		base.Awake();
		if(GameManager.isTutorial) {
			AnalyticsManager.Report("Scene_Tutorial");
		}
	}
	
	public void SetMono(MonoBehaviour mono) {
		scoreDisplayeFitter.SetMono(mono);
	}
	
	/// <summary>
	/// Back is handled in this order: close a featured ad; else close an open modal and resume once
	/// it closes; else pause a game with progress; else end the tutorial.
	/// </summary>
	protected override void OnBackButtonPressed(UiView view) {
		base.OnBackButtonPressed(view);
		
		if(FeaturedAdUi.isOpen) {
			FeaturedAdUi.Close();
			return;
		}
		
		if(ModalManager.isOpen && !FeaturedAdUi.isOpen) {
			ModalManager.CloseModal(()=>{
				GameManager.Resume(true);
				return;
			});
		}
		if(!ModalManager.isOpen && GameManager.isPlay && progressBar.GetProgressAmount() > 0) {
			GameManager.Pause(true);
			return;
		}
		
		if(!ModalManager.isOpen && GameManager.isTutorial) {
			EndTutorial();
		}
		
	}
	
	/// <summary>
	/// Called by InvokeRepeating from OnReadyRow. Every indicator gets the sprite for the current
	/// tap value, then tap flips, so the hands alternate between the two sprites.
	/// </summary>
	void ChangeTapHandSprite() {
		for (int i = 0; i < indicators.Length; i++) {
			if(tap) {
				indicators[i].sprite = tapHand;
			}else {
				indicators[i].sprite = unTapHand;
			}
		}
		tap = !tap;
	}

	public void EndTutorial() {
		CancelInvoke("ChangeTapHandSprite");
		GameManager.EndTutorial(true);
	}
	
	protected override void OnEnable() {
		base.OnEnable();
		GameManager.OnGameEnd += OnGameEnd;
		RowManager.OnReadyRow += OnReadyRow;
		GameManager.OnGamePause += OnGamePause;
		ScoreManager.OnExceededBestScore += OnExceededBestScore;
	}

	protected override void OnDisable() {
		base.OnDisable();
		GameManager.OnGameEnd -= OnGameEnd;
		RowManager.OnReadyRow -= OnReadyRow;
		GameManager.OnGamePause -= OnGamePause;
		ScoreManager.OnExceededBestScore -= OnExceededBestScore;
	}
	
	/// <summary>
	/// The pause modal opens only when the game has not ended, the HUD is the current view, and
	/// either progress is above zero or a featured ad is open.
	/// </summary>
	void OnGamePause() {
		if(!GameManager.isEnd) {
			if(UiManager.GetCurrentUiView().name.view == UiViewName.Hud) {
				if(progressBar.GetProgressAmount() > 0 || FeaturedAdUi.isOpen) {
				PauseModal();
				}
			}
		}
	}
	
	/// <summary>
	/// Clearing the flag lets the best-score bar be switched on again on the next opening.
	/// </summary>
	public override void OnUiViewClosing() {
		base.OnUiViewClosing();
		bestScoreProgressBarWasShown = false;
	}
	
	/// <summary>
	/// Each opening hides the bar and parks the banner at startPos with isRunning cleared, so a
	/// record can trigger the banner again.
	/// </summary>
	public override void OnUiViewOpening() {
		base.OnUiViewOpening();
		
		//Main degisimi
		Camera.main.backgroundColor = camBgColor;
		tutorialText.text = LocaleManager.Translate("tutorial", new string[0] {});
		bestScoreProgress.gameObject.SetActive(false);
		bestScoreProgress.SetBestString("\n" + LocaleManager.Translate("best", new string[0] {}));
		if(GameManager.isTutorial) {
			tutorialOkButtonText.text = LocaleManager.Translate("ok", new string[0] {});
		}
		newRecordText.text = LocaleManager.Translate("new_record", new string[0] {});
		newRecordRect.anchoredPosition = startPos;
		isRunning = false;
		if(GameManager.GetCurrentMode() == GameManager.Mode.Christmas) {
			christmasThemeObj.SetActive(true);
		}else {
			if(christmasThemeObj.activeSelf) {
				christmasThemeObj.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Skipped while another modal is open or during the tutorial. The resume button and the icon
	/// both resume the game.
	/// </summary>
	void PauseModal() {
		if(!ModalManager.isOpen && !GameManager.isTutorial) {
			
            ButtonOptions btnOptions = ButtonOptions.GetSharedInstance();
			btnOptions.positiveButtonText = LocaleManager.Translate("resume", new string[0] {});
			btnOptions.positiveButtonAction = ()=>{
                GameManager.Resume(true);
                return;
            };
			btnOptions.iconAction = btnOptions.positiveButtonAction;

			ModalOptions modalOptions = ModalOptions.GetSharedInstance();
			modalOptions.title = LocaleManager.Translate("paused", new string[0] {});
			modalOptions.body = LocaleManager.Translate("resume_game", new string[0] {});
			modalOptions.icon = ModalIconName.Paused;
			modalOptions.overlayAlpha = 1.0f;
			modalOptions.buttonOptions = btnOptions;
			
			ModalManager.DisplayModal(modalOptions);
		}
	}
	
	/// <summary>
	/// The old repeat is cancelled before the hands move under the new right cells, then the sprite
	/// swap restarts at once.
	/// </summary>
	void OnReadyRow() {
		if(GameManager.isTutorial) {
			CancelInvoke("ChangeTapHandSprite");
			SetIndicators(RowManager.GetRightCells());
			InvokeRepeating("ChangeTapHandSprite", 0, 0.3f);
		}
	}
	
	void OnGameEnd() {
	}
	
	/// <summary>
	/// Needs at least as many indicators as right cells, or indexing throws. Hands of an earlier
	/// round are hidden first.
	/// </summary>
	public void SetIndicators(List<Cell> cells) {
		HideAllIndicators();
		for (int i = 0; i < cells.Count; i++) {
			indicators[i].gameObject.SetActive(true);
			// Each hand sits 0.5 world units below its cell's centre.
			indicators[i].transform.position = new Vector3 (cells[i].transform.position.x, cells[i].transform.position.y - 0.5f, cells[i].transform.position.z);
		}
	}
	
	public void HideAllIndicators() {
		for (int i = 0; i < indicators.Length; i++) {
			indicators[i].gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Registers this HUD with Gameplay on every call. The tutorial layout (hands and panel, no
	/// score) is used only when the tutorial is on and the view is being activated. Activation also
	/// resets both display fitters.
	/// </summary>
	public override void SetActive(bool active, bool raiseEvent = true) {
		base.SetActive(active, raiseEvent);
	
		Gameplay.hud = this;
		
		if(GameManager.isTutorial && active == true){
			scoreObject.SetActive(false);
			indicatorParent.SetActive(true);
			tutorialUi.SetActive(true);
			HideAllIndicators();
		}else {
			scoreObject.SetActive(true);
			indicatorParent.SetActive(false);
			tutorialUi.SetActive(false);
		}

		if(active) {
			bestScoreProgress.displayFitter.Reset();
			scoreDisplayeFitter.Reset();
		}

		MenuUi.SetActiveObjects(objects, active);
	}
	
	/// <summary>
	/// Example: a best of 25 with a current score of 3 turns the bar on once and updates it on
	/// every call. A best of 10 leaves the bar hidden, and only the score text and fit change.
	/// </summary>
	public void UpdateUi(int currentScore, int bestScore) {
		if(!GameManager.isTutorial) {
			if(bestScore >= bestScoreProgressThreshold) {
				if(!bestScoreProgressBarWasShown) {
					bestScoreProgressBarWasShown = true;
					bestScoreProgress.gameObject.SetActive(true);
				}
				bestScoreProgress.UpdateProgress(currentScore, bestScore);
			}
			scoreDisplayeFitter.SetScoreText(currentScore);
			scoreDisplayeFitter.Fit(currentScore);
		}else {
			scoreObject.SetActive(false);
		}
	}

	void OnExceededBestScore(int bestScore) {
		if(!isRunning && bestScore >= bestScoreProgressThreshold) {
			isRunning = true;
			StartCoroutine(ExceededBestScoreAnim());
		}
	}

	/// <summary>
	/// Each loop stops before lerp reaches 1, so endPos and startPos are set explicitly after their
	/// legs.
	/// </summary>
	IEnumerator ExceededBestScoreAnim() {

		for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / speed) {
			newRecordRect.anchoredPosition = Vector2.Lerp(startPos, middlePos, lerp);
			yield return null;
		}

		for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / speed) {
			newRecordRect.anchoredPosition = Vector2.Lerp(middlePos, endPos, lerp);
			yield return null;
		}

		newRecordRect.anchoredPosition = endPos;
		yield return wait;

		for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / speed) {
			newRecordRect.anchoredPosition = Vector2.Lerp(endPos, middlePos, lerp);
			yield return null;
		}

		for (float lerp = 0; lerp < 1; lerp += Time.deltaTime / speed) {
			newRecordRect.anchoredPosition = Vector2.Lerp(middlePos, startPos, lerp);
			yield return null;
		}

		newRecordRect.anchoredPosition = startPos;
		isRunning = false;
	}
}
