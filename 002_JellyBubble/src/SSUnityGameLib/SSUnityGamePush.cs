using UnityEngine;

namespace SSUnityGameLib
{
    /// <summary>
    /// Registers the device for the server's push notifications through the native push plugin.
    /// </summary>
    public static class SSUnityGamePush
    {
        public static void RegisterPush()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.ssgamelib.unity.SSUnityGamePush"))
                {
                    jc.CallStatic("registerPush");
                }
            }
        }
    }
}
