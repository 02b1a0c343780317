/*
 * Checks and requests Android runtime permissions by calling a Java plugin through Unity's JNI
 * bridge, and turns the plugin's callbacks into values of the Result enum. The plugin object and
 * the current activity are each created on first use and cached in static fields, so every later
 * call shares them. RequestPermission checks synchronously first and only starts the asynchronous
 * Java request when the permission is not yet held. In that case a Callback proxy is handed to
 * Java, and its methods forward the outcome to the caller's delegate, so onResult may run at once
 * or later.
 */
using UnityEngine;
using System;

public class AndroidPermissionsManager
{
    public enum Result
    {
        PermissionGranted,
        PermissionDenied,
        PermissionDeniedAndDontAskAgain
    }

    /// <summary>
    /// Cache behind the _class property; it stays null until that getter first runs.
    /// </summary>
    static AndroidJavaObject __class;
    static AndroidJavaObject activity
    {
        get
        {
            // The activity is read once from UnityPlayer's static currentActivity, and every later
            // call reuses that same reference.
            if (_activity == null)
                _activity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            return _activity;
        }
    }
    static AndroidJavaObject _activity = null;
    static AndroidJavaObject _class
    {
        get
        {
            if (__class == null)
                __class = new AndroidJavaObject("com.unity3d.plugin.UnityAndroidPermissions");
            return __class;
        }
    }

    public static bool IsPermissionGranted(string permissionName)
    {
        return _class.Call<bool>("IsPermissionGranted", new object[] { activity, permissionName });
    }

    public static void RequestPermission(string permissionName, System.Action<Result> onResult = null)
    {
        // When the permission is already held, onResult runs synchronously with PermissionGranted
        // and no request reaches Java. Otherwise the request is asynchronous, and the string each
        // callback receives is ignored.
        if (IsPermissionGranted(permissionName))
        {
            if (onResult != null)
                onResult(Result.PermissionGranted);
        }
        else
            _class.Call("RequestPermissionAsync", new object[] { activity, new string[] { permissionName }, new Callback((string s) => { if (onResult != null) onResult(Result.PermissionGranted); }, (string s) => { if (onResult != null) onResult(Result.PermissionDenied); }, (string s) => { if (onResult != null) onResult(Result.PermissionDeniedAndDontAskAgain); }) });
    }

    /// <summary>
    /// Java calls these methods by name through AndroidJavaProxy, so their names must match the
    /// plugin interface given to the base constructor.
    /// </summary>
    class Callback : AndroidJavaProxy
    {
        public Callback(System.Action<string> onPermissionGranted = null, System.Action<string> onPermissionDenied = null, System.Action<string> onPermissionDeniedAndDontAskAgain = null) : base("com.unity3d.plugin.UnityAndroidPermissions$IPermissionRequestResult2")
        {
            _OnPermissionGranted = onPermissionGranted;
            _OnPermissionDenied = onPermissionDenied;
            _OnPermissionDeniedAndDontAskAgain = onPermissionDeniedAndDontAskAgain;
        }

        /// <summary>
        /// Each event holds one constructor delegate and may be null, which is why every forwarding
        /// method checks it first.
        /// </summary>
        event System.Action<string> _OnPermissionGranted;
        event System.Action<string> _OnPermissionDenied;
        event System.Action<string> _OnPermissionDeniedAndDontAskAgain;

        public virtual void OnPermissionGranted(string s)
        {
            if (_OnPermissionGranted != null)
                _OnPermissionGranted(s);
        }

        public virtual void OnPermissionDenied(string s)
        {
            if (_OnPermissionDenied != null)
                _OnPermissionDenied(s);
        }

        /// <summary>
        /// Falls back to the plain denied handler when no don't-ask-again handler was given, so a
        /// caller that wired only denial still hears about it.
        /// </summary>
        public virtual void OnPermissionDeniedAndDontAskAgain(string s)
        {
            if (_OnPermissionDeniedAndDontAskAgain != null)
                _OnPermissionDeniedAndDontAskAgain(s);
            else if (_OnPermissionDenied != null)
                _OnPermissionDenied(s);
        }
    }
}
