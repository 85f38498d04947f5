// Stand-in for the Unity engine (not Unity itself): the Android device behind AndroidJavaClass,
// for the Java classes the game names, and the Social API that a game-service platform fills.
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>The device's state: granted permissions and the alert dialog on screen.</summary>
    public static class AndroidDevice
    {
        public static readonly HashSet<string> granted = new HashSet<string>();
        /// <summary>The setting that makes the device deny permission requests.</summary>
        public static bool denyPermissions = Environment.GetEnvironmentVariable("DEVICE_DENY_PERMISSIONS") == "1";
        public static string[] dialog;

        /// <summary>The player's choice on the open alert dialog, answered as the device does.</summary>
        public static void AnswerDialog(bool positive)
        {
            if (dialog == null) return;
            string[] d = dialog;
            dialog = null;
            GameObject.Find(d[0])?.SendMessage(positive ? d[4] : d[6]);
        }

        internal static void Reset() { granted.Clear(); dialog = null; denyPermissions = false; }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public T Call<T>(string method, params object[] args) { return (T)Answer(method, args, typeof(T)); }
        public void Call(string method, params object[] args) { Answer(method, args, typeof(void)); }
        /// <summary>
        /// Fields always read as their default value here.
        /// </summary>
        public T Get<T>(string field) { return default(T); }
        public T CallStatic<T>(string method, params object[] args) { return (T)Answer(method, args, typeof(T)); }
        public void CallStatic(string method, params object[] args) { Answer(method, args, typeof(void)); }

        public T GetStatic<T>(string field)
        {
            return field == "currentActivity" ? (T)(object)new AndroidJavaObject("android.app.Activity") : default(T);
        }

        /// <summary>
        /// Methods are answered by name alone, whatever the class. The cases below act on
        /// AndroidDevice or give fixed values, and any other call returns a default value or a new
        /// empty AndroidJavaObject, where Unity calls into Java.
        /// </summary>
        object Answer(string method, object[] args, Type result)
        {
            string[] a = args.Select(x => x?.ToString()).ToArray();
            switch (method)
            {
                case "hasPermission": return AndroidDevice.granted.Contains(a[0]);
                case "hasPermissionDeniedForever": return false;
                case "requestPermission":
                    if (!AndroidDevice.denyPermissions) AndroidDevice.granted.Add(a[0]);
                    GameObject.Find(a[1])?.SendMessage(AndroidDevice.denyPermissions ? a[3] : a[2], a[0]);
                    return null;
                case "showAlertDialog":
                    AndroidDevice.dialog = a;
                    Console.WriteLine("[android dialog] " + a[1] + ": " + a[2] + " [" + a[3] + "] [" + a[5] + "]");
                    return null;
                case "shareImage":
                    int bytes = string.IsNullOrEmpty(a[2]) ? 0 : Convert.FromBase64String(a[2]).Length;
                    Console.WriteLine("[android share] " + a[0] + " | " + a[1] + " | image " + bytes + " bytes");
                    return null;
                case "isAppInstalled": return false;
                case "getConnectivityStatus": return true;
            }
            if (result == typeof(void)) return null;
            return result.IsValueType ? Activator.CreateInstance(result) : new AndroidJavaObject(method);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Social
    {
        /// <summary>
        /// Active stays null until a platform sets it, so the members below throw before then,
        /// where Unity supplies a default platform.
        /// </summary>
        public static ISocialPlatform Active { get; set; }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowLeaderboardUI();
        void ShowAchievementsUI();
    }
}
