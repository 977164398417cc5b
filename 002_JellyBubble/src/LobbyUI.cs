using UnityEngine;
using JellyBubble;
using Protocol;

/// <summary>
/// The lobby's HUD on "UI Root": gold, gems and the record with the player's rank, the pig's HP
/// bar, the play, avatar shop and quiz buttons with their badges, the chat switch, the video ad
/// button and the event notice. Its buttons are raised to LobbySceneUI through
/// OnLobbyUIActionCommand.
/// </summary>
public class LobbyUI : MonoBehaviour {
    /// <summary>Lobby Action enum type</summary>
    public enum Action
    {
        ///<summary>Start a run.</summary>
        Play = 0,
        ///<summary>The pig's HP ran out: the fever starts.</summary>
        Accomplish,
        ///<summary>Change to avatar shop from lobby.</summary>
        ChangeAvatarShop,
        ///<summary>Change to quiz main from lobby.</summary>
        ChangeQuizMain,
        ///<summary>Turn the chat button on or off (the bool says which).</summary>
        EnableChat,
    }

    /// <summary>Status flags of lobby</summary>
    enum LobbyUIStat
    {
        None = 0,
        Active = 1,
        Ready = 2,
        OnPressedPlay = 4,
        ShowAdvertisement = 8,
        DisableChat = 16,
    }

    /// <summary>Lobby Action Command Delegate</summary>
    /// <param name="act">Called action type</param>
    /// <param name="bEnable">On or off, for EnableChat</param>
    public delegate void LobbyUIActionCommand(Action act, bool bEnable);

    /// <summary>Top Bar </summary>
    GameObject _lobbyTopbar;
    /// <summary>Client area</summary>
    GameObject _lobbyClientArea;
    /// <summary>Button bar </summary>
    GameObject _lobbyBottomBar;

    /// <summary>Gold and gem on the top bar (shared with the shops)</summary>
    UILabel _goldTxt;
    UILabel _gemTxt;

    /// <summary>Best record and the rank of this month</summary>
    UILabel _recordTxt;
    UILabel _rankTxt;

    /// <summary>Avatar button bedge</summary>
    GameObject _avatarBedge;
    UILabel _avatarBedgeTxt;

    /// <summary>Quiz button bedge</summary>
    GameObject _quizBedge;
    UILabel _quizBedgeTxt;

    /// <summary>Pig's HP bar</summary>
    UIWidget _pigHpWdg;
    UISprite _pigHpBar;

    /// <summary>Event notice</summary>
    GameObject _eventNotice;
    UILabel _eventNoticeTxt;

    /// <summary>Video advertisement button</summary>
    GameObject _btnAdv;

    ChatDialog _chatDlg;

    int _pigHp;
    int _pigMaxHp;

    /// <summary>Status of lobby</summary>
    LobbyUIStat _status;

    public LobbyUIActionCommand OnLobbyUIActionCommand;

    private void Start()
    {
        _lobbyTopbar = GameObject.Find("UI Root").transform.Find("TopBar/Lobby").gameObject;
        _lobbyClientArea = GameObject.Find("UI Root").transform.Find("ClientArea/Lobby").gameObject;
        _lobbyBottomBar = GameObject.Find("UI Root").transform.Find("BottomBar/Lobby").gameObject;

        _goldTxt = GameObject.Find("UI Root").transform.Find("TopBar/Gold/Txt").gameObject.GetComponent<UILabel>();
        _gemTxt = GameObject.Find("UI Root").transform.Find("TopBar/Gem/Txt").gameObject.GetComponent<UILabel>();

        _recordTxt = GameObject.Find("UI Root").transform.Find("TopBar/Lobby/Record/Txt").gameObject.GetComponent<UILabel>();
        _rankTxt = GameObject.Find("UI Root").transform.Find("TopBar/Lobby/Record/Rank").gameObject.GetComponent<UILabel>();

        _avatarBedge = GameObject.Find("UI Root").transform.Find("BottomBar/Lobby/BtnAvatar/BadgeAvatar").gameObject;
        _avatarBedgeTxt = GameObject.Find("UI Root").transform.Find("BottomBar/Lobby/BtnAvatar/BadgeAvatar/Txt").gameObject.GetComponent<UILabel>();

        _quizBedge = GameObject.Find("UI Root").transform.Find("BottomBar/Lobby/BtnQuiz/BadgeQuiz").gameObject;
        _quizBedgeTxt = GameObject.Find("UI Root").transform.Find("BottomBar/Lobby/BtnQuiz/BadgeQuiz/Txt").gameObject.GetComponent<UILabel>();

        _pigHpWdg = GameObject.Find("UI Root").transform.Find("ClientArea/Lobby/PigHp").gameObject.GetComponent<UIWidget>();
        _pigHpBar = GameObject.Find("UI Root").transform.Find("ClientArea/Lobby/PigHp/Bar").gameObject.GetComponent<UISprite>();

        _eventNotice = GameObject.Find("UI Root").transform.Find("ClientArea/Lobby/EventNotice").gameObject;
        _eventNoticeTxt = GameObject.Find("UI Root").transform.Find("ClientArea/Lobby/EventNotice/Txt").gameObject.GetComponent<UILabel>();

        _btnAdv = GameObject.Find("UI Root").transform.Find("TopBar/Lobby/BtnAdv").gameObject;

        _chatDlg = GameObject.Find("UI Root").transform.Find("TopBar/ChatDlg").gameObject.GetComponent<ChatDialog>();

        this.SetBtnHandler("BottomBar/Lobby/BtnPlay", "OnBtnPlay");
        this.SetBtnHandler("BottomBar/Lobby/BtnAvatar/BtnGo", "OnBtnAvatar");
        this.SetBtnHandler("BottomBar/Lobby/BtnQuiz/BtnGo", "OnBtnQuiz");
        this.SetBtnHandler("TopBar/Lobby/BtnChatOnOff", "OnBtnChatOnOff");
        this.SetBtnHandler("TopBar/Lobby/BtnAdv", "OnBtnAdv");
        this.SetBtnHandler("TopBar/Lobby/Record", "OnBtnRanking");

        Reset();

        AddStat(LobbyUIStat.Ready);
    }

    void OnBtnPlay()
    {
        if (UserDataManager.instance.IsShowDialog() || IsStatOn(LobbyUIStat.OnPressedPlay)) {
            return;
        }
        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button, true);
        }

        if (OnLobbyUIActionCommand != null) {
            AddStat(LobbyUIStat.OnPressedPlay);
            OnLobbyUIActionCommand(Action.Play, true);
        }
    }

    void OnBtnAvatar()
    {
        if (UserDataManager.instance.IsShowDialog()) {
            return;
        }
        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button, true);
        }

        if (OnLobbyUIActionCommand != null) {
            OnLobbyUIActionCommand(Action.ChangeAvatarShop, true);
        }
    }

    void OnBtnQuiz()
    {
        if (UserDataManager.instance.IsShowDialog()) {
            return;
        }
        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button, true);
        }

        if (OnLobbyUIActionCommand != null) {
            OnLobbyUIActionCommand(Action.ChangeQuizMain, true);
        }
    }

    /// <summary>Turns the chat button off, or on again</summary>
    void OnBtnChatOnOff()
    {
        if (UserDataManager.instance.IsShowDialog()) {
            return;
        }
        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button, true);
        }

        bool bEnable = IsStatOn(LobbyUIStat.DisableChat);
        if (bEnable) {
            RemoveStat(LobbyUIStat.DisableChat);
        } else {
            AddStat(LobbyUIStat.DisableChat);
        }

        if (OnLobbyUIActionCommand != null) {
            OnLobbyUIActionCommand(Action.EnableChat, bEnable);
        }
    }

    /// <summary>Plays a video; a finished one is rewarded with gold</summary>
    void OnBtnAdv()
    {
        if (UserDataManager.instance.IsShowDialog() || IsStatOn(LobbyUIStat.ShowAdvertisement)) {
            return;
        }
        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button, true);
        }

        if (!UnityAdManager.instance.IsAdvertisementReady()) {
            CheckAdvAvailable();
            return;
        }

        UnityAdManager.instance.OnVideoResult = (bool finished) => {
            RemoveStat(LobbyUIStat.ShowAdvertisement);

            if (finished) {
                MsgSetting rewardGold = GameDataManager.GetSetting("reward_advertisement_pop");
                uint reward = (uint)((rewardGold != null) ? rewardGold.v_int : 20000);

                string template = (StringTable.ExistString("str.msg.advertise.reward.gold")) ? StringTable.Get("str.msg.advertise.reward.gold") : "Reward! [ffc81f]{0:#,###}Golds[-]";
                GameObject notice = Util.ShowDialog("UI/Dialog_notice", string.Format(template, reward));
                if (notice != null) {
                    Dialog notiDlg = notice.GetComponent<Dialog>();
                    UserDataManager.instance.PushDialog(notice);
                    if (notiDlg != null) {
                        notiDlg.OnDisMiss = delegate(bool confirmed) {
                            UserDataManager.instance.PopDialog();
                        };
                    }
                }

                UserDataManager.instance.GainGold(reward);
                UpdateGold();
            }

            CheckAdvAvailable();
        };

        AddStat(LobbyUIStat.ShowAdvertisement);
        ShowObject(_btnAdv, false);
        UnityAdManager.instance.ShowInterstitialAd();
    }

    /// <summary>The monthly ranking: the top ranks and the player's own row</summary>
    void OnBtnRanking()
    {
        if (UserDataManager.instance.IsShowDialog()) {
            return;
        }
        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button, true);
        }

        GameObject dlgObj = Util.ShowDialog("UI/DialogRanking");
        if (dlgObj != null) {
            DialogRanking dlg = dlgObj.GetComponent<DialogRanking>();
            UserDataManager.instance.PushDialog(dlgObj);
            if (dlg != null) {
                dlg.OnDismiss = () => {
                    UserDataManager.instance.PopDialog();
                };
            }
        }
    }

    /// <summary>Set avatar bedge number</summary>
    /// <param name="numNew">New avatar count</param>
    void SetAvatarBadge(int numNew)
    {
        if (numNew > 0) {
            this._avatarBedgeTxt.text = numNew.ToString();
            ShowObject(this._avatarBedge, true);
        } else {
            ShowObject(this._avatarBedge, false);
        }
    }

    /// <summary>HP bar of the pig</summary>
    void UpdatePigHp()
    {
        if (_pigHpBar != null) {
            _pigHpBar.fillAmount = (_pigMaxHp > 0) ? (float)_pigHp / _pigMaxHp : 0f;
        }
    }

    void ShowObject(GameObject go, bool bShow)
    {
        if (go != null && go.activeSelf != bShow) {
            go.SetActive(bShow);
        }
    }

    /// <summary>Reset</summary>
    void Reset()
    {
        _status = LobbyUIStat.None;
        _pigHp = 0;
        _pigMaxHp = 0;
        UpdatePigHp();
        SetAvatarBadge(0);
        SetQuizBadge(0);
        ShowObject(_eventNotice, false);
        ShowObject(_btnAdv, false);
    }

    #region Public Methods
    public bool IsReady()
    {
        return IsStatOn(LobbyUIStat.Ready);
    }

    public void SetClientAreaAlpha(float alpha)
    {
        this._pigHpWdg.alpha = alpha;
        this._eventNoticeTxt.alpha = alpha;
    }

    /// <summary>Active lobby</summary>
    /// <param name="cntNewAvatar">new avatar count</param>
    public void ActiveLobby(int cntNewAvatar)
    {
        ShowObject(this._lobbyTopbar, true);
        ShowObject(this._lobbyClientArea, true);
        ShowObject(this._lobbyBottomBar, true);

        SetAvatarBadge(cntNewAvatar);

        UpdateGold();
        UpdateGem();
        UpdateRecord();

        if (IsOpenChatDlg()) {
            SetClientAreaAlpha(0.3f);
        } else {
            SetClientAreaAlpha(1.0f);
        }

        RemoveStat(LobbyUIStat.OnPressedPlay);
        AddStat(LobbyUIStat.Active);
    }

    public void DeactiveLobby()
    {
        ShowObject(this._lobbyTopbar, false);
        ShowObject(this._lobbyClientArea, false);
        ShowObject(this._lobbyBottomBar, false);

        RemoveStat(LobbyUIStat.Active);
    }

    public bool IsActiveLobby()
    {
        return IsStatOn(LobbyUIStat.Active);
    }

    public void SetUIPosition(Camera mainCam, Camera uiCam)
    {
        GameObject posMain, ui, area;
        GameObject lobbyArea = GameObject.Find("Root/Lobby");
        area = GameObject.Find("UI Root/BottomBar");

        // start item
        posMain = GameObject.Find("Root/Lobby/PosSets/posItem");
        ui = GameObject.Find("UI Root").transform.Find("BottomBar/Lobby/PosItem").gameObject;
        ui.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, ui, posMain, area, lobbyArea);

        // play btn
        posMain = GameObject.Find("Root/Lobby/PosSets/posBtnPlay");
        ui = GameObject.Find("UI Root").transform.Find("BottomBar/Lobby/BtnPlay").gameObject;
        ui.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, ui, posMain, area, lobbyArea);
    }

    public void UpdateGold()
    {
        _goldTxt.text = string.Format("{0:#,0}", UserDataManager.instance.Gold);
    }

    public void UpdateGem()
    {
        _gemTxt.text = string.Format("{0:#,0}", UserDataManager.instance.Gem);
    }

    /// <summary>Best record, and this month's rank once the ranking server has told it</summary>
    public void UpdateRecord()
    {
        _recordTxt.text = string.Format("{0:#,0}m", UserDataManager.instance.MaxScore);

        RankingManager.RankItem myRank = RankingManager.Instance.MyRank;
        _rankTxt.text = (RankingManager.Instance.IsEvaluatedMyRank && myRank.rank > 0) ? myRank.rank.ToString() : "?";
    }

    /// <summary>The pig is hit; at 0 HP the fever (Accomplish) starts, once until ResetDig</summary>
    public void OnHitPig(int damage)
    {
        if (_pigHp <= 0) {
            return;
        }

        _pigHp = Mathf.Max(0, _pigHp - damage);
        UpdatePigHp();

        if (_pigHp == 0 && OnLobbyUIActionCommand != null) {
            OnLobbyUIActionCommand(Action.Accomplish, true);
        }
    }

    public void ResetDig(int hp)
    {
        _pigMaxHp = hp;
        _pigHp = hp;
        UpdatePigHp();
    }

    public void ShowEventNotice(string strMsg)
    {
        _eventNoticeTxt.text = strMsg;
        ShowObject(_eventNotice, true);
    }

    /// <summary>Shows the video button while a video is ready and none is playing</summary>
    public void CheckAdvAvailable()
    {
        bool bReady = UnityAdManager.instance != null && UnityAdManager.instance.IsAdvertisementReady();
        ShowObject(_btnAdv, bReady && !IsShowAdvertisement());
    }

    public bool IsShowAdvertisement()
    {
        return IsStatOn(LobbyUIStat.ShowAdvertisement);
    }

    /// <summary>Set quiz bedge number</summary>
    /// <param name="cntBadge">Quiz rounds not answered yet</param>
    public void SetQuizBadge(int cntBadge)
    {
        if (cntBadge > 0) {
            this._quizBedgeTxt.text = cntBadge.ToString();
            ShowObject(this._quizBedge, true);
        } else {
            ShowObject(this._quizBedge, false);
        }
    }
    #endregion

    #region Local Methods

    /// <summary>Check whether chat dialog is open or not</summary>
    bool IsOpenChatDlg()
    {
        if (_chatDlg != null) {
            return _chatDlg.gameObject.activeSelf;
        }

        return false;
    }

    bool IsStatOn(LobbyUIStat checkStat)
    {
        return ((_status & checkStat) != 0) ? true : false;
    }

    void AddStat(LobbyUIStat add)
    {
        _status |= add;
    }

    void RemoveStat(LobbyUIStat del)
    {
        _status = (_status & ~del);
    }
    #endregion
}
