using System;
using UnityEngine;
using UnityApp.Foundation;

/// <summary>
/// The game's flow: rounds of a target and a falling grid, scoring, the end of a game, pause and
/// the tutorial.
/// </summary>
public static class GameManager
{
	public enum Mode
	{
		Normal,
		Christmas
	}

	private const string TUTORIAL_PLAYED = "tutorial_played";

	/// <summary>
	/// Seconds the player has to tap once the grid has landed.
	/// </summary>
	private const float ROUND_TIME = 3f;

	public static event Action OnGamePlay = delegate { };
	public static event Action OnGamePause = delegate { };
	public static event Action OnGameResume = delegate { };
	public static event Action OnGameEnd = delegate { };

	public static bool isPlay;
	public static bool isTutorial;
	public static bool isEnd;

	private static Mode mode;
	private static bool isPaused;
	private static bool isRowReady;

	public static void SetMode(Mode value)
	{
		mode = value;
	}

	public static Mode GetCurrentMode()
	{
		return mode;
	}

	public static bool TutorialWasPlayed()
	{
		return PlayerPrefs.GetInt(TUTORIAL_PLAYED) == 1;
	}

	public static void SetElapsedTime(float seconds)
	{
		ScoreManager.AddTotalTimeSpent(seconds);
	}

	public static void Play(bool raiseEvent)
	{
		isTutorial = false;
		isEnd = false;
		UiManager.ChangeView(UiViewName.Hud, () => {
			isPlay = true;
			isPaused = false;
			Gameplay.hud.UpdateUi(ScoreManager.GetCurrentScore(), ScoreManager.GetBestScore());
			if (raiseEvent)
			{
				OnGamePlay();
			}
			NextRound();
		});
	}

	/// <summary>
	/// A right tap: one point, then the next round after the success effect.
	/// </summary>
	public static void RePlay(bool raiseEvent)
	{
		int score = ScoreManager.AddScore(1);
		Gameplay.hud.UpdateUi(score, ScoreManager.GetBestScore());
		GameCenterManager.ReportProgress(LevelManager.GetLastSelectedLevelIndex(), score);
		RowManager.SuccessEffect(NextRound);
	}

	/// <summary>
	/// A wrong tap or a time-out: the right cells are shown, then the game is counted and saved
	/// and the menu opens.
	/// </summary>
	public static void End(bool raiseEvent)
	{
		if (!isPlay)
		{
			return;
		}
		isPlay = false;
		isEnd = true;
		UiManager.eligibleForClick = false;
		Gameplay.hud.progressBar.PauseProgress();

		RowManager.FailEffect(RowManager.GetRightCells(), () => {
			ScoreManager.AddTotalPlayed(1);
			if (raiseEvent)
			{
				OnGameEnd();
			}
			int levelIndex = LevelManager.GetLastSelectedLevelIndex();
			GameCenterManager.ReportScore(levelIndex, ScoreManager.GetCurrentScore());
			ScoreManager.Flush();
			ScoreManager.SaveScores();
			RowManager.Reset();
			UiManager.ChangeView(UiViewName.Menu, () => {
				UiManager.eligibleForClick = true;
			});
			if (FBActionHandler.Instance != null && FBActionHandler.Instance.IsLoggedIn)
			{
				FBActionHandler.Instance.SendScore(ScoreManager.GetBestScore());
			}
			HouseAd.ShowFeaturedAdUi(ScoreManager.GetTotalPlayed());
		});
	}

	/// <summary>
	/// Only while playing: the grid, the countdown and taps stop until Resume.
	/// </summary>
	public static void Pause(bool raiseEvent)
	{
		if (!isPlay || isPaused)
		{
			return;
		}
		isPaused = true;
		UiManager.eligibleForClick = false;
		Gameplay.hud.progressBar.PauseProgress();
		if (!isRowReady)
		{
			RowManager.SetMove(false);
		}
		if (raiseEvent)
		{
			OnGamePause();
		}
	}

	public static void Resume(bool raiseEvent)
	{
		if (!isPaused)
		{
			return;
		}
		isPaused = false;
		if (isRowReady)
		{
			Gameplay.hud.progressBar.ResumeProgress();
			UiManager.eligibleForClick = true;
		}
		else
		{
			RowManager.SetMove(true);
		}
		if (raiseEvent)
		{
			OnGameResume();
		}
	}

	public static void PlayTutorial(bool raiseEvent)
	{
		isTutorial = true;
		isPlay = false;
		isEnd = false;
		UiManager.ChangeView(UiViewName.Hud, NextRound);
	}

	public static void RePlayForTutorial(bool raiseEvent)
	{
		Gameplay.hud.HideAllIndicators();
		RowManager.SuccessEffect(NextRound);
	}

	/// <summary>
	/// Stores that the tutorial was played, then the normal game starts.
	/// </summary>
	public static void EndTutorial(bool raiseEvent)
	{
		if (!isTutorial)
		{
			return;
		}
		isTutorial = false;
		PlayerPrefs.SetInt(TUTORIAL_PLAYED, 1);
		RowManager.Reset();
		Gameplay.hud.HideAllIndicators();
		Play(raiseEvent);
	}

	private static void NextRound()
	{
		if (!isPlay && !isTutorial)
		{
			return;
		}
		UiManager.eligibleForClick = false;
		isRowReady = false;
		Gameplay.hud.progressBar.Fill(1);
		RowManager.OnReadyRow -= OnReadyRow;
		RowManager.OnReadyRow += OnReadyRow;
		FixedRow.SelectRandomCell();
		RowManager.SelectRandomRows(FixedRow.currentSelectedCell, ScoreManager.GetCurrentScore(), ScoreManager.GetBestScore());
	}

	/// <summary>
	/// The grid has landed: taps open, and in a game the countdown starts.
	/// </summary>
	private static void OnReadyRow()
	{
		isRowReady = true;
		UiManager.eligibleForClick = true;
		if (isPlay)
		{
			Gameplay.hud.progressBar.StartProgress(ROUND_TIME, () => End(true));
		}
	}
}
