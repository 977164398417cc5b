/*
 * Keeps one scene-persistent wrapper around Unity Ads. It initializes the service at Start,
 * reports readiness and support, and shows the rewarded video zone. While a video is showing, game
 * time is frozen. The result callback restores time, reports to OnVideoResult whether the video
 * finished, and logs the outcome.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityAdManager : MonoBehaviour
{
	public static UnityAdManager	instance		= null;

	public delegate void VideoAdDelegate(bool finished);

	public VideoAdDelegate	OnVideoResult;

    /// <summary>
    /// Set to true on every show request, whatever the result, and nothing in this class resets it.
    /// </summary>
    public bool HasAdvertisementShown;

	void Awake()
	{
		if (instance == null)
			instance = this;
		else if (instance != this)
		{
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
	}

	void Start()
	{
		Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID");
	}

    /// <summary>
    /// 광고가 준비되었는지 여부 반환
    /// </summary>
    /// <returns></returns>
	public bool IsAdvertisementReady()
	{
        // Must use the same zone name as ShowInterstitialAd, or readiness is checked for a
        // different placement.
        return Advertisement.IsReady("rewardedVideoZone");
    }

    /// <summary>
    /// 광고 기능 사용 가능 여부 반환
    /// </summary>
    /// <returns></returns>
    public bool IsAdvertisementSupported()
    {
        return Advertisement.isSupported;
    }

    /// <summary>
    /// Unity광고 보여주기
    /// </summary>
	public void ShowInterstitialAd()
	{
		// Setting timeScale to zero pauses gameplay until the result callback sets it back to 1.
		Time.timeScale = 0;

        HasAdvertisementShown = true;

		const string AD_ZONE = "rewardedVideoZone";

		bool	videoFinished	= false;

        Advertisement.Show(AD_ZONE, new ShowOptions
        {
            resultCallback = result =>
            {
                // Only Finished counts as watched; Skipped and Failed both report false.
                switch (result)
                {
                    case ShowResult.Finished:
                        videoFinished = true;
                        break;

                    case ShowResult.Skipped:
                        videoFinished = false;
                        break;

                    case ShowResult.Failed:
                        videoFinished = false;
                        break;
                }

                Time.timeScale = 1;

                if (OnVideoResult != null)
                    OnVideoResult(videoFinished);

                SSUnityGameLib.SSUnityGameWebLog.Log("on_watch_ad", "succeed", videoFinished.ToString());
            }
        });
	}

	public bool IsAdvertisementShowing()
	{
		return Advertisement.isShowing;
	}
}
