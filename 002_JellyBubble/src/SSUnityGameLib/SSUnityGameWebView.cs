using UnityEngine;

namespace SSUnityGameLib
{
    /// <summary>
    /// Shows a page over the game in the native web view plugin.
    /// </summary>
    public class SSUnityGameWebView : SSUnitySingleton<SSUnityGameWebView>
    {
        public void ShowWebView(string url)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
            else if (Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("kr.co.zaldevik.ssgamelib.unity.SSUnityGameWebView"))
                {
                    jc.CallStatic("showWebView", url);
                }
            }
        }
    }
}
