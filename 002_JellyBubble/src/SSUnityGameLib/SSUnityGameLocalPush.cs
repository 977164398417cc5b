using UnityEngine;

namespace SSUnityGameLib
{
    /// <summary>
    /// Schedules notifications on the device through the native local push plugin.
    /// </summary>
    public static class SSUnityGameLocalPush
    {
        private const string PluginClass = "kr.co.zaldevik.ssgamelib.unity.SSUnityGameLocalPush";

        /// <summary>
        /// key identifies the notification, fireDate is local time as yyyyMMddHHmmss, badge the app
        /// icon's count and sound a sound file name (empty for the default sound).
        /// </summary>
        public static void AddLocalPush(string key, string fireDate, string message, int badge, string sound)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass(PluginClass))
                {
                    jc.CallStatic("addLocalPush", key, fireDate, message, badge, sound);
                }
            }
        }

        public static void RemoveAllLocalPushes()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass(PluginClass))
                {
                    jc.CallStatic("removeAllLocalPushes");
                }
            }
        }
    }
}
