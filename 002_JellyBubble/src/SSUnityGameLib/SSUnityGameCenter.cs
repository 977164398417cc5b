using System;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

using UnityEngine.SocialPlatforms;

using GooglePlayGames;
using GooglePlayGames.BasicApi.SavedGame;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;

namespace SSUnityGameLib
{
    public class SSUnityGameCenter : SSUnitySingleton<SSUnityGameCenter>
    {
        public static bool EnableSavedGame = true;

        public delegate void deleOnLoginResult(bool isSucc);

        public deleOnLoginResult SetOnLoginResult;

        // # --- IOS ONLY ---
        private bool mAuthenticationCompleted;

#region MonoBehaviour
	void Awake () 
    {
        if (Application.platform == RuntimePlatform.Android)
        {
#if UNITY_ANDROID

            var config = new PlayGamesClientConfiguration.Builder().WithInvitationDelegate((Invitation invitation, bool shouldAutoAccept) => { }).WithMatchDelegate((TurnBasedMatch match, bool shouldAutoLaunch) => { });
            if (EnableSavedGame)
            {
                config.EnableSavedGames();
            }

            PlayGamesPlatform.InitializeInstance(config.Build());

            PlayGamesPlatform.DebugLogEnabled = true;

            // Activate the Google Play Games Platform.
            PlayGamesPlatform.Activate();
#else
            Application.Quit();
#endif
        }
	}

#endregion

#region Public interface
    public void Login()
    {
        Social.localUser.Authenticate((bool obj) => {
            mAuthenticationCompleted = obj;

            if(SetOnLoginResult != null)
            {
                SetOnLoginResult(obj);
            }

            if(obj)
            {
                GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
            }

        });
    }

    public void Logout()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            PlayGamesPlatform.Instance.SignOut();
        }
    }

    public string GetUserId()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return PlayGamesPlatform.Instance.GetUserId();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }

        return string.Empty;
    }

    /// <summary>
    /// Gets the access token.
    /// </summary>
    /// <returns>The access token.</returns>
    public string GetAccessToken()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            return PlayGamesPlatform.Instance.GetAccessToken();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
        }

        return string.Empty;
    }

    public void SetLeaderboardScore(string leaderboardId, long score)
    {
        if (!DidGameCenterAuthenticationComplete())
        {
#if UNITY_EDITOR
			Debug.Log("fail to report progress. authenticating not completed yet.");
#endif
            return;
        }

        Social.ReportScore(score, leaderboardId, (bool obj) => { });
    }

    public bool ShowLeaderboardUI(string leaderboardId, Action<UIStatus> callback)
    {
        if (!DidGameCenterAuthenticationComplete())
        {
            return false;
        }

#if UNITY_ANDROID
        PlayGamesPlatform pg = ((PlayGamesPlatform)Social.Active);

        pg.ShowLeaderboardUI(leaderboardId, callback);
#endif
        return true;
    }

    /// <summary>
    /// Determines whether player has been authenticated on Game Center.
    /// Before showing any Game Center Imterface that needs authentication to work, this returns whether you can do it safely.
    /// </summary>
    /// <returns><c>true</c> if player is authenticated; otherwise, <c>false</c>.</returns>
    public bool DidGameCenterAuthenticationComplete()
    {
        return Social.localUser.authenticated;
    }

    public void ShowAchievementUI(Action<UIStatus> callback)
    {
        if (!DidGameCenterAuthenticationComplete())
        {
            return;
        }

#if UNITY_ANDROID
        PlayGamesPlatform pg = ((PlayGamesPlatform)Social.Active);

        pg.ShowAchievementsUI(callback);
#endif
    }

    /// <summary>
    /// Reporting achievement progress on Game Center
    /// </summary>
    /// <param name="achievementID">Achievement I.</param>
    /// <param name="progress">Progress.</param>
    public void ReportAchievementProgress(string achievementID, double progress)
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer && Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        if (!DidGameCenterAuthenticationComplete())
        {
#if UNITY_EDITOR
			Debug.Log("You need to authorize player on Game Center before reporting achievements.");
#endif
            return;
        }

        PlayGamesPlatform pg = ((PlayGamesPlatform)Social.Active);

        pg.ReportProgress(achievementID, progress, (bool obj) => { });
    }


#endregion


    }
}
