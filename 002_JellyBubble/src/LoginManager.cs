/*
 * Runs the game's startup work from one singleton component: patching, checking data files,
 * choosing between cloud and device saves, submitting ranking scores and reporting crashes.
 * StartPatch sets up the patcher's callbacks. When patching completes, the file list is rebuilt
 * into name-to-url and name-to-MD5 maps, and _CheckDataFiles verifies each .pb file before loading
 * game data and raising SetOnPatchCompleted. A static LoginStat bit set records pending actions,
 * which MoveToNext consumes after the cloud-save check. SetRank first fetches the server time,
 * resets the monthly score when the month has changed, and then decides how the score is reported.
 */
using JellyBubble;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Protocol;
using SSUnityGameLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

/// <summary>
/// The static fields below belong to the class, not to one instance, so patch state and flags
/// persist if the singleton object is recreated.
/// </summary>
public class LoginManager : MonoBehaviourSingleton<LoginManager>
{
    /// <summary>
    /// Bit flags combined in _status; each value is a distinct power of two, so several can be set
    /// at once, e.g. ReserveShowRanking | RequestedLogin = 4 | 8 = 12.
    /// </summary>
    public enum LoginStat
    {
        None = 0,
        ForceToReload = 1 << 0,
        ReserveShowAchievement = 1 << 1,
        ReserveShowRanking = 1 << 2,
        RequestedLogin = 1 << 3
    }

    public delegate void deleLoginCompleted(bool ok);
    public delegate void delePatchProgress(float f);
    public delegate void deleDownloadProgress(float f1, float f2, string msg);
    public delegate void deleShowRanking(bool succ);
    /// <summary>
    /// Receives whether the server time was parsed, the resulting time (device UTC on failure) and
    /// the rank data passed through unchanged.
    /// </summary>
    public delegate void deleCheckTimeComplete(bool ok, DateTime currTime, IRankData rankData);
    public delegate void delePatchCompleted(bool ok);

    /// <summary>
    /// Callback fields start as no-op lambdas, so they can be invoked without null checks;
    /// SetOnPatchCompleted fires with true only after the .pb files verify or when a verified patch
    /// already exists.
    /// </summary>
    public deleLoginCompleted SetOnLoginCompleted = _ => { };
    public deleLoginCompleted SetOnPatchCompleted = _ => { };
    public delePatchProgress SetOnPatchProgress = _ => { };
    public deleDownloadProgress SetOnDownloadProgress = (v1, v2, msg) => { };

    /// <summary>
    /// Keyed by file name and filled together from the patcher's list config on patch completion;
    /// both maps are cleared before each rebuild.
    /// </summary>
    private static Dictionary<string, string> mNameToUrl = new Dictionary<string, string>();
    private static Dictionary<string, string> mNameToMD5 = new Dictionary<string, string>();
    /// <summary>
    /// Set only after the .pb checks pass; once true, StartPatch skips the patcher and reports
    /// success at once.
    /// </summary>
    private static bool mPatched = false;

    /// <summary>
    /// Read and changed only through IsStatOn, AddStat, RemoveStat and ResetStat.
    /// </summary>
    private static LoginStat _status = LoginStat.None;
    /// <summary>
    /// Counts MoveToNext calls; it is private and not reset in this class, so it only grows.
    /// </summary>
    private static int _checkCnt = 0;

    /// <summary>
    /// Invoked with true by MoveToNext when a reserved ranking display is consumed.
    /// </summary>
    public static deleShowRanking OnShowRanking = null;

    private GoogleMobileAds.Api.BannerView mBannerView = null;
    /// <summary>
    /// Number of exception logs seen by HandleLog; decides how many crash reports are sent and
    /// whether the quit dialog appears.
    /// </summary>
    private int mException;

    /// <summary>
    /// Holds a banner assigned from outside; OnDestroy only drops this reference.
    /// </summary>
    public GoogleMobileAds.Api.BannerView BannerView
    {
        get { return mBannerView; }
        set { mBannerView = value; }
    } 

    /// <summary>
    /// Returns the Google Play Games id when the local user is a PlayGamesLocalUser, and an empty
    /// string for any other social user or none.
    /// </summary>
    public string UserId
    {
        get
        {
            if (Social.localUser != null)
            {
                var gpgUser = Social.localUser as GooglePlayGames.PlayGamesLocalUser;

                if (gpgUser != null)
                    return gpgUser.id;
            }

            return string.Empty;
        }
    }
    /// <summary>
    /// Adds the patcher components before any StartPatch call, and routes every Unity log message
    /// to HandleLog so exceptions are counted and reported.
    /// </summary>
    private void Awake()
    {
        gameObject.AddComponent<SSUnityGamePatcher>();
        gameObject.AddComponent<SSUnityGamePatcherDummyImpl>();

        Application.RegisterLogCallback(HandleLog);
    }

    void OnDestroy()
    {
        BannerView = null;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Resolves a logical file name to its local patched path through its download url; unknown
    /// names, including any requested before patching completes, give an empty string, which Md5Sum
    /// treats as a missing file.
    /// </summary>
    public string GetFileFullPath(string file)
    {
        if (mNameToUrl.ContainsKey(file))
        {
            return SSUnityGamePatcher.Instance.GetPatchFilePath(mNameToUrl[file]);
        }

        return string.Empty;
    }
    public string GetUrl(string file)
    {
        if (mNameToUrl.ContainsKey(file))
        {
            return mNameToUrl[file];
        }

        return string.Empty;
    }
    /// <summary>
    /// Hashes the whole file in memory and writes each byte as two lowercase hex digits, e.g. byte
    /// 0x0A becomes "0a"; 16 bytes give 32 characters, so the final PadLeft leaves the result
    /// unchanged. A null, empty or missing path returns an empty string.
    /// </summary>
    public string Md5Sum(string path)
    {
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
        {
            return string.Empty;
        }

        var buffer = File.ReadAllBytes(path);
        var md5 = new MD5CryptoServiceProvider();
        var hash = md5.ComputeHash(buffer);
        var ret = string.Empty;
        for (var i = 0; i < hash.Length; i++)
        {
            ret += Convert.ToString(hash[i], 16).PadLeft(2, '0');
        }

        return ret.PadLeft(32, '0');
    }

    /// <summary>
    /// Checks only names ending in .pb. The first missing or mismatching file shows a notice whose
    /// dismissal quits, or quits after one second when no dialog appears, and stops without setting
    /// mPatched or raising completion.
    /// </summary>
    private IEnumerator _CheckDataFiles()
    {
        foreach (var fileName in mNameToUrl.Keys)
        {
            if (!fileName.EndsWith(".pb"))
                continue;

            var fullpath = GetFileFullPath(fileName);
            var md5 = Md5Sum(fullpath);
            // String.Equals is ordinal and case-sensitive, so the configured checksum must also be
            // lowercase hex to match.
            if (string.IsNullOrEmpty(md5) || !md5.Equals(mNameToMD5[fileName]))
            {
                // 파일이 깨짐, 메시지 호출
                var strMsg = StringTable.ExistString("str.msg.datafile.invalid") ? StringTable.Get("str.msg.datafile.invalid") : "The data file is corrupted.";
                var go = Util.ShowDialog("UI/Dialog_notice", strMsg);
                if (go != null)
                {
                    go.GetComponent<Dialog>().OnDisMiss = confirmed =>
                    {
                        Application.Quit();
                    };
                }
                else
                {
                    // Invoke finds ApplicationQuit by name, so that method must keep its name.
                    Invoke("ApplicationQuit", 1f);
                }
                yield break;
            }
        }
        mPatched = true;

        // Game data, user data and local push setup read the verified files, so they run only here
        // after every check has passed.
        if (Constants.AppSetting._useDownloadData)
        {
            GameDataManager.instance.LoadGameData();
            UserDataManager.instance.Init();
            GameDataManager.instance.CheckLocalPushReward();
            GameDataManager.instance.RefreshLocalPush(true);
        }

        this.SetOnPatchCompleted(true);
    }

    /// <summary>
    /// Sets up the patcher and assigns its three callbacks after InitPatcher and SetUnityMode; a
    /// call after a verified patch reports success immediately without touching the patcher.
    /// </summary>
    public void StartPatch()
    {
        if (mPatched)
        {
            this.SetOnPatchCompleted(true);
            return;
        }

        SSUnityGamePatcher.Instance.InitPatcher(Constants.AppSetting.CmsID, Constants.AppSetting.AppID, Constants.AppSetting.ResourceDomain);
        SSUnityGamePatcher.Instance.SetUnityMode(true);
        // Converts the server file list from name, url and md5 fields into checksum, url and
        // localpath fields, e.g. {name:"a.pb",url:u,md5:m} becomes
        // {checksum:m,url:u,localpath:"a.pb"}, returned as a JSON array string.
        SSUnityGamePatcher.Instance.SetOnCheckToBeUpdatedFileUnity = jsonData => {
            var filelist = new JArray();

            var jo = JObject.Parse(jsonData);
            var jfilelist = jo["file"].Value<JArray>();
            foreach (JObject file in jfilelist)
            {
                var checksum = file["md5"].Value<string>();
                var filename = file["name"].Value<string>();
                var url = file["url"].Value<string>();

                var f = new JObject();
                f["checksum"] = checksum;
                f["url"] = url;
                f["localpath"] = filename;

                filelist.Add(f);
            }

            return filelist.ToString();
        };
        // Progress values are forwarded unchanged to SetOnPatchProgress.
        SSUnityGamePatcher.Instance.SetOnDownloadStatus = progress =>
        {
            this.SetOnPatchProgress(progress);
        };
        // On completion the maps are rebuilt from the patcher's list config, and verification then
        // runs as a coroutine on this component.
        SSUnityGamePatcher.Instance.SetOnPatchComplete = () =>
        {
            mNameToUrl.Clear();
            mNameToMD5.Clear();

            var jsonData = SSUnityGamePatcher.Instance.GetListConfig();
            // With no list config the maps stay empty and completion is not signalled; the logged
            // exception also reaches HandleLog as a crash.
            if (string.IsNullOrEmpty(jsonData))
            {
                Debug.LogException(new System.Exception("ListConfig data is empty."));
                return;
            }
            var jo = JObject.Parse(jsonData);

            var jfilelist = jo["file"].Value<JArray>();
            foreach (JObject file in jfilelist)
            {
                var filename = file["name"].Value<string>();
                var url = file["url"].Value<string>();
                var checksum = file["md5"].Value<string>();

                // Dictionary.Add throws on a repeated name, which stops the rebuild at that entry.
                mNameToUrl.Add(filename, url);
                mNameToMD5.Add(filename, checksum);
            }

            StartCoroutine(_CheckDataFiles());
        };
    }

    /// <summary>
    /// Reacts only to exception logs. Each increments mException; the first four each send a crash
    /// report, and the first also shows a notice, freezes game time and schedules a quit. From the
    /// fifth on, only the counter changes.
    /// </summary>
    public void HandleLog(string log, string stack, LogType type)
    {
        if (type != LogType.Exception)
            return;

        mException++;

        var dicLog = new Dictionary<string, object>();
        dicLog.Add("type", type.ToString());
        // Seconds since startup, unaffected by timeScale.
        dicLog.Add("playTime", Time.realtimeSinceStartup.ToString());
        dicLog.Add("log", log);
        dicLog.Add("stack", stack);

        if (mException < 5)
        {
            var dicDevice = new Dictionary<string, string>();
            dicDevice.Add("ProcessorType", SystemInfo.processorType);
            dicDevice.Add("ProcessorCount", SystemInfo.processorCount.ToString());
            dicDevice.Add("Device-Model", SystemInfo.deviceModel);
            dicDevice.Add("OS", SystemInfo.operatingSystem);
            dicDevice.Add("MemorySize", SystemInfo.systemMemorySize.ToString());
            dicDevice.Add("GPU-Memory", SystemInfo.graphicsMemorySize.ToString());
            dicDevice.Add("GPU-Name", SystemInfo.graphicsDeviceName);
            dicDevice.Add("GPU-Vendor", SystemInfo.graphicsDeviceVendor);
            dicDevice.Add("GPU-VendorID", SystemInfo.graphicsDeviceVendorID.ToString());
            dicDevice.Add("GPU-id", SystemInfo.graphicsDeviceID.ToString());
            dicDevice.Add("GPU-Version", SystemInfo.graphicsDeviceVersion);
            dicDevice.Add("GPU-ShaderLevel", SystemInfo.graphicsShaderLevel.ToString());
            dicDevice.Add("GPU-PixelFillrate", SystemInfo.graphicsPixelFillrate.ToString());

            dicLog.Add("unity_device", JsonConvert.SerializeObject(dicDevice, Formatting.None));

            // The user block is added only when a user object exists; otherwise the report carries
            // device data alone.
            var user = UserDataManager.instance.user;
            if (user != null)
            {
                var dicUser = new Dictionary<string, string>();
                dicUser.Add("user_id", user.user_id.ToString());
                dicUser.Add("score", user.maxScore.ToString());
                dicUser.Add("stage_index", user.stage_index.ToString());

                dicLog.Add("user", JsonConvert.SerializeObject(dicUser, Formatting.None));
            }

            SSUnityGameWebLog.Log("crash", dicLog);

            // Only the first exception opens the dialog and starts the timer, so later exceptions
            // do not stack dialogs.
            if (mException == 1)
            {
                GameObject go = Util.ShowDialog("UI/Dialog_notice", "An unexpected error has occurred.");
                if (go != null)
                {
                    go.GetComponent<Dialog>().OnDisMiss = confirmed =>
                    {
                        Application.Quit();
                    };
                }

                // Stopping scaled time halts gameplay while the notice is up; the app quits on
                // dismissal or after three real seconds, whichever comes first.
                Time.timeScale = 0;
                // The wait uses real time, so it still completes after timeScale is set to 0.
                StartCoroutine(_QuitAfterRealtime(3f));
            }
        }
    }

    /// <summary>
    /// Target of the named Invoke in _CheckDataFiles.
    /// </summary>
    void ApplicationQuit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Checks real time once per frame; e.g. seconds 3 started at time 10 quits on the first frame
    /// at or after 13.
    /// </summary>
    private IEnumerator _QuitAfterRealtime(float seconds)
    {
        var end = Time.realtimeSinceStartup + seconds;
        while (Time.realtimeSinceStartup < end)
            yield return null;
        Application.Quit();
    }

    /// <summary>
    /// Reports 100 percent for each achievement whose target the score reaches and stops at the
    /// first it misses, so only a leading run is reported; e.g. targets 100, 500, 1000 with score
    /// 600 report the first two. Entries with an empty store id are skipped.
    /// </summary>
    public static void CheckAchievement(uint score)
    {
        var achievementList = GameDataManager.instance.Achievements;
        int i;
        for (i = 0; i < achievementList.Count; i++)
        {
            if (score >= achievementList[i].targetAmount)
            {
                float percent = 100;
                string gkey = achievementList[i].playstoreId;
                if (!String.IsNullOrEmpty(gkey))
                {
                    SSUnityGameCenter.Instance.ReportAchievementProgress(gkey, percent);
                }
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// Until did_check_cloud_data is set by a choice in ShowCloudDataExistDialog, each call repeats
    /// the check. On Android it reads the "userinfo" save and offers it only when it is at least as
    /// good in gold, max score and costume count; otherwise local data is kept, server saving is
    /// enabled and MoveToNext continues.
    /// </summary>
    public static void CheckCloudData()
    {
        var isChecked = Convert.ToBoolean(PlayerPrefs.GetInt("did_check_cloud_data", 0));
        if (!isChecked)
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                GooglePlayDataManager.instance.OnReadComplete = userdata =>
                {
                    // Null means no save was returned. Example: cloud gold 500 vs local 300, score
                    // 2000 vs 2000 and costumes 3 vs 3 opens the dialog; cloud gold 200 keeps
                    // local data.
                    if (userdata != null)
                    {
                        // 로컬 데이터보다 더 좋은값을 가지고 있을 경우 서버 데이터를 불러올것을 선택한다.
                        if (userdata.gold >= UserDataManager.instance.user.gold &&
                            userdata.maxScore >= UserDataManager.instance.user.maxScore &&
                            userdata.collected_costume.Count >= UserDataManager.instance.user.collected_costume.Count)
                        {
                            ShowCloudDataExistDialog(userdata);
                        }
                        else
                        {
                            UserDataManager.instance.SaveToServer = true;
                            MoveToNext();
                        }
                    }
                    else
                    {
                        UserDataManager.instance.SaveToServer = true;
                        MoveToNext();
                    }
                };
                // Results arrive through OnReadComplete, so it is assigned before the read starts.
                GooglePlayDataManager.instance.ReadSavedGame("userinfo");
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
            }
        }
        else
        {
            // Already checked: skip the read and continue.
            UserDataManager.instance.SaveToServer = true;
            MoveToNext();
        }
    }

    /// <summary>
    /// Lets the player choose cloud or device data. When the table has str.msg.reset.cloud.data,
    /// the choice applies directly and Cancel leaves everything pending; otherwise each choice
    /// opens a confirmation. The confirming paths mark the check done, enable server saving and
    /// call MoveToNext, and taking cloud data sets ForceToReload.
    /// </summary>
    private static void ShowCloudDataExistDialog(MsgUser serverUserData)
    {
        var strMsg = StringTable.ExistString("str.msg.select.data") ? StringTable.Get("str.msg.select.data") : "Saved data exists.\n Would you like to apply this data?";
        var strCancel = StringTable.ExistString("str.cancel") ? StringTable.Get("str.cancel") : "Cancel";
        var strCloud = StringTable.ExistString("str.button.use.cloud.data") ? StringTable.Get("str.button.use.cloud.data") : "Apply";
        var strDevice = StringTable.ExistString("str.button.use.device.data") ? StringTable.Get("str.button.use.device.data") : "Save";
        var go = Util.ShowSelectData(strMsg, strCancel, strCloud, strDevice);
        // Without a DialogSelectData component the flow continues without setting the preference,
        // so the check runs again on a later call.
        var dialog = go.GetComponent<DialogSelectData>();
        if (dialog != null)
        {
            var strOk = StringTable.ExistString("str.ok") ? StringTable.Get("str.ok") : "OK";

            dialog.CloudUserData = serverUserData;
            dialog.OnDisMiss = (selectType, cloudData) => {
                if (StringTable.ExistString("str.msg.reset.cloud.data"))
                {
                    if (selectType != DialogSelectData.SelectType.Cancel)
                    {
                        // Cloud data replaces local data only when the dialog supplied it;
                        // ForceToReload makes the next MoveToNext switch to the lobby.
                        if (selectType == DialogSelectData.SelectType.SelectCloud && cloudData != null)
                        {
                            UserDataManager.instance.ReplaceUserData(cloudData);
                            AddStat(LoginStat.ForceToReload);
                        }

                        PlayerPrefs.SetInt("did_check_cloud_data", 1);
                        PlayerPrefs.Save();
                        UserDataManager.instance.SaveToServer = true;
                        MoveToNext();
                    }
                }
                else
                {
                    // Declining the cloud overwrite still marks the check done and keeps local
                    // data.
                    if (selectType == DialogSelectData.SelectType.SelectCloud)
                    {
                        var strMsgConfirm = StringTable.ExistString("str.msg.overwrite.cloud.data") ? StringTable.Get("str.msg.overwrite.cloud.data") : "Game data will save as cloud data\n Would you like to apply this change?";
                        GameObject go2 = Util.ShowDialog("UI/Dialog_confirm", strMsgConfirm, strOk, strCancel);

                        Dialog dialog2 = go2.GetComponent<Dialog>();
                        if (dialog2 != null && cloudData != null)
                        {
                            // The handler is attached only when cloud data exists; with null cloud
                            // data this confirmation does not continue the flow.
                            dialog2.OnDisMiss = confirmed =>
                            {
                                if (confirmed)
                                {
                                    UserDataManager.instance.ReplaceUserData(cloudData);
                                    AddStat(LoginStat.ForceToReload);
                                }

                                PlayerPrefs.SetInt("did_check_cloud_data", 1);
                                PlayerPrefs.Save();
                                UserDataManager.instance.SaveToServer = true;
                                MoveToNext();
                            };
                        }
                    }
                    else
                    {
                        var strMsgConfirm = StringTable.ExistString("str.msg.overwrite.device.data") ? StringTable.Get("str.msg.overwrite.device.data") : "Current game data will save in cloud.\nWould you like to save?";
                        GameObject go2 = Util.ShowDialog("UI/Dialog_confirm", strMsgConfirm, strOk, strCancel);

                        Dialog dialog2 = go2.GetComponent<Dialog>();
                        if (dialog2 != null)
                        {
                            // Either answer keeps device data and finishes the check; confirmed is
                            // not consulted.
                            dialog2.OnDisMiss = confirmed =>
                            {
                                PlayerPrefs.SetInt("did_check_cloud_data", 1);
                                PlayerPrefs.Save();
                                UserDataManager.instance.SaveToServer = true;
                                MoveToNext();
                            };
                        }
                    }
                }
            };
        }
        else
        {
            MoveToNext();
        }
    }

    /// <summary>
    /// Acts on at most one pending action per call, in order: lobby reload, then achievement UI,
    /// then ranking. The reload happens when ForceToReload is set, or from the second call onward
    /// while IntroScene is loaded; e.g. a first call from IntroScene with no flags only counts.
    /// </summary>
    public static void MoveToNext()
    {
        _checkCnt++;
        // 인트로씬일경우 씬을 다시 호출해서 이어서 시작한다.
        // 하지만 클라우드에서 내려받았을경우 강제로 새로고침을 해야한다.
        if (_checkCnt >= 2 && Application.loadedLevelName.Equals("IntroScene") || IsStatOn(LoginStat.ForceToReload))
        {
            // Clearing the flag first stops a later call from reloading again.
            RemoveStat(LoginStat.ForceToReload);
            SceneManager.SwitchScene("LobbyScene");
        }
        else if (IsStatOn(LoginStat.ReserveShowAchievement))
        {
            RemoveStat(LoginStat.ReserveShowAchievement);
            SSUnityGameCenter.Instance.ShowAchievementUI(obj => {
            });
        }
        else if (IsStatOn(LoginStat.ReserveShowRanking))
        {
            RemoveStat(LoginStat.ReserveShowRanking);
            // The stored callback stays assigned after use.
            if (OnShowRanking != null)
                OnShowRanking(true);
        }
    }

    /// <summary>
    /// Requests the time for the device's UTC offset, sent in seconds (e.g. +9 hours as 32400). If
    /// the request fails, the body is not JSON, or "now" is missing or unparsable, PostEvent gets
    /// false and the device's UTC time.
    /// </summary>
    public System.Collections.IEnumerator CheckServerTime(IRankData rankdata, deleCheckTimeComplete PostEvent)
    {
        var offset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.UtcNow);
        var url = string.Format("http://api.timeservice.example/adhoc/info/datetime/?tz_offset={0}", offset.TotalSeconds);
        var www = new WWW(url);

        // Captured before the request, so a failure still reports a time.
        var currTime = DateTime.UtcNow;
        bool res = false;

        yield return www;
        if (www.error == null)
        {
            try
            {
                var jo = JObject.Parse(www.text);
                if (jo != null)
                {
                    JToken token = null;
                    jo.TryGetValue("now", out token);
                    if (token != null)
                    {
                        var now = token.ToString();
                        // Convert.ToDateTime parses with the current culture, so the server's
                        // format must be one it accepts.
                        currTime = Convert.ToDateTime(now);
                        res = true;
                    }
                }
            }
            catch
            {
            }
        }

        if (PostEvent != null)
            PostEvent(res, currTime, rankdata);
    }

    /// <summary>
    /// Once the server time is known, an empty stored time or one in a different year or month
    /// resets the player's score, and the time is re-stamped. With a user id and a higher score,
    /// OnCompleteRank(true) fires when the score reaches the top list or the list is empty;
    /// otherwise SetMyScore submits it. Other cases report false.
    /// </summary>
    public void SetRank(IRankData rankdata)
    {
        StartCoroutine(MonoBehaviourSingleton<LoginManager>.Instance.CheckServerTime(rankdata, (ok, currTime, _rankdata) =>
             {
                 if (ok)
                 {
                     //lastUpdate가 null이거나 month가 지났을 경우 0으로 초기화
                     if (String.IsNullOrEmpty(UserDataManager.instance.UpdatedRankTime))
                     {
                         MonoBehaviourSingleton<RankingManager>.Instance.ResetMyScore(false);
                     }
                     else
                     {
                         try
                         {
                             // A stored time that cannot be parsed falls into the empty catch and
                             // leaves the score untouched; the stamp below is still written.
                             var last = Convert.ToDateTime(UserDataManager.instance.UpdatedRankTime);
                             // E.g. a March update checked in April resets, and so does the same
                             // month in a different year.
                             if (last.Year != currTime.Year || last.Month != currTime.Month)
                             {
                                 MonoBehaviourSingleton<RankingManager>.Instance.ResetMyScore(false);

                                 if (_rankdata.isSync)
                                 {
                                     // Synced rank data drops its pending gain, and the local max
                                     // score then takes whatever gain remains.
                                     _rankdata.gainScore = 0;
                                 }

                                 MonoBehaviourSingleton<RankingManager>.Instance.MyRank.score = 0;
                                 UserDataManager.instance.MaxScore = _rankdata.gainScore;
                             }
                         }
                         catch
                         {
                         }
                     }
                     // Written in the current culture's format, which Convert.ToDateTime above
                     // reads back on the next call.
                     UserDataManager.instance.UpdatedRankTime = currTime.ToString();

                     if (MonoBehaviourSingleton<RankingManager>.Instance.IsSetUserId && _rankdata.gainScore > MonoBehaviourSingleton<RankingManager>.Instance.MyRank.score)
                     {
                         // E.g. with a top-list minimum of 1200, a gain of 1500 takes the direct
                         // callback and 900 goes to SetMyScore.
                         var minScore = MonoBehaviourSingleton<RankingManager>.Instance.MinScoreOfTopRank();
                         // 하나도 없으면
                         if (minScore == 0 || _rankdata.gainScore >= minScore)
                         {
                             if (_rankdata.OnCompleteRank != null)
                                 _rankdata.OnCompleteRank(true, _rankdata.userName, _rankdata.gainScore);
                         }
                         else
                         {
                             MonoBehaviourSingleton<LoginManager>.Instance.SetMyScore(_rankdata);
                         }
                     }
                     else
                     {
                         if (_rankdata.OnCompleteRank != null)
                             _rankdata.OnCompleteRank(false, _rankdata.userName, _rankdata.gainScore);
                     }
                 }
                 else
                 {
                     Debug.Log("[SetRank] Failed to get servertime.");
                     if (_rankdata.OnCompleteRank != null)
                         _rankdata.OnCompleteRank(false, _rankdata.userName, _rankdata.gainScore);
                 }
             }));
    }


    /// <summary>
    /// Submits only when a user name is set and the selected costume exists; the image string comes
    /// from the costume's uid, and an empty comment falls back to the current ranking comment. On
    /// success all rankings refresh and OnCompleteRank fires with false; on failure nothing is
    /// reported.
    /// </summary>
    public void SetMyScore(IRankData rankdata, string comment = null)
    {
        var cost = GameDataManager.instance.GetCostume(UserDataManager.instance.SelectedAvatar);

        if (!String.IsNullOrEmpty(rankdata.userName)
            && cost != null)
        {
            if (string.IsNullOrEmpty(comment))
            {
                comment = MonoBehaviourSingleton<RankingManager>.Instance.MyRank.comment;
            }

            string imgUrl = GameDataManager.instance.GetStringByUid(cost.uid);

            MonoBehaviourSingleton<RankingManager>.Instance.SetMyScore(rankdata, imgUrl, comment, (succ, _rankdata) =>
                 {
                     if (succ)
                     {
                         MonoBehaviourSingleton<RankingManager>.Instance.RefreshAll(null);
                         if (_rankdata.OnCompleteRank != null)
                             _rankdata.OnCompleteRank(false, _rankdata.userName, _rankdata.gainScore);
                     }
                 });
        }
    }

    /// <summary>
    /// Reservations are consumed by MoveToNext, one per call.
    /// </summary>
    public static void SetReserveShowAchievement()
    {
        AddStat(LoginStat.ReserveShowAchievement);
    }

    public static void ResetReserveShowAchievement()
    {
        RemoveStat(LoginStat.ReserveShowAchievement);
    }

    public static bool IsReservedShowAchievement()
    {
        return IsStatOn(LoginStat.ReserveShowAchievement);
    }

    /// <summary>
    /// A null argument keeps the previous callback but still sets the flag.
    /// </summary>
    public static void SetReserveShowRanking(deleShowRanking ShowRanking)
    {
        if (ShowRanking != null)
            OnShowRanking = ShowRanking;

        AddStat(LoginStat.ReserveShowRanking);
    }

    public static void ResetReserveShowRanking()
    {
        RemoveStat(LoginStat.ReserveShowRanking);
    }

    public static bool IsReservedShowRanking()
    {
        return IsStatOn(LoginStat.ReserveShowRanking);
    }

    /// <summary>
    /// RequestedLogin is only set, cleared and queried through these helpers; MoveToNext ignores
    /// it.
    /// </summary>
    public static void SetRequestLogin()
    {
        AddStat(LoginStat.RequestedLogin);
    } 

    public static void ResetRequestLogin()
    {
        RemoveStat(LoginStat.RequestedLogin);
    }

    public static bool IsRequestedLogin()
    {
        return IsStatOn(LoginStat.RequestedLogin);
    }

    /// <summary>
    /// True when every bit of checkStat is set; passing None always returns true because its mask
    /// is zero.
    /// </summary>
    public static bool IsStatOn(LoginStat checkStat)
    {
       return (_status & checkStat) == checkStat ? true : false;
    }

    public static void AddStat(LoginStat add)
    {
        _status |= add;
    }

    public static void RemoveStat(LoginStat del)
    {
        // Clears only the given bits, e.g. status 6 without ReserveShowAchievement (2) leaves 4.
        _status = _status & ~(del);
    }

    public static void ResetStat()
    {
        // Clears every flag, including a pending ForceToReload.
        _status = LoginStat.None;
    }
}
