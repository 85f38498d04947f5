/*
 * Static Unity helpers that mostly call Java classes named by appending a class name to the
 * unityPackage prefix: image sharing, runtime permissions, alert dialogs, installed-app checks and
 * connectivity checks. Request methods store their handlers in static events, and the public Raise
 * methods fire whatever the latest request stored. Screen sharing captures a frame in a coroutine
 * on the caller's MonoBehaviour, using a static texture and a pending flag so that only one
 * capture runs at a time. Coroutine-driven animation helpers and numeric string checks sit
 * alongside.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace UnityApp.Foundation
{
    public static class Helper 
    {
        #region Events

        /// <summary>
        /// The three permission events are replaced together by SetPermissionCallback on every
        /// request, so a += subscription made elsewhere is dropped at the next request.
        /// </summary>
        public static event Action<string> OnAndroidPermissionGrantedCallback;

        public static event Action<string> OnAndroidPermissionDeniedOnceCallback;

        public static event Action<string> OnAndroidPermissionDeniedForeverCallback;

        public static event Action<bool> OnAndroidNetworkStateChangeCallback;

        /// <summary>
        /// Replaced on each ShowAndroidAlertDialog call, so only the latest dialog's handlers can
        /// fire.
        /// </summary>
        public static event Action OnAndroidAlertDialogPositiveCallback;

        public static event Action OnAndroidAlertDialogNegativeCallback;

        #endregion

        #region Image Share

        public static void ShareScreen (MonoBehaviour mono, string title,  string text, Action callback = null)
        {
            // While a capture is pending, the request is dropped silently, callback included.
            if (!hasImageShareProcessPending)
                InternalShareScreen (mono, new Rect (0, 0, Screen.width, Screen.height), title, text, callback);
        }

        /// <summary>
        /// The rect is in screen pixels with a bottom-left origin, as ReadPixels expects; its width
        /// and height, truncated to ints, set the texture size.
        /// </summary>
        public static void ShareScreen (MonoBehaviour mono, Rect rect, string title, string text, Action callback = null)
        {
            if (!hasImageShareProcessPending)
                InternalShareScreen (mono, rect, title, text, callback);
        }

        private static void InternalShareScreen (MonoBehaviour mono, Rect rect, string title, string text, Action callback = null)
        {
            // The end action reads the static screenShot that the coroutine has just filled, and
            // it destroys the texture right after ShareImage has encoded it.
            mono.StartCoroutine (ITakeScreenShot (rect, ()=>
            {
                ShareImage (title, text, screenShot);
                UnityEngine.Object.Destroy (screenShot);
                if (callback != null)
                    callback ();
            }));
        }

        public static void ShareImage(string title, string text, Texture2D image, System.Action callback = null)
        {
            string imageText;
            // A null image sends an empty string instead of base64 PNG data.
            if (image != null)
            {
                byte[] imageByte = image.EncodeToPNG();
                imageText = Convert.ToBase64String(imageByte);
            }
            else
                imageText = string.Empty;
            using (AndroidJavaClass jc = new AndroidJavaClass (unityPackage + "ImageShare"))
            {
                jc.CallStatic ("shareImage", title, text, imageText);
            }
            // Runs right after the Java call returns; nothing from the Java side reaches it.
            if (callback != null) 
                callback ();
        }

        /// <summary>
        /// Sets the pending flag for the whole capture so ShareScreen rejects new requests until
        /// the end action has run, or has thrown.
        /// </summary>
        private static IEnumerator ITakeScreenShot (Rect rect, Action endAction = null)
        {
            hasImageShareProcessPending = true;
            try
            {
                // Waiting for the end of the frame makes ReadPixels copy the fully rendered frame
                // rather than a partly drawn one.
                yield return new WaitForEndOfFrame ();
                // A new RGB24 texture without mipmaps is made for each capture; for example, a
                // 1080x1920 rect gives a 1080x1920 texture with no alpha.
                screenShot = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
                // Copies the rect from the screen into the texture starting at its bottom-left
                // corner.
                screenShot.ReadPixels(rect, 0, 0);
                screenShot.wrapMode = TextureWrapMode.Clamp;
                screenShot.Apply();
                if (endAction != null)
                    endAction ();
            }
            finally
            {
                hasImageShareProcessPending = false;
            }
        }

        #region iOS

        /// <summary>
        /// Bound to native functions linked statically into the iOS player; calling them on other
        /// platforms fails at runtime.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void _Share(string text, string image);

        [DllImport("__Internal")]
        public static extern void iOSReportAchievement(string achievementId, float progress, bool showsCompletionBanner);

        #endregion

        #endregion

        #region Editor Utils

        public static void ClearConsole ()
        {
            // Type.GetType returns null when the editor assembly cannot be found, as in player
            // builds, and the null-conditional calls then make this a no-op.
            System.Type logEntries = System.Type.GetType ("UnityEditorInternal.LogEntries,UnityEditor.dll");
            MethodInfo clear = logEntries?.GetMethod ("Clear", BindingFlags.Static | BindingFlags.Public);
            clear?.Invoke (null, null);
        }
        #endregion

        #region Android Permission

        public static bool HasPermission(AndroidPermission permission)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass(unityPackage + "Permission"))
            {
                return jc.CallStatic<bool>("hasPermission", GetPermissionString(permission));
            }
        }

        public static void RequestPremission (AndroidPermission permission, Action<string> grantedCallback = null, Action<string> deniedOnceCallback = null, Action<string> deniedForeverCallback = null)
        {
            // Stored before the Java call. A second request made before the first is answered
            // replaces the first's handlers with its own, nulls included.
            SetPermissionCallback (grantedCallback, deniedOnceCallback, deniedForeverCallback);
            using (AndroidJavaClass jc = new AndroidJavaClass(unityPackage + "Permission"))
            {
                // Besides the permission string, the Java side receives "app" and three method
                // names; the Raise methods below are what fire the stored handlers.
                jc.CallStatic ("requestPermission", 
                    GetPermissionString (permission),
                    "app", 
                    "OnAndroidPermissionGranted", 
                    "OnAndroidPermissionDeniedOnce", 
                    "OnAndroidPermissionDeniedForever");
            }
        }

        public static bool HasPermissionDeniedForever(AndroidPermission permission)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass(unityPackage + "Permission"))
            {
                return jc.CallStatic<bool>("hasPermissionDeniedForever", GetPermissionString(permission));
            }
        }

        private static void SetPermissionCallback(Action<string> grantedCallback = null, Action<string> deniedOnceCallback = null, Action<string> deniedForeverCallback = null)
        {
            OnAndroidPermissionGrantedCallback = grantedCallback;
            OnAndroidPermissionDeniedOnceCallback = deniedOnceCallback;
            OnAndroidPermissionDeniedForeverCallback = deniedForeverCallback;
        }

        /// <summary>
        /// Each Raise method fires the stored handler, if any, and leaves it in place, so a
        /// repeated raise calls it again.
        /// </summary>
        public static void RaiseOnAndroidPermissionGrantedCallback(string permission)
        {
            if (OnAndroidPermissionGrantedCallback != null)
                OnAndroidPermissionGrantedCallback (permission);
        }

        public static void RaiseOnAndroidPermissionDeniedOnceCallback(string permission)
        {
            if (OnAndroidPermissionDeniedOnceCallback != null)
                OnAndroidPermissionDeniedOnceCallback (permission);
        }

        public static void RaiseOnAndroidPermissionDeniedForeverCallback(string permission)
        {
            if (OnAndroidPermissionDeniedForeverCallback != null)
                OnAndroidPermissionDeniedForeverCallback (permission);
        }

        #endregion

        #region Android Alert Dialog

        /// <summary>
        /// Handlers are stored before the dialog is requested; along with the texts, the Java side
        /// gets "app" plus the positive and negative method names.
        /// </summary>
        public static void ShowAndroidAlertDialog (string title, string message, string positiveButtonString, string negativeButtonString, Action positiveCallback = null, Action negativeCallback = null)
        {
            OnAndroidAlertDialogPositiveCallback = positiveCallback;
            OnAndroidAlertDialogNegativeCallback = negativeCallback;
            using (AndroidJavaClass jc = new AndroidJavaClass (unityPackage + "AlertBox"))
            {
                jc.CallStatic ("showAlertDialog", "app", title, message, positiveButtonString, "OnClickedAndroidAlertDialogPositiveButton", negativeButtonString, "OnClickedAndroidAlertDialogNegativeButton");
            }
        }

        public static void RaiseOnAndroidAlertDialogNegativeCallback ()
        {
            if (OnAndroidAlertDialogNegativeCallback != null)
                OnAndroidAlertDialogNegativeCallback ();
        }

        public static void RaiseOnAndroidAlertDialogPositiveCallback ()
        {
            if (OnAndroidAlertDialogPositiveCallback != null)
                OnAndroidAlertDialogPositiveCallback ();
        }

        #endregion

        #region Android Package Install

        public static bool IsAndroidAppInstalled (string packageName)
        {
            using (AndroidJavaClass jc = new AndroidJavaClass (unityPackage + "AppInstall"))
            {
                bool installed = jc.CallStatic<bool> ("isAppInstalled", packageName);
                return installed;
            }
        }

        #endregion

        #region Android Network State Change
        public static void SetAndroidNetworkStateChangeCallback (Action<bool> isConnectedToInternet = null)
        {
        }

        public static bool IsConnectedToInternet()
        {
            // The current activity is taken from UnityPlayer and passed to Java; all three handles
            // are disposed when the block ends, after the result is read.
            using (AndroidJavaClass jc = new AndroidJavaClass(unityPackage + "NetworkChangeReceiver"))
            using (AndroidJavaClass jcUP = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject jo = jcUP.GetStatic<AndroidJavaObject> ("currentActivity"))
            {
                bool isConnected = jc.CallStatic<bool> ("getConnectivityStatus", jo);
                return isConnected;
            }
        }

        public static void RaiseOnAndroidNetworkStateChangeCallback (bool isConnectedToInternet)
        {
            if (OnAndroidNetworkStateChangeCallback != null)
                OnAndroidNetworkStateChangeCallback (isConnectedToInternet);
        }
        #endregion

        /// <summary>
        /// Uses int.TryParse with the default integer style and the current culture: " 42 " and
        /// "-7" pass, while "4.2", null and "12345678901" (beyond Int32 range) fail.
        /// </summary>
        public static bool IsNumeric (this string value)
        {  
            int output;  
            return int.TryParse (value, out output); 
        }

        /// <summary>
        /// True only for a digit 0–9; a lone sign or a space fails to parse.
        /// </summary>
        public static bool IsNumeric (this char value)
        {  
            int output;  
            return int.TryParse (value.ToString (), out output); 
        }
        #region Animation

        public static void Animate (MonoBehaviour mono, Vector2 start, Vector2 middle, Vector2 end, float time, System.Action<Vector2,float> runAction, System.Action endCallback = null)
        {
            mono.StartCoroutine (AnimateEnumerator (start, middle, end, time, runAction, endCallback));
        }

        public static void Animate (MonoBehaviour mono, float time, System.Action<float> start, System.Action<float> end, System.Action callback = null)
        {
            mono.StartCoroutine (AnimateEnumerator (time, start, end, callback));
        }

        public static void Animate (MonoBehaviour mono, float time, System.Action<float> run, System.Action callback = null)
        {
            mono.StartCoroutine (AnimateEnumerator (time, run, callback));
        }

        private static IEnumerator AnimateEnumerator (float time, System.Action<float> run, System.Action callback = null)
        {
            // Progress grows by deltaTime/time each frame. For example, time 0.5 at 0.1 s frames
            // gives about 0, 0.2, 0.4, 0.6, 0.8 and roughly 1. With deltaTime 0, as when
            // Time.timeScale is 0, progress stalls.
            for (float i = 0; i <= 1; i += Time.deltaTime / time) {
                run (i);
                yield return null;
            }
            // The loop exits only once progress passes 1, so this call lands the exact end state;
            // run may already have received a value near 1.
            run (1f);
            if (callback != null)
                callback ();
        }

        private static IEnumerator AnimateEnumerator (float time, System.Action<float> start, System.Action<float> end, System.Action callback = null)
        {
            // The start phase runs to 1, then the end phase restarts progress at 0, so the whole
            // run lasts about twice time.
            for (float i = 0; i <= 1; i += Time.deltaTime / time) {
                start (i);
                yield return null;
            }
            start (1);
            for (float i = 0; i <= 1; i += Time.deltaTime / time) {
                end (i);
                yield return null;
            }
            end (1);

            if (callback != null)
                callback ();
        }

        private static IEnumerator AnimateEnumerator (Vector2 start, Vector2 middle, Vector2 end, float time, System.Action<Vector2,float> runAction, System.Action endCallback = null)
        {
            // Each leg lerps with its own progress, so runAction's second argument drops from 1
            // back to 0 at the middle point; Vector2.Lerp clamps it to [0,1].
            for (float i = 0; i <= 1; i += Time.deltaTime / time) {
                runAction (Vector2.Lerp (start, middle, i),i);
                yield return null;
            }
            runAction (middle,1);
            for (float i = 0; i <= 1; i += Time.deltaTime / time) {
                runAction (Vector2.Lerp (middle, end, i),i);
                yield return null;
            }
            runAction (end,1);
            if (endCallback != null)
                endCallback ();
        }
        #endregion

        #region Private Methods and Variables

        /// <summary>
        /// Prefix for every Java class used here; each call appends a class name such as ImageShare
        /// or Permission.
        /// </summary>
        private const string unityPackage = "com.lanlara.unityappfoundation.";

        private static string GetPermissionString (AndroidPermission permission)
        {
            // Uses the enum member name, so names must match Android's permission constants; a
            // member named CAMERA gives "android.permission.CAMERA".
            return "android.permission." + permission;
        }

        /// <summary>
        /// Holds the capture between the coroutine and its end action; only one exists at a time,
        /// guarded by the pending flag.
        /// </summary>
        private static Texture2D screenShot;

        /// <summary>
        /// Checked only by the two ShareScreen overloads; ShareImage ignores it.
        /// </summary>
        private static bool hasImageShareProcessPending = false;

        #endregion
    }
}
