/*
 * Wraps the Facebook SDK in one object that persists across scenes: it starts the SDK on Start,
 * logs in asking for friends access, and shares links. A successful login is passed to
 * UserDataManager only if its user isn't already flagged as logged in to Facebook. Sharing sets
 * Time.timeScale to 0, and FeedCallback sets it back to 1 before reporting success through
 * OnFeedResult. OnHideUnity pauses and resumes the same way while the SDK shows or hides its UI
 * over the game.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
	public delegate void FBFeedDelegate(bool succ);

	public FacebookManager.FBFeedDelegate OnFeedResult;

	private Dictionary<string, string> mFriendsMap = new Dictionary<string, string>();
	private string fbid = string.Empty;

	public static FacebookManager instance = null;

	//-------------------------------------------
	private void Awake()
	{
		// The first instance takes the static slot and survives scene loads. Any later copy
		// destroys its own GameObject and returns before reaching DontDestroyOnLoad.
		if (FacebookManager.instance == null)
		{	FacebookManager.instance = this;	}
		else if (FacebookManager.instance != this)
		{
			GameObject.Destroy(gameObject);
			return;
		}
		GameObject.DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	private void Start()
	{
		if (!FB.IsInitialized)
		{
			FB.Init(this.SetInit, this.OnHideUnity);
		}
	}

	//-------------------------------------------
	// Private Methods

	private void SetInit()
	{
		if (FB.IsInitialized)
		{
			FB.ActivateApp();

			this.enabled = true;
		}
		else
		{
			CloverLog.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			Time.timeScale = 0f;
		}
		else
		{
			Time.timeScale = 1f;
		}
	}

	private void AuthCallback(ILoginResult result)
	{	
		// Both checks stop FacebookLoginComplete from running after a failed or cancelled login,
		// or a second time for a user already marked.
		if (FB.IsLoggedIn && !UserDataManager.instance.user.facebook_login)
		{
			UserDataManager.instance.FacebookLoginComplete();
		}
	}

	//-------------------------------------------
	public bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	public void Login()
	{
		if (!FB.IsLoggedIn)
		{
			var perms = new List<string>() {"user_friends"}; 
			FB.LogInWithReadPermissions(perms, this.AuthCallback);
		}
	}

	//-------------------------------------------
	public void Feed(string title, string caption,  string url, string imgUrl)
	{
		// Game time stays frozen while the share dialog is open; only FeedCallback restores it.
		Time.timeScale = 0;

		//share link
		Uri uri = null;
		Uri uri2 = null;
		// A null or empty string leaves its Uri null, so the SDK gets no link or image.
		if (!string.IsNullOrEmpty(url))
			uri = new Uri(url);
		if (!string.IsNullOrEmpty(imgUrl))
			uri2 = new Uri(imgUrl);
		FB.ShareLink(uri, title, caption, uri2, this.FeedCallback);
	}

	public void Feed(string title, string caption,  string desc, string url, string imgUrl)
	{
		Time.timeScale = 0;

		//share link
		Uri uri = null;
		Uri uri2 = null;
		if (!string.IsNullOrEmpty(url))
			uri = new Uri(url);
		if (!string.IsNullOrEmpty(imgUrl))
			uri2 = new Uri(imgUrl);
		// Works like the four-argument overload, except that desc, not caption, becomes the
		// content description.
		FB.ShareLink(uri, title, desc, uri2, this.FeedCallback);
	}

	private void FeedCallback(IShareResult result)
    {
    	Time.timeScale = 1;
        bool succ = false;
        // Checks run in order: a cancel or error gives false, a post id gives true, and otherwise
        // the raw JSON "posted" field decides. A missing field leaves the result false.
        if (result.Cancelled || !string.IsNullOrEmpty(result.Error))
        {
			succ = false;
        }
        else if (!string.IsNullOrEmpty(result.PostId))
        {
            succ = true;
        }
        else
        {
        	// Check to see if the user has clicked on Share
        	var json = JObject.Parse(result.RawResult);
        	JToken token;
			json.TryGetValue("posted", out token);
			
			if (token != null)
			{
				bool didSend = token.ToObject<bool>();
				if (didSend)
					succ = true;
			}
        }
        if (OnFeedResult != null)
        	OnFeedResult(succ);
    }

	//-------------------------------------------
	public class FacebookFriend
	{
		public string name = string.Empty;
		public string fbId = string.Empty;
	}
}
