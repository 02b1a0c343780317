// Stand-in for the phone: the Java class com.unity3d.player.UnityPlayer, which hands plugins the
// current activity, and that activity (android.app.Activity) together with the phone's user, who
// answers permission requests as a host, test or example sets.
using System.Collections.Generic;

namespace android.app
{
    public class Activity
    {
        public enum Answer
        {
            Granted,
            Denied,
            DeniedAndDontAskAgain
        }

        public readonly HashSet<string> grantedPermissions = new HashSet<string>();

        /// <summary>
        /// What the user answers when asked for each permission; one not listed is denied.
        /// </summary>
        public readonly Dictionary<string, Answer> answers = new Dictionary<string, Answer>();
    }
}

namespace com.unity3d.player
{
    public class UnityPlayer
    {
        public static android.app.Activity currentActivity = new android.app.Activity();
    }
}
