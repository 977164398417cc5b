// Stand-in for the device side of the game's own Android activity that DialogResult calls for the
// Twitter share (AndroidJavaClass "kr.co.zaldevik.jellybubble.UnityPlayerNativeActivity"),
// registered in UnityEngine.AndroidJavaObject.Devices. It answers as the activity does, with
// SendMessage to the object the game named:
//   shareTwitter(objectName, picturePath, message)  prints the post it would make ([twitter]) and
//       answers OnTwitterCompleted "True"; "False" when there is no picture at that path.
// Nothing leaves the machine.
using System;
using System.IO;
using UnityEngine;

namespace Devices
{
	public static class ActivityDevice
	{
		public const string ActivityClass = "kr.co.zaldevik.jellybubble.UnityPlayerNativeActivity";

		public static void Register()
		{
			AndroidJavaObject.Devices[ActivityClass] = (method, args) =>
			{
				if (method == "shareTwitter")
				{
					bool shared = File.Exists((string)args[1]);
					if (shared)
						Console.WriteLine("[twitter] posted \"{0}\" with the picture {1}", args[2], args[1]);
					GameObject.Find((string)args[0]).SendMessage("OnTwitterCompleted", shared ? "True" : "False");
				}
				return null;
			};
		}
	}
}
