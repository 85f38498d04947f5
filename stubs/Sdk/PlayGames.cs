// Stand-in for Google Play Games (not the plugin itself): sign-in, scores and achievements kept
// in memory; its screens print what was reported.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static PlayGamesPlatform Instance { get; private set; } = new PlayGamesPlatform();
		/// <summary>Set by a test to make sign-in fail.</summary>
		public static bool signInFails;
		public readonly Dictionary<string, long> scores = new Dictionary<string, long>();
		public readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

		public static void Activate()
		{
			Social.Active = Instance;
		}

		public ILocalUser localUser { get { return this; } }

		public bool authenticated { get; private set; }

		/// <summary>
		/// No sign-in screen appears, and sign-in fails only when signInFails is set. Scores and
		/// progress stay in memory, each board keeping its highest score, instead of reaching Play
		/// Games.
		/// </summary>
		public void Authenticate(Action<bool> callback)
		{
			authenticated = !signInFails;
			Console.WriteLine("[play games] sign-in " + (authenticated ? "succeeded" : "failed"));
			callback(authenticated);
		}

		public void SignOut()
		{
			authenticated = false;
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (authenticated && (!scores.ContainsKey(board) || scores[board] < score)) scores[board] = score;
			callback?.Invoke(authenticated);
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (authenticated) achievements[achievementID] = progress;
			callback?.Invoke(authenticated);
		}

		public void ShowLeaderboardUI()
		{
			Console.WriteLine("[play games] leaderboards:" + (scores.Count == 0 ? " none" : ""));
			foreach (var s in scores) Console.WriteLine("[play games]   " + s.Key + ": " + s.Value);
		}

		public void ShowAchievementsUI()
		{
			Console.WriteLine("[play games] achievements:" + (achievements.Count == 0 ? " none" : ""));
			foreach (var a in achievements) Console.WriteLine("[play games]   " + a.Key + ": " + a.Value + "%");
		}
	}
}
