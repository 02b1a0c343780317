// Stand-in for the outside Java plugin com.unity3d.plugin.UnityAndroidPermissions: reads the
// permissions granted on the activity and asks its user for more.
using System.Collections.Generic;
using android.app;
using UnityEngine;

namespace com.unity3d.plugin
{
    public class UnityAndroidPermissions
    {
        public bool IsPermissionGranted(Activity activity, string permissionName)
        {
            return activity.grantedPermissions.Contains(permissionName);
        }

        /// <summary>
        /// Asks the user for each permission, records a grant on the activity, and calls the
        /// callback's OnPermissionGranted, OnPermissionDenied or OnPermissionDeniedAndDontAskAgain
        /// with the name, as Java calls a proxy. Every answer comes before this returns.
        /// </summary>
        public void RequestPermissionAsync(Activity activity, string[] permissionNames, AndroidJavaProxy callback)
        {
            foreach (string permissionName in permissionNames)
            {
                Activity.Answer answer = activity.answers.GetValueOrDefault(permissionName, Activity.Answer.Denied);
                if (answer == Activity.Answer.Granted)
                    activity.grantedPermissions.Add(permissionName);
                callback.Invoke("OnPermission" + answer, new object[] { permissionName });
            }
        }
    }
}
