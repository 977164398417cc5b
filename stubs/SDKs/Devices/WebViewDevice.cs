// Stand-in for the device side of the web view plugin that SSUnityGameLib.SSUnityGameWebView calls on
// Android (AndroidJavaClass "kr.co.zaldevik.ssgamelib.unity.SSUnityGameWebView"), registered in
// UnityEngine.AndroidJavaObject.Devices. A page asked for is kept in LastUrl and printed as the
// device would open it; nothing is fetched and nothing leaves the machine.
using System;
using UnityEngine;

namespace Devices
{
	public static class WebViewDevice
	{
		public const string WebViewClass = "kr.co.zaldevik.ssgamelib.unity.SSUnityGameWebView";

		public static string LastUrl;

		public static void Register()
		{
			LastUrl = null;
			AndroidJavaObject.Devices[WebViewClass] = (method, args) =>
			{
				if (method == "showWebView")
				{
					LastUrl = (string)args[0];
					Console.WriteLine("[webview] showing {0}", LastUrl);
				}
				return null;
			};
		}
	}
}
