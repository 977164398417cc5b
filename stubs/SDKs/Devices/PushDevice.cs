// Stand-in for the device side of the push plugins that SSUnityGameLib calls on Android
// (AndroidJavaClass "kr.co.zaldevik.ssgamelib.unity.SSUnityGamePush" and ".SSUnityGameLocalPush"),
// registered in UnityEngine.AndroidJavaObject.Devices. Scheduled notifications are kept in
// LocalPushes and printed, one line each, as the device would list them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Devices
{
	public static class PushDevice
	{
		public const string PushClass = "kr.co.zaldevik.ssgamelib.unity.SSUnityGamePush";
		public const string LocalPushClass = "kr.co.zaldevik.ssgamelib.unity.SSUnityGameLocalPush";

		// key -> (fire date yyyyMMddHHmmss, message)
		public static readonly SortedDictionary<string, string[]> LocalPushes = new SortedDictionary<string, string[]>();

		public static void Register()
		{
			LocalPushes.Clear();
			AndroidJavaObject.Devices[PushClass] = (method, args) =>
			{
				if (method == "registerPush")
					Console.WriteLine("[push] registered for push notifications");
				return null;
			};
			AndroidJavaObject.Devices[LocalPushClass] = (method, args) =>
			{
				switch (method)
				{
				case "addLocalPush":
					LocalPushes[(string)args[0]] = new[] { (string)args[1], (string)args[2] };
					Console.WriteLine("[push] scheduled {0} at {1}: {2}", args[0], args[1], args[2]);
					break;
				case "removeAllLocalPushes":
					LocalPushes.Clear();
					Console.WriteLine("[push] removed all scheduled notifications");
					break;
				}
				return null;
			};
		}
	}
}
