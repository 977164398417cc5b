// Stands in for the Facebook SDK for Unity (Facebook.Unity), with only what the game calls. Nothing
// leaves the machine: Init succeeds, a log-in asks nobody and logs in, a shared link is printed and
// answered with the id of the new post (numbered per run). Answers come at once, within the call.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
		string PostId { get; }
	}

	public static class FB
	{
		static int posts;

		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get; private set; }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			Console.Out.WriteLine("Facebook: initialized");
			if (onInitComplete != null)
				onInitComplete();
		}

		public static void ActivateApp()
		{
			Console.Out.WriteLine("Facebook: app activated");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			IsLoggedIn = true;
			Console.Out.WriteLine("Facebook: logged in (" + string.Join(", ", permissions ?? new string[0]) + ")");
			if (callback != null)
				callback(new Result(JsonConvert.SerializeObject(new { permissions = permissions }), null));
		}

		public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
		{
			string postId = "post_" + (++posts);
			Console.Out.WriteLine("Facebook: shared \"" + contentTitle + "\" (" + contentDescription + ") " + contentURL + " as " + postId);
			if (callback != null)
				callback(new Result(JsonConvert.SerializeObject(new { postId = postId, posted = true }), postId));
		}

		class Result : ILoginResult, IShareResult
		{
			public Result(string rawResult, string postId)
			{
				RawResult = rawResult;
				PostId = postId;
			}

			public string Error
			{
				get { return null; }
			}

			public bool Cancelled
			{
				get { return false; }
			}

			public string RawResult { get; private set; }

			public string PostId { get; private set; }
		}
	}
}
