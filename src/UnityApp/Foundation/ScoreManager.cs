/*
 * Tracks the running score and persisted statistics for one selected key, storing a ScoreData
 * record as JSON in PlayerPrefs under the key plus a fixed suffix. SetKey must come first; it
 * saves the previous key's data and, by default, loads the new one. While no data is loaded for
 * the current key, the getters of stored statistics return zero or "-" and the adders change
 * nothing. AddScore drives the chain: it updates the best score, recomputes the percentage of the
 * best score reached, marks matching popup conditions, and raises events along the way. Flush ends
 * a run by recording the last score and resetting the per-run state.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityApp.Foundation
{
	public sealed class ScoreManager
	{
		/// <summary>
		/// Each event field starts with an empty handler, so raising it needs no null check.
		/// </summary>
		private static Action<int> exceededBestScore = delegate { };
		private static Action<int> bestScoreProgressValueChange = delegate { };
		private static Action<int> timeOfShowingProgressCompletionPopup = delegate { };
		private static Action<int> scoreUpdated = delegate { };
		private static Action scoreWasLoaded = delegate { };

		private static int currentScore = 0;
		private static int _bestScoreProgress = 0;

		private static bool isBestScoreWasExceeded = false;
		private static bool scoreDataWasLoaded = false;
		/// <summary>
		/// Starting as true has no effect before a load, since SaveScores also requires
		/// scoreDataWasLoaded; LoadScores resets it to false.
		/// </summary>
		private static bool scoreDataWasModified = true;
		private static bool scoreDataKeyWasSelected = false;

		private static ScoreData _scoreData;
		private static string selectedKey;
		private static float bestScoreProgressPopupStartPosition;
		private static float bestScoreProgressPopupEndPosition;
		private static float bestScoreCompletionPopupCurrentPosition;
		/// <summary>
		/// AddScore marks these conditions as their ranges are reached, and Flush clears them.
		/// </summary>
		private static ProgressPopupCondition[] popupCondition;
		private static StringBuilder formattedString = new StringBuilder();

		private const string SCORE_DATA_KEY_POSTFIX = "_score_data";

		private static bool debug = false;
		
		private ScoreManager()
		{
		}

		/// <summary>
		/// The accessors swap in the combined delegate with CompareExchange and retry if another
		/// thread changed the field meanwhile, so concurrent subscriptions are not lost.
		/// </summary>
		public static event Action<int> OnExceededBestScore {
			add {
				Action<int> action = ScoreManager.exceededBestScore;
				Action<int> action2;
				do
				{
					action2 = action;
					action = System.Threading.Interlocked.CompareExchange<Action<int>>(ref ScoreManager.exceededBestScore, (Action<int>)System.Delegate.Combine(action2, value), action);
				}
				while (action != action2);
			}
			remove {
				Action<int> action = ScoreManager.exceededBestScore;
				Action<int> action2;
				do
				{
					action2 = action;
					action = System.Threading.Interlocked.CompareExchange<Action<int>>(ref ScoreManager.exceededBestScore, (Action<int>)System.Delegate.Remove(action2, value), action);
				}
				while (action != action2);
			}
		}                     

		public static event Action<int> OnBestScoreProgressValueChange {
			add {
				Action<int> action = ScoreManager.bestScoreProgressValueChange;
				Action<int> action2;
				do
				{
					action2 = action;
					action = System.Threading.Interlocked.CompareExchange(ref ScoreManager.bestScoreProgressValueChange, (Action<int>)System.Delegate.Combine(action2, value), action);
				}
				while (action != action2);
			}
			remove {
				Action<int> action = ScoreManager.bestScoreProgressValueChange;
				Action<int> action2;
				do
				{
					action2 = action;
					action = System.Threading.Interlocked.CompareExchange(ref ScoreManager.bestScoreProgressValueChange, (Action<int>)System.Delegate.Remove(action2, value), action);
				}
				while (action != action2);
			}
		}                     

		public static event Action<int> OnTimeOfShowingProgressCompletionPopup {
			add {
				Action<int> action = ScoreManager.timeOfShowingProgressCompletionPopup;
				Action<int> action2;
				do
				{
					action2 = action;
					action = System.Threading.Interlocked.CompareExchange(ref ScoreManager.timeOfShowingProgressCompletionPopup, (Action<int>)System.Delegate.Combine(action2, value), action);
				}
				while (action != action2);
			}
			remove {
				Action<int> action = ScoreManager.timeOfShowingProgressCompletionPopup;
				Action<int> action2;
				do
				{
					action2 = action;
					action = System.Threading.Interlocked.CompareExchange(ref ScoreManager.timeOfShowingProgressCompletionPopup, (Action<int>)System.Delegate.Remove(action2, value), action);
				}
				while (action != action2);
			}
		}                     
                     
		public static event Action<int> OnScoreUpdated {
			add {
				Action<int> action = ScoreManager.scoreUpdated;
				Action<int> action2;
				do
				{
					action2 = action;
					action = System.Threading.Interlocked.CompareExchange(ref ScoreManager.scoreUpdated, (Action<int>)System.Delegate.Combine(action2, value), action);
				}
				while (action != action2);
			}
			remove {
				Action<int> action = ScoreManager.scoreUpdated;
				Action<int> action2;
				do
				{
					action2 = action;
					action = System.Threading.Interlocked.CompareExchange(ref ScoreManager.scoreUpdated, (Action<int>)System.Delegate.Remove(action2, value), action);
				}
				while (action != action2);
			}
		}

		public static event Action OnScoreWasLoaded {
			add {
				Action action = ScoreManager.scoreWasLoaded;
				Action action2;
				do
				{
					action2 = action;
					action = System.Threading.Interlocked.CompareExchange(ref ScoreManager.scoreWasLoaded, (Action)System.Delegate.Combine(action2, value), action);
				}
				while (action != action2);
			}
			remove {
				Action action = ScoreManager.scoreWasLoaded;
				Action action2;
				do
				{
					action2 = action;
					action = System.Threading.Interlocked.CompareExchange(ref ScoreManager.scoreWasLoaded, (Action)System.Delegate.Remove(action2, value), action);
				}
				while (action != action2);
			}
		}                     

		public static int bestScoreProgress { get { return _bestScoreProgress; } }

		internal class ScoreData
		{
			public int oldBestScore;
			public int bestScore;
			public int lastScore;
			public long totalScore;
			public int totalPlayed;
			public long totalTimespent;
		}

		/// <summary>
		/// A new key saves the data of the old one and makes the next LoadScores read the new key's.
		/// </summary>
		public static void SetKey(string key, bool loadScoreData = true)
		{
			// The save runs before selectedKey changes, so the old key's data is written under the
			// old key; reselecting the same key keeps the loaded data.
			if (key != selectedKey)
			{
				SaveScores();
				scoreDataWasLoaded = false;
			}
			selectedKey = key;

			if (loadScoreData)
            {
				LoadScores();
			}
		}

		public static string GetKey()
		{
			return selectedKey;
		}

		private static string GetKeyWithPostfix()
		{
			return selectedKey + SCORE_DATA_KEY_POSTFIX;
		}

		public static bool KeyWasSelected()
		{
			// Only a null key counts as unselected, so LoadScores returns early after
			// SetKey(null).
			if (selectedKey == null)
			{
				Print("Key not found.");
				return false;
			}
			return true;
		}

		public static void LoadScores()
		{
			if (!KeyWasSelected())
			{
				return;
			}
			if (!scoreDataWasLoaded)
			{
				// The flags are set before reading, and a missing entry yields a fresh ScoreData
				// with every counter at zero.
				scoreDataWasLoaded = true;
				scoreDataWasModified = false;
				if (PlayerPrefs.HasKey(GetKeyWithPostfix()))
				{
					_scoreData = JsonUtility.FromJson<ScoreData>(PlayerPrefs.GetString(GetKeyWithPostfix()));
				}
				else
				{
					_scoreData = new ScoreData();
				}
				// Raised only when data is actually read, not on repeated calls.
				scoreWasLoaded();
				Print("Score was loaded successfully!");
			}
			else
			{
				Print("Score was already loaded.");
			}
		}

		public static string GetSelectedKey()
		{
			return selectedKey;
		}

		public static void SetProgressPopupCondition(ProgressPopupCondition[] _popupCondition)
		{
			popupCondition = _popupCondition;
		}

		public static void SetProgressPopupPosition(float startPos, float endPos)
		{
			bestScoreProgressPopupStartPosition = startPos;
			bestScoreProgressPopupEndPosition = endPos;
		}

		public static float GetProgressPopupPosition()
		{
			// Returns the share of the start-to-end span that matches the progress percentage:
			// start 300, end 100 and progress 40 give 200 / 100 * 40 = 80.
			float dst = bestScoreProgressPopupStartPosition - bestScoreProgressPopupEndPosition;
			float value = dst / 100;
			return value * _bestScoreProgress;
		}

		private static bool IsScoreDataWasLoaded()
		{
			if (!scoreDataWasLoaded)
			{
				Print("Score was not loaded.");
			}
			return scoreDataWasLoaded;
		}

		public static int AddScore(int score)
		{
			// Without loaded data the call returns 0 and leaves currentScore unchanged.
			if (!IsScoreDataWasLoaded())
			{
				return 0;
			}
			scoreDataWasModified = true;
			currentScore += score;
			// The best score is updated before progress is computed, so once currentScore passes
			// the best, progress becomes exactly 100.
			CalculateBestScore();
			CalculateBestScoreProgress();
			_scoreData.totalScore = _scoreData.totalScore + (long)score;
            // Listeners receive the updated running total, not the added amount.
            scoreUpdated(currentScore);
			return currentScore;
		}

		public static int AddTotalPlayed(int value)
		{
			if (IsScoreDataWasLoaded())
			{
				scoreDataWasModified = true;
				_scoreData.totalPlayed = _scoreData.totalPlayed + value;
				return _scoreData.totalPlayed;
			}
			return 0;
		}

		public static int GetTotalPlayed()
		{
			if (IsScoreDataWasLoaded())
			{
				return _scoreData.totalPlayed;
			}
			return 0;
		}

		public static long GetTotalTimeSpent()
		{
			if (IsScoreDataWasLoaded())
			{
				return _scoreData.totalTimespent;
			}
			return 0L;
		}

		public static long AddTotalTimeSpent(float elapsedSeconds)
		{
			if (IsScoreDataWasLoaded())
			{
				scoreDataWasModified = true;
				// The cast drops the fraction on each call, so ten calls of 1.9 seconds add 10,
				// not 19.
				_scoreData.totalTimespent = _scoreData.totalTimespent + (long)elapsedSeconds;
				return _scoreData.totalTimespent;
			}
			return 0L;
		}

		public static string GetFormattedTotalTimeSpent()
		{
			// Falls back to 0 when nothing is loaded, which formats as "-".
			return FormatSeconds(IsScoreDataWasLoaded() ? _scoreData.totalTimespent : (double)0);
		}

		public static int GetAverage()
		{
			if (IsScoreDataWasLoaded() && _scoreData.totalPlayed != 0)
			{
				// Integer division truncates: 1000 points over 3 games gives 333.
				return (int)(_scoreData.totalScore / (long)_scoreData.totalPlayed);
			}
			return 0;
		}

		public static int GetCurrentScore()
		{
			return currentScore;
		}

		public static int GetLastScore()
		{
			if (IsScoreDataWasLoaded())
			{
				return _scoreData.lastScore;
			}
			return 0;
		}

		public static long GetTotalScore()
		{
			if (IsScoreDataWasLoaded())
			{
				return _scoreData.totalScore;
			}
			return 0L;
		}

		public static int GetOldBestScore()
		{
			if (IsScoreDataWasLoaded())
			{
				return _scoreData.oldBestScore;
			}
			return 0;
		}
		
		public static int GetBestScore()
		{
			if (IsScoreDataWasLoaded())
			{
				return _scoreData.bestScore;
			}
			return 0;
		}

		public static void SaveScores()
		{
			if (scoreDataWasLoaded && scoreDataWasModified)
			{
				// Writes only when something changed since the last load or save.
				scoreDataWasModified = false;
				PlayerPrefs.SetString(GetKeyWithPostfix(), JsonUtility.ToJson(_scoreData));
				Print("Score was saved!");
			}
		}

		public static void Flush()
		{
			// Requires data loaded at least once, since _scoreData is dereferenced without a
			// check. The flush itself does not set scoreDataWasModified, so SaveScores writes
			// lastScore only if another change set that flag.
			_scoreData.lastScore = currentScore;
			currentScore = 0;
			_bestScoreProgress = 0;
			isBestScoreWasExceeded = false;
			ClearProgressCompletionPopup();
			Print("Score was flushed");
		}

		private static void CalculateBestScore()
		{
			if (IsScoreDataWasLoaded() && currentScore > _scoreData.bestScore)
			{
				// The flag makes oldBestScore keep the best score from before this run and makes
				// the event fire once per run, however many later scores raise the best again;
				// Flush clears it.
				if (!isBestScoreWasExceeded)
				{
					isBestScoreWasExceeded = true;
					_scoreData.oldBestScore = _scoreData.bestScore;
					exceededBestScore(currentScore);
				}
				_scoreData.bestScore = currentScore;
			}
		}

		private static void CalculateBestScoreProgress()
		{
			if (IsScoreDataWasLoaded()) 
			{
				// After progress reaches 100, no further events or popup checks happen until Flush
				// resets it.
				if (_bestScoreProgress < 100)
				{
					// A best score of zero yields 0 instead of dividing by zero; otherwise the
					// ratio is truncated, so 2 of 3 gives 66.
					int num = (int)((_scoreData.bestScore == 0 ? 0 : (float)currentScore / (float)_scoreData.bestScore * 100));
					if (num != _bestScoreProgress)
					{
						_bestScoreProgress = num;
						bestScoreProgressValueChange(_bestScoreProgress);
					}
					CalculateProgressCompletionPopup();
				}
			}
		}

		private static void CalculateProgressCompletionPopup()
		{
			if (popupCondition != null)
			{
				// Every condition whose inclusive range holds the progress fires once, so
				// overlapping ranges can each raise the event on the same call.
				for (int i = 0; i < popupCondition.Length; i++)
				{
					if (popupCondition[i].InRange(_bestScoreProgress))
					{
						if (!popupCondition[i].IsCompleted())
						{
							popupCondition[i].Complete(true);
							// Listeners receive the progress value that fell in the range.
							timeOfShowingProgressCompletionPopup(_bestScoreProgress);
						}
					}
				}
			}
		}

		private static void ClearProgressCompletionPopup()
		{
			if (popupCondition != null)
			{
				for (int i = 0; i < popupCondition.Length; i++)
				{
					// Re-arms every condition so each can fire again in the next run.
					popupCondition[i].Complete(false);
				}
			}
		}

		private static string FormatSeconds(double seconds)
		{
			// Zero or negative time renders as "-". Otherwise each nonzero unit is emitted with a
			// trailing space, so 3725 gives "1h 2m 5s " and 0.5 gives an empty string.
			if (seconds <= 0.0)
			{
				return "-";
			}
			TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
			// The shared builder is cleared and reused on each call.
			formattedString.Length = 0;
			if (timeSpan.Days > 0)
			{
				formattedString.Append(timeSpan.Days.ToString()).Append("d ");
			}
			if (timeSpan.Hours > 0)
			{
				formattedString.Append(timeSpan.Hours.ToString()).Append("h ");
			}
			if (timeSpan.Minutes > 0)
			{
				formattedString.Append(timeSpan.Minutes.ToString()).Append("m ");
			}
			if (timeSpan.Seconds > 0)
			{
				formattedString.Append(timeSpan.Seconds.ToString()).Append("s ");
			}
			return formattedString.ToString();
		}

		public static void Print(string @string)
		{
			if (debug)
			{
				Debug.Log("ScoreManager : " + @string);
			}
		}
	}
}
