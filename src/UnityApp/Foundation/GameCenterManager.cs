/*
 * Static wrapper over Unity's Social API, with Google Play Games activated as its platform; OnBusy
 * brackets authentication, sign-out and the UI calls. Only the first Initialize call takes effect:
 * it keeps the config, activates the platform and signs in when the saved or configured auto-auth
 * choice allows. Each sign-in outcome is saved to PlayerPrefs for later starts. Score and
 * achievement reports map a level index to ids from AppConfig's GameCenterInfo list and do nothing
 * while signed out.
 */
using UnityEngine;
using System;

namespace UnityApp.Foundation
{
    public sealed class GameCenterManager
    {
        /// <summary>
        /// PlayerPrefs key for the last authentication outcome, which TryAutoAuthenticate prefers
        /// over config.autoAuth.
        /// </summary>
        private const string AUTO_AUTH = "auto_auth";

        /// <summary>
        /// Raised with true when an operation starts and false when it ends.
        /// </summary>
        public static System.Action<bool> OnBusy = delegate {
        };

        public static System.Action<bool> OnTryAutoAuth = delegate {
        };

        /// <summary>
        /// Fired after the outcome is saved and busy is lowered. Like OnBusy, it starts as an empty
        /// delegate and is called without a null check, so it must not be set to null.
        /// </summary>
        public static System.Action<bool> OnCompleteAuth = delegate {
        };

        private static GameCenterConfig config;

        private static bool isInitialized = false;

        private GameCenterManager ()
        {
        }

        public static void Initialize (GameCenterConfig _config)
        {
            if (!IsInitialized ()) {
                // Stored before TryAutoAuthenticate, which falls back to config.autoAuth when no
                // saved outcome exists.
                config = _config;
                isInitialized = true;
                GooglePlayGames.PlayGamesPlatform.Activate ();
                TryAutoAuthenticate ();
            }
        }

        public static bool IsInitialized ()
        {
            return isInitialized;
        }

        public static bool authenticated {
            get {
                return UnityEngine.Social.localUser.authenticated;
            }
        }

        public static string GetLeaderboardIdByLevelKey (LevelKey key)
        {
            int count = AppConfig.GetGameCenterInfo ().Count;
            // Keys whose numeric value is not below the entry count skip the search and end at the
            // error log with null. For example, with 3 entries a key of value 3 is never looked
            // up.
            if ((int)key < count) {
                for (int i = 0; i < count; i++) {
                    if (AppConfig.GetGameCenterInfo () [i].GetLevelKey () == key) {
                        return AppConfig.GetGameCenterInfo () [i].GetLeaderboardId ();
                    }
                }
            }
            Debug.LogError ("GameCentetManager : Leaderboard not found!");
            return null;
        }

        public static string GetAchievementIdByLevelKey (LevelKey key, int score)
        {
            // There is no range check here. The first entry with the key decides, and its
            // GetAchievementId may itself return null when no achievement is pending for the
            // score.
            for (int i = AppConfig.GetGameCenterInfo ().Count, j = 0; j < i; j++) {
                if (AppConfig.GetGameCenterInfo () [j].GetLevelKey () == key) {
                    return AppConfig.GetGameCenterInfo () [j].GetAchievementId (score);
                }
            }
            Debug.Log ("GameCentetManager : Achievement not found!");
            return null;
        }

        /// <summary>
        /// When already signed in, only busy ends: the callback is not invoked and the completion
        /// events do not fire.
        /// </summary>
        public static void Authenticate (System.Action<bool> callback = null)
        {
            // Busy is raised before the check; each path lowers it once, the signed-out path only
            // when the Social callback runs.
            OnBusy (true);
            if (!UnityEngine.Social.localUser.authenticated) {
                UnityEngine.Social.localUser.Authenticate ((bool success) => {
                    Debug.Log ("Authenticate Inner success - " + success);
                    // Order inside the callback: the caller's callback, saving the outcome, busy
                    // off, then OnCompleteAuth. Callers that raised busy themselves lower theirs
                    // in the first step.
                    if (callback != null) {
                        callback (success);
                    }
                    OnAuthComplete (success);
                    OnBusy (false);
                    OnCompleteAuth (success);
                });
            } else {
                OnBusy (false);
            }
        }

        /// <summary>
        /// Reports nothing about whether sign-out succeeded and leaves the saved auto-auth outcome
        /// unchanged.
        /// </summary>
        public static void Signout ()
        {
            OnBusy (true);
            if (UnityEngine.Social.localUser.authenticated) {
                GooglePlayGames.PlayGamesPlatform.Instance.SignOut ();
            }
            OnBusy (false);
        }

        public static void ShowLeaderboardUi (System.Action<bool> callback = null)
        {
            OnBusy (true);
            if (UnityEngine.Social.localUser.authenticated) {
                UnityEngine.Social.ShowLeaderboardUI ();
                if (callback != null) {
                    callback (true);
                }
                OnBusy (false);
            } else {
                // When signed out, sign-in runs first and the UI opens only on success. OnBusy
                // then fires true, true, false (this method's, inside the callback), false
                // (Authenticate's), so the first false is not the end.
                Authenticate ((bool success) => {
                    if (success) {
                        UnityEngine.Social.ShowLeaderboardUI ();
                    }
                    if (callback != null) {
                        callback (success);
                    }
                    OnBusy (false);
                });
            }
        }

        public static void ShowAchievementsUi (System.Action<bool> callback = null)
        {
            OnBusy (true);
            if (UnityEngine.Social.localUser.authenticated) {
                UnityEngine.Social.ShowAchievementsUI ();
                if (callback != null) {
                    callback (true);
                }
                OnBusy (false);
            } else {
                Authenticate ((bool success) => {
                    if (success) {
                        UnityEngine.Social.ShowAchievementsUI ();
                    }
                    if (callback != null) {
                        callback (success);
                    }
                    OnBusy (false);
                });
            }
        }

        private static void OnAuthComplete (bool success)
        {
            // Success stores 0 and failure 1; TryAutoAuthenticate casts this value back to
            // AutoAuth on the next start.
            PlayerPrefs.SetInt (AUTO_AUTH, success ? 0 : 1);
        }

        public static void ReportProgress (int levelIndex, int score, System.Action<bool> callback = null)
        {
            // While signed out nothing happens, not even the callback. When no achievement is
            // pending for the score, the callback gets false.
            if (UnityEngine.Social.localUser.authenticated) {
                // levelIndex is cast straight to LevelKey, so indices must match the enum's
                // numeric values.
                string achievementId = GetAchievementIdByLevelKey ((LevelKey)levelIndex, score);
                if (achievementId != null) {
                    ReportProgress (achievementId, (bool success) => {
                        if (callback != null) {
                            callback (success);
                        }
                    });
                } else {
                    if (callback != null) {
                        callback (false);
                    }
                }
            }
        }

        public static void ReportProgress (string achievementId, System.Action<bool> callback)
        {
            // Null or empty ids complete with false; the callback is invoked without a null check
            // here, so one must be passed.
            if (string.IsNullOrEmpty (achievementId)) {
                callback (false);
                return;
            }
            if (UnityEngine.Social.localUser.authenticated) {
                // Progress 100 is full completion on the Social API's 0–100 scale; while signed
                // out the callback is never invoked.
                UnityEngine.Social.ReportProgress (achievementId, 100, callback);
            }
        }

        /// <summary>
        /// Only sets the local flag and reports nothing; Achievement.IsCompleted sees it when given
        /// the platform-based id from Achievement.GetId.
        /// </summary>
        public static void CompleteAchievement (string achievementId)
        {
            PlayerPrefs.SetInt (achievementId, 1);
        }

        public static void ReportScore (int levelIndex, long score, System.Action<bool> callback = null)
        {
            // Being signed out or lacking a leaderboard for the key means no report and no
            // callback; the lookup logs an error in the latter case.
            if (UnityEngine.Social.localUser.authenticated) {
                string leaderboardId = GetLeaderboardIdByLevelKey ((LevelKey)levelIndex);
                if (leaderboardId != null) {
                    UnityEngine.Social.ReportScore (score, leaderboardId, (bool success) => {
                        if (callback != null) {
                            callback (success);
                        }
                    });
                }
            }
        }

        public static void ReportScore (long score, string leaderboardId, System.Action<bool> callback)
        {
            if (UnityEngine.Social.localUser.authenticated) {
                UnityEngine.Social.ReportScore (score, leaderboardId, callback);
            }
        }

        private static void TryAutoAuthenticate (System.Action<bool> callback = null)
        {
            OnBusy (true);
            // A saved outcome from an earlier authentication takes precedence over
            // config.autoAuth; only AutoAuth.Yes starts Authenticate, which then lowers busy
            // itself.
            AutoAuth autoAuth = PlayerPrefs.HasKey (AUTO_AUTH) ? (AutoAuth)PlayerPrefs.GetInt (AUTO_AUTH) : config.autoAuth;
            if (autoAuth == AutoAuth.Yes) {
                Authenticate (callback);
            } else {
                OnBusy (false);
            }
        }
    }
}
