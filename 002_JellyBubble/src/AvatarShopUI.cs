using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using SSUnityGameLib;
using Protocol;
using JellyBubble;

public class AvatarShopUI : MonoBehaviour
{
    #region Definitions
    public enum Action
    {
        ChangeLobby = 0,
        ChangeGoldShop,
        GetClientRect,
        UpdateUI,
    }

    public delegate void AvatarShopUIActionCommand(Action act, ref Rectanglef rect);

    #endregion // Definitions
    /*------------------------------------------------------------------*\
     *                              CONSTANTS                           *
    \*------------------------------------------------------------------*/
    #region Constants
    private const float		_moveJellykingDuration	= 0.4f;	// elapsed time to change the avatar

    private const int       NUM_DISPLAY_AVATAR      = 5;
    private const int       CACHING_DISPLAY_AVATAR  = NUM_DISPLAY_AVATAR - 3;
    private const float     SELECT_SCALE            = 1.4f;
    private const float     SCALE_TWEEN_DURATION    = 0.3f;
    #endregion // Constants

    /*------------------------------------------------------------------*\
     *                               PRIVATES                           *
    \*------------------------------------------------------------------*/
    #region Privates
    private GameObject  _dialogRoot;

    private GameObject	_avatarTopbar;
    private GameObject	_avatarClientArea;
    private GameObject	_avatarBottomBar;
    private GameObject	_avatarRoot;

    private GameObject _shopBedge;
    private UILabel _shopBedgeTxt;
    private GameObject _freeBedge;
    private UILabel _freeBedgeTxt;

    private UILabel _avatarName;

    private UISprite _conditionWdg;
    private UISprite _conditionIcon;
    private UILabel  _conditionTxt;

    private UILabel _btnBuyTxt;
    private UILabel _btnLockTxt;
    private UILabel _btnPressableTxt;

    private GameObject	_btnBuy;
    private GameObject	_btnLock;
    private GameObject  _btnLockIcon;
    private GameObject _btnPressableLock;

    private GameObject _ground;

    private Jellyking[] _avatars;

    private ChatDialog _chatDlg;

    private int _idxSelected;
    private int _indiAvatarCurr;
    private int _indiAvatarPrev;

    // left -> right, jellyking slide
    private float _interval;
    private Vector3f _tmpPos;

    // UI status
    private AvatarShopUIStat _status;
    private enum AvatarShopUIStat
    {
        None                = 0         // off
        , Active            = 0x00000001// activation
        , Ready             = 0x00000002// all resources are loaded
        , OnScrollAvatar    = 0x00000008// change main avatar
        , CurrAvatarScrollComplete  = 0x00000010// the main avatar is arrvied in the middle
        , NextAvatarScrollComplete  = 0x00000020// the next avatar is arrived
    }

    // right mouse button drag
    private Vector3 _lastPickPos;

    // limitation client rect area
    private Rectanglef _rectClient;
    #endregion // Privates
    /*------------------------------------------------------------------*\
     *                                PUBLICS                           *
    \*------------------------------------------------------------------*/
    #region Publics

    public AvatarShopUIActionCommand OnAvatarShopUIActionCommand;
    #endregion // Publics
    /*------------------------------------------------------------------*\
     *                            PRIVATE METHODS                       *
    \*------------------------------------------------------------------*/
    #region Private Methods
    void Awake()
    {
        _tmpPos = new Vector3f();
        _rectClient = new Rectanglef();
        _avatars = new Jellyking[CACHING_DISPLAY_AVATAR + NUM_DISPLAY_AVATAR];
    }
    // Use this for initialization
	void Start ()
    {
        _dialogRoot = GameObject.Find("UI Root/Dialog Root");

        _avatarTopbar = GameObject.Find("UI Root").transform.Find("TopBar/AvatarShop").gameObject;
        _avatarClientArea = GameObject.Find("UI Root").transform.Find("ClientArea/AvatarShop").gameObject;
        _avatarBottomBar = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop").gameObject;

        _shopBedge = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnShop/BadgeShop").gameObject;
        _shopBedgeTxt = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnShop/BadgeShop/Txt").gameObject.GetComponent<UILabel>();
        _freeBedge = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnFree/BadgeFree").gameObject;
        _freeBedgeTxt = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnFree/BadgeFree/Txt").gameObject.GetComponent<UILabel>();

        _avatarName = GameObject.Find("UI Root").transform.Find("ClientArea/AvatarShop/AvatarName").gameObject.GetComponent<UILabel>();
        _conditionWdg = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/AchieveCondition/Bg").gameObject.GetComponent<UISprite>();
        _conditionIcon = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/AchieveCondition/Icon").gameObject.GetComponent<UISprite>();
        _conditionTxt = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/AchieveCondition/Txt").gameObject.GetComponent<UILabel>();
        _btnBuyTxt = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnBuy/BtnGet/Txt").gameObject.GetComponent<UILabel>();
        _btnLockTxt = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnBuy/BtnLock/Txt").gameObject.GetComponent<UILabel>();
        _btnPressableTxt = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnBuy/BtnPressableLock/Txt").gameObject.GetComponent<UILabel>();
        _btnLockIcon = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnBuy/BtnLock/IconLock").gameObject;
        _btnBuy = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnBuy/BtnGet").gameObject;
        _btnLock = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnBuy/BtnLock").gameObject;
        _btnPressableLock = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnBuy/BtnPressableLock").gameObject;

        _chatDlg = GameObject.Find("UI Root").transform.Find("TopBar/ChatDlg").gameObject.GetComponent<ChatDialog>();

        _avatarRoot = GameObject.Find("Root/AvatarShop");
        _ground = GameObject.Find("Root").transform.Find("AvatarGround").gameObject;

        for (int idx = 0; idx < _avatars.Length; ++idx)
        {
            string strAvatar = string.Format("AvatarShop/Avatar-{0}", idx);
            _avatars[idx] = GameObject.Find("Root").transform.Find(strAvatar).gameObject.GetComponent<Jellyking>();
        }

        this.SetBtnHandler("TopBar/AvatarShop/BtnBack", "OnBtnBackLobby");
        this.SetBtnHandler("BottomBar/AvatarShop/BtnShop/BtnGo", "OnBtnShop");
        this.SetBtnHandler("BottomBar/AvatarShop/BtnFree/BtnGo", "OnBtnFree");
        this.SetBtnHandler("BottomBar/AvatarShop/BtnBuy/BtnGet", "OnBtnBuy");
        this.SetBtnHandler("BottomBar/AvatarShop/BtnBuy/BtnPressableLock", "OnBtnBuy");
        this.SetBtnHandler("ClientArea/AvatarShop/BtnPrev", "OnBtnPrev");
        this.SetBtnHandler("ClientArea/AvatarShop/BtnNext", "OnBtnNext");

        string strShop = StringTable.ExistString("str.btn.shop") ? StringTable.Get("str.btn.shop") : "Shop";
        string strFree = StringTable.ExistString("str.btn.free") ? StringTable.Get("str.btn.free") : "Free";
        this.transform.Find("BottomBar/AvatarShop/BtnShop/BtnGo/Txt").GetComponent<UILabel>().text = strShop;
        this.transform.Find("BottomBar/AvatarShop/BtnFree/BtnGo/Txt").GetComponent<UILabel>().text = strFree;

        Reset();

        AddStat(AvatarShopUIStat.Ready);
    }

    void OnBtnShop()
    {
        // IAP에 상품이 정상적으로 등록되어있어야 한다.
        List<MsgCashItem> cashItems = GameDataManager.instance.CashItems;
        bool canBuyItem = false;
        foreach (MsgCashItem item in cashItems)
        {
            string id = "";
#if UNITY_ANDROID
            id = item.playStoreId;
#elif UNITY_IOS
            id = item.iosId;
#endif
            SSUnityGameIAP.ProductInfo pi = SSUnityGameIAP.Instance.GetProductInfo(id);
            if (pi != null && !string.IsNullOrEmpty(pi.readablePrice))
            {
                canBuyItem = true;
            }
        }

        if (canBuyItem)
        {
            if (UserDataManager.instance.IsShowDialog() == true)
                return;
            if (SoundManager.instance != null)
                SoundManager.instance.PlayFx(FX.Button, true);

            Rectanglef rect = null;
            if (OnAvatarShopUIActionCommand != null)
            {
                OnAvatarShopUIActionCommand(Action.ChangeGoldShop, ref rect);
            }
        }
        else
        {
            if (UserDataManager.instance.IsShowDialog())
                return;
            if (SoundManager.instance != null)
                SoundManager.instance.PlayFx(FX.Button, true);

            string msg = "Not ready.";
            if (StringTable.instance.TryGetString("msg_not_ready", out msg))
            {
                GameObject objDlg = Util.ShowDialog("UI/Dialog_notice", msg);

                Dialog dlg = objDlg.GetComponent<Dialog>();
                if (dlg != null)
                {
                    UserDataManager.instance.PushDialog(dlg);
                    dlg.OnDisMiss = (confirmed) =>
                    {
                        UserDataManager.instance.PopDialog();
                    };
                }
            }
        }
    }

    void OnBtnFree()
    {
        if (UserDataManager.instance.IsShowDialog() == true)
            return;
        if(SoundManager.instance != null)
            SoundManager.instance.PlayFx(FX.Button, true);

        string title = StringTable.ExistString("str.title.tnk") ? StringTable.Get("str.title.tnk") : "Get Free Diamonds!";
        TnkAdManager.instance.ShowOfferWall(title, (succ, reward) =>
        {
            string str = StringTable.ExistString("str.msg.tnk.reward.diamond") ? StringTable.Get("str.msg.tnk.reward.diamond") : "Reward! [ffc81f]{0:#,###}Diamonds[-]\n";
            string msg = string.Format(str, reward);
            GameObject objDlg = Util.ShowDialog("UI/Dialog_notice", msg);
            if (objDlg != null)
            {
                Time.timeScale = 0f;

                Dialog dlg = objDlg.GetComponent<Dialog>();
                UserDataManager.instance.PushDialog(objDlg);
                if (dlg != null)
                {
                    dlg.OnDisMiss = (confirmed) =>
                    {
                        UserDataManager.instance.PopDialog();
                        Time.timeScale = 1f;
                    };
                }
                UserDataManager.instance.GainGem((uint)reward);
                if (OnAvatarShopUIActionCommand != null)
                {
                    Rectanglef rect = null;
                    OnAvatarShopUIActionCommand(Action.UpdateUI, ref rect);
                }
            }
        });
    }

    void OnBtnBuy()
    {
        if (UserDataManager.instance.IsShowDialog() == true)
            return;
        List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;
        if(SoundManager.instance != null)
            SoundManager.instance.PlayFx(FX.Button, true);
        if (costumes != null && _idxSelected < costumes.Count)
        {
            if (IsPossesionAvatar(costumes[_idxSelected]))
            {
                if (IsEquip(costumes[_idxSelected]) == false)
                {
                    EquipAvatar(_idxSelected);
                    UpdateCostume(_idxSelected);
                }
            }
            else if (CheckConditionBuy(costumes[_idxSelected]) && IsPayable(costumes[_idxSelected]))
            {
                if (costumes[_idxSelected].priceType == PriceType.P_Reward || costumes[_idxSelected].priceType == PriceType.P_Default)
                {
                    OnBuyAvatar(_idxSelected);
                }
                else
                {
                    string yes = StringTable.ExistString("str.buy") ? StringTable.Get("str.buy") : "Buy";
                    string no = StringTable.ExistString("str.cancel") ? StringTable.Get("str.cancel") : "Cancel";
                    string msg = StringTable.ExistString("str.buy.confirm") ? StringTable.Get("str.buy.confirm") : "Are you sure buy this one?";
                    GameObject objDlg = Util.ShowDialog("UI/Dialog_confirm", msg, yes, no);
                    Dialog dlg = objDlg.GetComponent<Dialog>();
                    if (dlg != null)
                    {
                        UserDataManager.instance.PushDialog(dlg);
                        dlg.OnDisMiss = (confirmed) =>
                        {
                            if (confirmed == true)
                            {
                                OnBuyAvatar(_idxSelected);
                            }
                            UserDataManager.instance.PopDialog();
                        };
                    }
                }
            }
            else
            {
                string msg;
                if (costumes[_idxSelected].noad == true)
                {
                    msg = StringTable.ExistString("str.msg.buy.closed.avatar") ? StringTable.Get("str.msg.buy.closed.avatar") : "This is closed.\nNot available to buy";
                }
                else
                {
                    msg = StringTable.ExistString("str.no.payable") ? StringTable.Get("str.no.payable") : "Not enough money";
                }
                GameObject objDlg = Util.ShowDialog("UI/Dialog_notice", msg);
                Dialog dlg = objDlg.GetComponent<Dialog>();
                if (dlg != null)
                {
                    UserDataManager.instance.PushDialog(dlg);
                    dlg.OnDisMiss = (confirmed) =>
                    {
                        UserDataManager.instance.PopDialog();
                    };
                }
            }
        }
    }

    private void OnBuyAvatar(int idx)
    {
        List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;
        if (costumes != null && idx < costumes.Count)
        {
            if (BuyAvatar(costumes[idx], (uint)idx) == true)
            {
                EquipAvatar(idx);
                UpdateCostume(idx);
                UserDataManager.instance.SaveUser();
                if (SoundManager.instance != null)
                    SoundManager.instance.PlayFx(FX.BuyAvatar, true);
                if (OnAvatarShopUIActionCommand != null)
                {
                    Rectanglef rect = null;
                    OnAvatarShopUIActionCommand(Action.UpdateUI, ref rect);
                }
                UserDataManager.instance.AddStat(UserDataManager.UserStat.NeedToSaveServer);
            }
        }
    }

    void OnBtnPrev()
    {
        if (UserDataManager.instance.IsShowDialog() == true)
            return;
        if (SoundManager.instance != null)
            SoundManager.instance.PlayFx(FX.Button, true);
        if (_idxSelected > 0)
        {
            ScrollAvatar(_interval);
        }
    }

    void OnBtnNext()
    {
        if (UserDataManager.instance.IsShowDialog() == true)
            return;
        if (SoundManager.instance != null)
            SoundManager.instance.PlayFx(FX.Button, true);
        List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;
        if (_idxSelected < costumes.Count - 1)
        {
            ScrollAvatar(-_interval);
        }
    }

    void OnBtnBackLobby()
    {
        if (UserDataManager.instance.IsShowDialog() == true)
            return;
        if (SoundManager.instance != null)
            SoundManager.instance.PlayFx(FX.Button, true);
        if (OnAvatarShopUIActionCommand != null)
        {
            Rectanglef rect = null;
            OnAvatarShopUIActionCommand(Action.ChangeLobby, ref rect);
        }
    }

    void EquipAvatar(int idx)
    {
        List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;
        if (idx >= 0 && idx < costumes.Count)
        {
            MsgShopCostume costume = costumes[idx];
            if (UserDataManager.instance.CollectedAvatars.ContainsKey(costume.uid) == true)
            {
                UserDataManager.instance.SelectedAvatar = costume.uid;
            }
        }
    }

    private void SetShopBadge(int numNew)
    {
        if (numNew > 0)
        {
            _shopBedgeTxt.text = numNew.ToString();
            ShowShopBadge(true);
        }
        else
        {
            ShowShopBadge(false);
        }
    }

    private void SetFreeBadge(int numNew)
    {
        if (numNew > 0)
        {
            _freeBedgeTxt.text = numNew.ToString();
            ShowFreeBadge(true);
        }
        else
        {
            ShowFreeBadge(false);
        }
    }

    private void ShowShopBadge(bool bShow)
    {
        if (_shopBedge != null && _shopBedge.activeSelf != bShow)
        {
            _shopBedge.SetActive(bShow);
        }
    }

    private void ShowFreeBadge(bool bShow)
    {
        if (_freeBedge != null && _freeBedge.activeSelf != bShow)
        {
            _freeBedge.SetActive(bShow);
        }
    }

    private void UpdateCostume(int idx)
    {
        List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;
        if (costumes != null && (idx > -1) && (idx < costumes.Count))
        {
            bool own = false;
            if (Application.systemLanguage == SystemLanguage.Korean) _avatarName.text = costumes[idx].nameKo;
            else _avatarName.text = costumes[idx].name;
            string strAchieveMsg;
            if (Application.systemLanguage == SystemLanguage.Korean)
                strAchieveMsg = costumes[idx].achieveMsgKo;
            else
                strAchieveMsg = costumes[idx].achieveMsg;
            SetPositionAchievement(strAchieveMsg, costumes[idx].achieveValue);
            // 0) already owned
            if (own = IsPossesionAvatar(costumes[idx]))
            {
                string msg;
                if (IsEquip(costumes[idx]))
                {
                    if (StringTable.instance.TryGetString("btn_equip", out msg) == false)
                        msg = "Equip";
                    UnlockBuyButton(msg, true, true);
                }
                else
                {
                    if (StringTable.instance.TryGetString("btn_gained", out msg) == false)
                        msg = "Possesioned";
                    UnlockBuyButton(msg, true);
                }
            }
            // 2) can buy avatar
            if (own == false)
            {
                string strPrice;
                if (costumes[idx].priceType == PriceType.P_Reward || costumes[idx].priceType == PriceType.P_Default)
                    strPrice = StringTable.ExistString("str.btn.reward") ? StringTable.Get("str.btn.reward") : "Free";
                else if (costumes[idx].price == 0)
                    strPrice = string.Format("{0}", costumes[idx].price);
                else
                    strPrice = string.Format("{0:#,###}", costumes[idx].price);

                if (CheckConditionBuy(costumes[idx]))
                {
                    if (IsPayable(costumes[idx]))
                    {
                        UnlockBuyButton(strPrice);
                    }
                    else
                    {
                        LockBuyButton(strPrice, true);
                    }
                }
                else// 1) cant buy
                {
                    if (costumes[idx].noad)
                    {
                        strPrice = StringTable.ExistString("btn_closed") ? StringTable.Get("btn_closed") : "Closed";
                    }
                    LockBuyButton(strPrice);
                }
            }
            _idxSelected = idx;
        }
    }
    private bool IsPossesionAvatar(MsgShopCostume costume)
    {
        Dictionary<uint, uint> collectedAvatar = UserDataManager.instance.CollectedAvatars;
        if (collectedAvatar.ContainsKey(costume.uid))
        {
            return true;
        }
        return false;
    }

    private bool IsEquip(MsgShopCostume costume)
    {
        if (UserDataManager.instance.SelectedAvatar == costume.uid)
        {
            return true;
        }
        return false;
    }

    private bool CheckConditionBuy(MsgShopCostume costume)
    {
        Dictionary<uint, uint> collectedAvatars = UserDataManager.instance.DeservedAvarars;
        if (collectedAvatars.ContainsKey(costume.uid) && (costume.noad == false))
        {
            return true;
        }
        return false;
    }

    private bool IsPayable(MsgShopCostume costume)
    {
        if (costume.priceType == PriceType.P_Gold)
        {
            return UserDataManager.instance.IsPayable(costume.price);
        }
        else if (costume.priceType == PriceType.P_Reward || costume.priceType == PriceType.P_Default)
        {
            return true;
        }
        return false;
    }

    private bool BuyAvatar(MsgShopCostume costume, uint idx)
    {
        bool succ = false;
        if (costume.priceType == PriceType.P_Gold)
        {
            if (UserDataManager.instance.IsPayable(costume.price))
            {
                UserDataManager.instance.PayGold(costume.price);
                UserDataManager.instance.CollectAvatar(costume, idx);
                succ = true;
            }
        }
        else if (costume.priceType == PriceType.P_Reward
            || costume.priceType == PriceType.P_Default)
        {
            UserDataManager.instance.CollectAvatar(costume, idx);
            succ = true;
        }

        if (succ)
        {
            // game log on web
            SSUnityGameLib.SSUnityGameWebLog.Log("buy_costume", new string[]
                    { "costume_id", GameDataManager.instance.GetStringByUid(costume.uid)
                    , "costume_name", costume.name});
        }

        return succ;
    }

    private void LockBuyButton(string strMsg, bool unlockIcon = false)
    {
        if (_btnBuy != null && _btnBuy.activeSelf)
        {
            _btnBuy.SetActive(false);
        }
        if (_btnLock != null && _btnPressableLock != null)
        {
            if (!_btnLock.activeSelf)
            {
                _btnLock.SetActive(true);
            }

            if (unlockIcon)
            {
                if (_btnLockIcon.activeSelf)
                {
                    _btnLockIcon.SetActive(false);
                }
                if (_btnLock.activeSelf)
                {
                    _btnLock.SetActive(false);
                }
                if (!_btnPressableLock.activeSelf)
                {
                    _btnPressableLock.SetActive(true);
                }
                if (_btnPressableTxt != null)
                {
                    _btnPressableTxt.text = strMsg;
                }
            }
            else if (!unlockIcon)
            {
                if (!_btnLockIcon.activeSelf)
                {
                    _btnLockIcon.SetActive(true);
                }
                if (_btnPressableLock.activeSelf)
                {
                    _btnPressableLock.SetActive(false);
                }
                if (!_btnLock.activeSelf)
                {
                    _btnLock.SetActive(true);
                }
                if (_btnLockTxt != null)
                {
                    _btnLockTxt.text = strMsg;
                }                
            }
        }
    }

    private void UnlockBuyButton(string strPrice, bool bPossesion = false, bool bEquip = false)
    {
        if (_btnLock != null && _btnLock.activeSelf)
        {
            _btnLock.SetActive(false);
        }
        if (_btnPressableLock != null && _btnPressableLock.activeSelf)
        {
            _btnPressableLock.SetActive(false);
        }
        if (_btnBuy != null && _btnBuyTxt != null)
        {
            if (!_btnBuy.activeSelf)
            {
                _btnBuy.SetActive(true);
            }
            _btnBuyTxt.text = strPrice;
            string strButton = "BottomBar/AvatarShop/BtnBuy/BtnGet";
            if (bPossesion)
            {
                string strSprite = string.Empty;
                if (bEquip)
                    strSprite = "ui_btn_wear";
                else
                    strSprite = "ui_btn_own";
                ChangeButtonSprite(strButton, strSprite);
            }
            else
            {
                string strSprite = "ui_btn_buy_avatar";
                ChangeButtonSprite(strButton, strSprite);
            }
        }
    }

    private void ChangeButtonSprite(string strBtn, string strSprite)
    {
        UISprite spr = this.transform.Find(strBtn).GetComponent<UISprite>();
        spr.spriteName = strSprite;
        spr.GetComponent<UIButton>().normalSprite = strSprite;
        spr.GetComponent<UIButton>().hoverSprite = strSprite;
        spr.GetComponent<UIButton>().pressedSprite = strSprite;
        spr.GetComponent<UIButton>().disabledSprite = strSprite;
    }

    private void SetPositionAchievement(string msg, uint price)
    {
        string strPrice;
        if (price == 0)
            strPrice = string.Format("{0}", price);
        else
            strPrice = string.Format("{0:#,###}", price);

        _conditionTxt.text = string.Format(msg, strPrice);

        float ratioTxt = _conditionTxt.transform.localScale.x;
        int widIcon = _conditionIcon.width;
        int widTxt = (int)(Mathf.Ceil(_conditionTxt.printedSize.x * ratioTxt));

        int widthBg = widTxt + widIcon + 21;
        _conditionWdg.width = widthBg;

        int offsetX;
        _tmpPos.Set(_conditionIcon.transform.localPosition);
        _tmpPos.x = _conditionIcon.width / 2 + 
            (_conditionWdg.transform.localPosition.x - widthBg / 2 + 7);
        _conditionIcon.transform.localPosition = _tmpPos.Vec;

        offsetX = widthBg - _conditionIcon.width - 7;
        _tmpPos.Set(_conditionTxt.transform.localPosition);
        _tmpPos.x = offsetX / 2 + (_conditionIcon.transform.localPosition.x + _conditionIcon.width / 2);
        _conditionTxt.transform.localPosition = _tmpPos.Vec;
    }

    private void ResetAvatarPosition(int idxSelected)
    {
        Rectanglef rect = null;
        if (this.OnAvatarShopUIActionCommand != null)
        {
            this.OnAvatarShopUIActionCommand(Action.GetClientRect, ref rect);

            if (rect != null)
            {
                _rectClient.Set(rect.Min, rect.Max);
                _rectClient.Translate(_avatarRoot.transform.position);

                float width, interval, off;
                int maxIdx, idx;
                Bounds boundGrd = Util.GetObjectBound(_ground);

                maxIdx = ((CACHING_DISPLAY_AVATAR + NUM_DISPLAY_AVATAR) / 2);
                width = _rectClient.Width();
                interval = width / (maxIdx + 1);
                idx = 0;

                int targetIdx = idx + maxIdx;

                // put avatars
                int left = maxIdx;
                for (int i = 0; i <= left; ++i)
                {
                    off = i * -interval;
                    _tmpPos.Set(_avatars[targetIdx - i].transform.localPosition);
                    _tmpPos.x = off;
                    _avatars[targetIdx - i].transform.localPosition = _tmpPos.Vec;
                    CorrectAltitude(boundGrd, targetIdx - i);
                }

                // put avatars
                int right = maxIdx;
                for (int i = 1; i <= right; ++i)
                {
                    off = i * interval;
                    _tmpPos.Set(_avatars[targetIdx + i].transform.localPosition);
                    _tmpPos.x = off;
                    _avatars[targetIdx + i].transform.localPosition = _tmpPos.Vec;
                    CorrectAltitude(boundGrd, targetIdx + i);
                }

                int shiftIdx = 0;
                List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;
                if (idxSelected <= targetIdx)
                {
                    shiftIdx = targetIdx - idxSelected;
                }
                else if (idxSelected >= costumes.Count - targetIdx)
                {
                    shiftIdx = costumes.Count - idxSelected - 1 - targetIdx;
                }

                // shift the avatars near either end of the list
                off = interval * shiftIdx;
                for (int i = 0; i < _avatars.Length; ++i)
                {
                    _tmpPos.Set(_avatars[i].transform.localPosition);
                    _tmpPos.x += off;
                    _avatars[i].transform.localPosition = _tmpPos.Vec;
                }

                _indiAvatarCurr = targetIdx - shiftIdx;
                _indiAvatarPrev = _indiAvatarCurr;

                _interval = interval;
            }
        }
    }

    private void UpdateAvatars()
    {
        List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;
        if (_idxSelected > -1 && _idxSelected < costumes.Count
            && _indiAvatarCurr > -1 && _indiAvatarCurr < _avatars.Length)
        {
            int i, idx;
            Bounds boundGrd = Util.GetObjectBound(_ground);
            for (i = 0; i < _avatars.Length; ++i)
            {
                idx = _idxSelected + (i - _indiAvatarCurr);
                if (idx > -1 && idx < costumes.Count)
                {
                    _avatars[i].ChangeAvatar(costumes[idx].uid);
                    CorrectAltitude(boundGrd, i);
                }
            }
        }
    }

    private void CorrectAltitude(Bounds boundGrd, int idxAvatar)
    {
        if (idxAvatar > -1 && idxAvatar < _avatars.Length)
        {
            CorrectAltitude(boundGrd, _avatars[idxAvatar].gameObject);
        }
    }

    private void CorrectAltitude(Bounds boundGrd, GameObject target)
    {
        Bounds boundObject = Util.GetObjectBound(target);
        _tmpPos.Set(target.transform.localPosition);
        _tmpPos.y = boundGrd.max.y + boundObject.size.y / 2;
        target.transform.localPosition = _tmpPos.Vec;
    }

    // 현재 중앙의 아비타가 일정 수준을 벗어나면 슬롯을 한칸 움직인다.
    private void CheckScrollToSwitchObjects(float delta)
    {
        int middle = (CACHING_DISPLAY_AVATAR + NUM_DISPLAY_AVATAR) / 2;
        if (delta > 0)
        {
            if (_indiAvatarCurr < middle && SwitchAvatar(false))
            {
                _indiAvatarCurr++;
                _indiAvatarPrev = _indiAvatarCurr + 1;
                UpdateAvatars();
            }
        }
        else
        {
            if (_indiAvatarCurr > middle && SwitchAvatar(true))
            {
                _indiAvatarCurr--;
                _indiAvatarPrev = _indiAvatarCurr - 1;
                UpdateAvatars();
            }
        }
    }

    private bool SwitchAvatar(bool bRight)
    {
        int i;
        int off;
        int cur, rem;
        float shift = bRight? _interval : -_interval;
        List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;

        off = bRight? _avatars.Length - 1 : 0;
        rem = bRight? _indiAvatarCurr - 1 : _indiAvatarCurr + 1;
        cur = bRight? rem - 1 : rem + 1;

        // 현재 중앙에 선택된 아바타를 기준으로 순환 가능여부를 판단.
        int idx = _idxSelected + (off - rem);
        if (idx > -1 && idx < costumes.Count)
        {
            for (i = 0; i < _avatars.Length; ++i)
            {
                _tmpPos.Set(_avatars[i].transform.localPosition);
                _tmpPos.x += shift;
                _avatars[i].transform.localPosition = _tmpPos.Vec;
                if (i != cur && i != rem)
                {
                    _avatars[i].transform.localScale = new Vector3(1f, 1f, 1f);
                }
            }
            // scaling of swiped avatar
            int tgt2 = cur, tgt1 = rem;
            if (tgt2 > -1 && tgt2 < _avatars.Length)
            {
                _avatars[tgt2].transform.localScale = _avatars[tgt1].transform.localScale;
                _avatars[tgt1].transform.localScale = _avatars[_indiAvatarCurr].transform.localScale;
            }

            return true;
        }
        return false;
    }

    private void ScrollAvatar(float deltaX)
    {
        for (int i = 0; i < _avatars.Length; ++i)
        {
            _tmpPos.Set(_avatars[i].transform.localPosition);
            _tmpPos.x += deltaX;
            _avatars[i].transform.localPosition = _tmpPos.Vec;
        }
        UpdateIndicatorAvatarPool();
        CheckScrollToSwitchObjects(deltaX);
        if (_indiAvatarPrev != _indiAvatarCurr)
        {
            _avatars[_indiAvatarPrev].StopEyeAnimation();
            _avatars[_indiAvatarCurr].StartEyeAnimation();
            UpdateObjectsScale();
            _indiAvatarPrev = _indiAvatarCurr;
        }
    }

    private void UpdateObjectsScale()
    {
        int i, curAvatar;
        float scale;
        Bounds boundGrd = Util.GetObjectBound(_ground);
        iTween.Stop(this.gameObject, "ScaleTo");
        curAvatar = _indiAvatarCurr;
        for (i = 0; i < _avatars.Length; ++i)
        {
            scale = i == curAvatar ? SELECT_SCALE : 1f;
            if (_avatars[i].transform.localScale.x != scale || _avatars[i].transform.localScale.y != scale)
            {
                UpdateScale(_avatars[i].gameObject, scale);
            }
            CorrectAltitude(boundGrd, _avatars[i].gameObject);
        }
    }

    private void ScrollLineCorrection()
    {
        int i, minIdx;
        float baseX = _avatarRoot.transform.position.x;
        minIdx = -1;
        float off, status = float.MaxValue;
        for (i = 0; i < _avatars.Length; ++i)
        {
            off = Mathf.Abs(baseX - _avatars[i].transform.position.x);
            if (off < status)
            {
                status = off;
                minIdx = i;
            }
        }
        if (minIdx > -1 && minIdx < _avatars.Length)
        {
            float trans = baseX - _avatars[minIdx].transform.position.x;
            StartCoroutine(CoUpdateScrollCorrection(trans));
        }
    }

    private IEnumerator CoUpdateScrollCorrection(float trans)
    {
        float delta = 0f;
        float sliced = trans / (Constants.AppSetting._targetFps * _moveJellykingDuration);
        float totalAmount = Mathf.Abs(trans);
        while (delta < totalAmount)
        {
            delta += Mathf.Abs(sliced);
            float x;
            if (delta > totalAmount)
            {
                float sign = sliced < 0 ? -1 : 1;
                x = sign * (Mathf.Abs(sliced) - (delta - totalAmount));
            }
            else
            {
                x = sliced;
            }
            ScrollAvatar(x);
            yield return null;
        }
    }

    private void OnUpdateScrollAccel(float scrollAmount)
    {
        ScrollAvatar(scrollAmount);
    }

    private void OnCompleteScrollAccel()
    {
        ScrollLineCorrection();
    }

    private void UpdateIndicatorAvatarPool()
    {
        if (_indiAvatarCurr > -1 && _indiAvatarCurr < _avatars.Length)
        {
            float smallest, largest;
            Vector3 indiTm = _avatarRoot.transform.position;
            smallest = indiTm.x - _interval / 2;
            largest = smallest + _interval;
            Vector3 tm = _avatars[_indiAvatarCurr].transform.position;
            if (tm.x < smallest)
            {
                _indiAvatarPrev = _indiAvatarCurr++;
                if (_indiAvatarCurr >= _avatars.Length)
                {
                    _indiAvatarCurr = _avatars.Length - 1;
                }
                UpdateCostume(_idxSelected + 1);
            }
            else if (_avatars[_indiAvatarCurr].transform.position.x > largest)
            {
                _indiAvatarPrev = _indiAvatarCurr--;
                if (_indiAvatarCurr < 0)
                {
                    _indiAvatarCurr = 0;
                }
                UpdateCostume(_idxSelected - 1);
            }
        }
    }

    private void UpdateScale(GameObject target, float scale)
    {
        Vector3 vScale = new Vector3(scale, scale, scale);
        iTween.ScaleTo(target, iTween.Hash(
        "scale", vScale, "time", SCALE_TWEEN_DURATION
        , "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear
        , "onupdate", "OnUpdateAvatarScale", "onupdateparams", target
        , "onupdatetarget", this.gameObject, "oncomplete", "OnCompleteAvatarScale", "oncompletetarget", this.gameObject));
    }

    private void OnUpdateAvatarScale(GameObject target)
    {
        Bounds boundGrd = Util.GetObjectBound(_ground);
        CorrectAltitude(boundGrd, target);
    }

    private void OnCompleteAvatarScale()
    {
        UpdateObjectsScale();
    }

    private int FindSelectedAvatar()
    {
        int idx = -1;
        if (UserDataManager.instance.SelectedAvatar != 0)
        {
            int i;
            MsgShopCostume curAvatar = GameDataManager.instance.GetCostume(UserDataManager.instance.SelectedAvatar);
            List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;
            for (i = 0; i < costumes.Count; ++i)
            {
                if (costumes[i] == curAvatar)
                {
                    idx = i;
                    break;
                }
            }
        }
        return idx;
    }
    #endregion // Private Methods
    /*------------------------------------------------------------------*\
     *                               PUBLICS                            *
    \*------------------------------------------------------------------*/
    #region Public Methods
    public void Reset()
    {
        _status = AvatarShopUIStat.None;

        _idxSelected = 0;
        for (int i = 0; i < _avatars.Length; ++i)
        {
            if (_avatars[i] != null)
            {
                _avatars[i].SetJellykingNoJump();
                _avatars[i].StopEyeAnimation();
            }
        }

        _idxSelected = FindSelectedAvatar();
        UpdateCostume(_idxSelected);
    }

    public bool IsReady()
    {
        return IsStatOn(AvatarShopUIStat.Ready);
    }

    public void SetClientAreaAlpha(float alpha)
    {
        _avatarName.alpha = alpha;
    }

    public void ActiveAvatarShop(int cntNewShop = 0, int cntNewFree = 0)
    {
        if (_avatarTopbar != null && _avatarTopbar.activeSelf == false)
        {
            _avatarTopbar.SetActive(true);
        }
        if (_avatarClientArea != null && _avatarClientArea.activeSelf == false)
        {
            _avatarClientArea.SetActive(true);
        }
        if (_avatarBottomBar != null && _avatarBottomBar.activeSelf == false)
        {
            _avatarBottomBar.SetActive(true);
        }
        SetShopBadge(cntNewShop);
        SetFreeBadge(cntNewFree);
        UpdateCostume(_idxSelected);

        // Chat Dlg alpha !!
        if (IsOpenChatDlg())
        {
            SetClientAreaAlpha(SCALE_TWEEN_DURATION);
        }
        else
        {
            SetClientAreaAlpha(1f);
        }

        if (UserDataManager.instance.NewAvatarCount > 0)
        {
            UserDataManager.instance.NewAvatarCount = 0;
        }
        AddStat(AvatarShopUIStat.Active);
        
    }

    public void DeactiveAvatarShop()
    {
        if (_avatarTopbar != null && _avatarTopbar.activeSelf == true)
        {
            _avatarTopbar.SetActive(false);
        }
        if (_avatarClientArea != null && _avatarClientArea.activeSelf == true)
        {
            _avatarClientArea.SetActive(false);
        }        
        if (_avatarBottomBar != null && _avatarBottomBar.activeSelf == true)
        {
            _avatarBottomBar.SetActive(false);
        }
        RemoveStat(AvatarShopUIStat.Active);
    }

    public bool IsActiveAvatarShop()
    {
        return IsStatOn(AvatarShopUIStat.Active);
    }

    public int GetDialogDepth(Transform dialog)
    {
        return Util.GetDialogDepth(_dialogRoot, dialog);
    }

    public int GetMaxDialogDepth()
    {
        return Util.GetMaxDialogDepth(_dialogRoot);
    }

    public void SetUIPosition(Camera mainCam, Camera uiCam)
    {
        GameObject posMain, ui, area;
        // avatar 
        GameObject avatarArea = GameObject.Find("Root/AvatarShop");
        // BottomBar
        area = GameObject.Find("UI Root/BottomBar");

        // Achieve condition
        posMain = GameObject.Find("Root/AvatarShop/PosSets/posAchieveCondition");
        ui = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/AchieveCondition").gameObject;
        ui.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, ui,
            posMain, area, avatarArea);

        //BtnShop
        posMain = GameObject.Find("Root/AvatarShop/PosSets/posBtnShop");
        ui = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnShop").gameObject;
        ui.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, ui,
            posMain, area, avatarArea);

        //BtnFree
        posMain = GameObject.Find("Root/AvatarShop/PosSets/posBtnFree");
        ui = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnFree").gameObject;
        ui.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, ui,
            posMain, area, avatarArea);

        // buy button
        posMain = GameObject.Find("Root/AvatarShop/PosSets/posBtnBuy");
        ui = GameObject.Find("UI Root").transform.Find("BottomBar/AvatarShop/BtnBuy").gameObject;
        ui.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, ui,
            posMain, area, avatarArea);
    }

    public void AvatarUpdateToScroll()
    {
        _idxSelected = FindSelectedAvatar();
        if (_idxSelected < 0) _idxSelected = 0;
        ResetAvatarPosition(_idxSelected);
        UpdateAvatars();
        UpdateCostume(_idxSelected);

        if (_indiAvatarCurr > -1 && _indiAvatarCurr < _avatars.Length)
        {
            UpdateScale(_avatars[_indiAvatarCurr].gameObject, SELECT_SCALE);
            _avatars[_indiAvatarCurr].StartEyeAnimation();
        }
    }

    public void OnSwipeStart(Gesture gesture, Camera mainCam, Camera uiCam)
    {
        if (mainCam != null && uiCam != null)
        {
            Vector3 pos = Util.UnProject(mainCam, uiCam, (Vector3)gesture.startPosition);
            _lastPickPos = pos;

            iTween.Stop(this.gameObject, "ValueTo");
            iTween.Stop(this.gameObject, "MoveTo");
        }
    }

    public void OnSwipe(Gesture gesture, Camera mainCam, Camera uiCam)
    {
        if (mainCam != null && uiCam != null)
        {
            float delta;

            Vector3 pos;
            pos = Util.UnProject(mainCam, uiCam, (Vector3)gesture.position);
            delta = pos.x - _lastPickPos.x;
            ScrollAvatar(delta);
            
            _lastPickPos = pos;
        }
    }

    public void OnSwipeEnd(Gesture gesture, Camera mainCam, Camera uiCam)
    {
        if (mainCam != null && uiCam != null)
        {
            Vector3 pos;
            // x위치가 중앙 슬롯을 넘지 않았다면, 다시 중앙으로 가도록 한다.
            if ((Mathf.Abs(gesture.deltaPosition.x) < 2)
                || (_indiAvatarCurr == 0 && gesture.deltaPosition.x > 0.5f)
                || (_indiAvatarCurr == _avatars.Length - 1 && gesture.deltaPosition.x < -0.5f))
            {
                ScrollLineCorrection();
            }
            else
            {
                _tmpPos.Set((Vector3)gesture.position);
                _tmpPos.x += (gesture.deltaPosition.x - 2f) / 2f;
                Vector3 st = Util.UnProject(mainCam, uiCam, (Vector3)gesture.position);
                Vector3 ed = Util.UnProject(mainCam, uiCam, _tmpPos.Vec);
                float off = ed.x - st.x;
                float dur = Mathf.Abs(off);
                if (dur > 0.8f) dur = 0.8f;
                iTween.ValueTo(this.gameObject, iTween.Hash("from", off, "to", 0f,
                    "time", dur, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.easeInOutCubic
                    , "onupdate", "OnUpdateScrollAccel", "oncomplete", "OnCompleteScrollAccel"
                    , "oncompletetarget", this.gameObject, "onupdatetarget", this.gameObject));
            }

            pos = Util.UnProject(mainCam, uiCam, (Vector3)gesture.position);
            _lastPickPos = pos;
        }
    }

    public void ShowObject(GameObject go, bool bShow)
    {
        if (go != null)
        {
            if (go.activeSelf != bShow)
            {
                go.SetActive(bShow);
            }
        }
    }

    public void HideShopAvatars()
    {
        if (_avatars != null)
        {
            for (int i = 0; i < _avatars.Length; ++i)
            {
                ShowObject(_avatars[i].gameObject, false);
            }
        }
    }

    public void ShowShopAvatars()
    {
        if (_avatars != null)
        {
            for (int i = 0; i < _avatars.Length; ++i)
            {
                ShowObject(_avatars[i].gameObject, true);
            }
        }
    }
    #endregion // Public Methods

    /*------------------------------------------------------------------*\
     *                               ETC                                *
    \*------------------------------------------------------------------*/
    #region Etc
    private bool IsOpenChatDlg()
    {
        if (_chatDlg != null)
        {
            return _chatDlg.gameObject.activeSelf;
        }
        return false;
    }

    private bool IsStatOn(AvatarShopUIStat checkStat)
    {
        return ((_status & checkStat) != 0) ? true : false;
    }
    private bool IsStatMultiOn(AvatarShopUIStat checkStat)
    {
        return ((_status & checkStat) == checkStat) ? true : false;

    }
    private void AddStat(AvatarShopUIStat add)
    {
        _status |= add;
    }

    private void RemoveStat(AvatarShopUIStat del)
    {
        _status = _status & ~del;
    }

    private void ResetStat()
    {
        _status = AvatarShopUIStat.None;
    }
    #endregion // Etc
}
