/*
 * Stats screen that, each time it is enabled, sets a translated title, fills five rows from
 * ScoreManager and reports a view event; the back button goes through the view changer.
 * ShareScreen treats UiManager.eligibleForClick as a lock. It clears the flag, plays the button
 * sound, then shares if storage write permission is held or asks for it otherwise, and the share
 * calls set the flag back in their completion callbacks.
 */
using UnityApp.Foundation;
using UnityEngine;

public class StatsUi : UiView {

	[SerializeField] private TitleBar titleBar;
	[SerializeField] private StatsRow bestSocre;
	[SerializeField] private StatsRow gamePlayed;
	[SerializeField] private StatsRow totalScore;
	[SerializeField] private StatsRow average;
	[SerializeField] private StatsRow timeSpent;
	[SerializeField] private UiViewChanger viewChanger;

    protected override void OnEnable() {
		base.OnEnable();
		// Texts are translated on each enable, so a changed language shows the next time the
		// screen opens.
		titleBar.SetTitle(LocaleManager.Translate("stats"));
		SetRowTextAndValue();
		AnalyticsManager.Report("Scene_Stat");
	}

	protected override void OnBackButtonPressed (UiView view) {
		base.OnBackButtonPressed(view);
		viewChanger.ChangeView();
	}

	private void SetRowTextAndValue () {
		bestSocre.SetTitle(LocaleManager.Translate("best_score"));
		bestSocre.SetValue(ScoreManager.GetBestScore().ToString());

		gamePlayed.SetTitle(LocaleManager.Translate("game_played"));
		gamePlayed.SetValue(ScoreManager.GetTotalPlayed().ToString());

		totalScore.SetTitle(LocaleManager.Translate("total_score"));
		totalScore.SetValue(ScoreManager.GetTotalScore().ToString());

		average.SetTitle(LocaleManager.Translate("avg"));
		average.SetValue(ScoreManager.GetAverage().ToString());

		timeSpent.SetTitle(LocaleManager.Translate("time_spent"));
		timeSpent.SetValue(ScoreManager.GetFormattedTotalTimeSpent());
	}

	public void ShareScreen () {
		if (UiManager.eligibleForClick) {
			UiManager.eligibleForClick = false;
			SoundManager.Play(SoundName.Button, () => {
				bool hasPermission = Helper.HasPermission(AndroidPermission.WRITE_EXTERNAL_STORAGE);
				if (hasPermission) {
					InternalShare();
				} else {
					InternalRequestPermission ();
				}
			});			
		}
	}

	private void InternalRequestPermission () {
        // The first callback shares with a screenshot. The second re-enables clicks and offers
        // either to ask again or to share without the screenshot. The third shares without it
        // straight away.
        Helper.RequestPremission(AndroidPermission.WRITE_EXTERNAL_STORAGE, (p) => {
			InternalShare();
		}, (p) => {
			UiManager.eligibleForClick = true;
			Helper.ShowAndroidAlertDialog(LocaleManager.Translate("access_permission"),
				LocaleManager.Translate("needs_read_write"),
				LocaleManager.Translate("accept"),
				LocaleManager.Translate("share_anyway"),
				() => {
					InternalRequestPermission();
				},
				() => {
					InternalShare(false);
				}
			);
		}, (p) => {
			InternalShare(false);
		});
	}

	private void InternalShare (bool shareWithScreen = true) {
		string title = LocaleManager.Translate("shared_title");
		string text;
		int bestScore = ScoreManager.GetBestScore();
		// A best score of 0 picks an invitation text instead of quoting the score.
		if (bestScore == 0) {
			text = LocaleManager.Translate("download_this_amazing_game");
		} else {
			text = LocaleManager.Translate("just_managed_a_score", bestScore.ToString());
		}

		if (shareWithScreen) {
			Helper.ShareScreen(this, title, text, () => {
				UiManager.eligibleForClick = true;
			});
		} else {
			Helper.ShareImage(title, text, null, () => UiManager.eligibleForClick = true);
		}
	}
}
