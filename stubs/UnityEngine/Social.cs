// Stands in for the Unity engine's Social API (the active platform is set by the Google Play
// stand-in; with none, there is no local user and scores are not reported), the GameCenter
// platform (iOS only; nothing to show here) and the built-in Unity Ads service, whose ad plays
// until the next frame and then reports Finished (Show returns first, as on a device).
using System;

namespace UnityEngine
{
	public static class Social
	{
		public static SocialPlatforms.ISocialPlatform Active { get; set; }

		public static SocialPlatforms.ILocalUser localUser
		{
			get { return Active != null ? Active.localUser : null; }
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (Active != null)
				Active.ReportScore(score, board, callback);
			else if (callback != null)
				callback(false);
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportScore(long score, string board, Action<bool> callback);
	}

	public interface IUserProfile
	{
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
	public class GameCenterPlatform
	{
		public static void ShowDefaultAchievementCompletionBanner(bool value)
		{
		}
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished,
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		static bool initialized;

		public static void Initialize(string appId)
		{
			initialized = true;
		}

		public static bool isSupported
		{
			get { return true; }
		}

		static ShowOptions showing;

		public static bool isShowing
		{
			get { return showing != null; }
		}

		public static bool IsReady(string zoneId)
		{
			return initialized;
		}

		public static void Show(string zoneId, ShowOptions options)
		{
			Console.Out.WriteLine("Unity Ads: ad shown (" + zoneId + ")");
			showing = options ?? new ShowOptions();
		}

		// The frame after Show: the ad has played to its end.
		internal static void Frame()
		{
			var done = showing;
			showing = null;
			if (done != null && done.resultCallback != null)
				done.resultCallback(ShowResult.Finished);
		}

		internal static void Reset()
		{
			initialized = false;
			showing = null;
		}
	}
}
