/*
 * Runs a shop screen that shows purchasable currency packs in a horizontal carousel of three
 * reusable world objects, with bottom-bar buttons and in-app purchases. Start looks up the UI and
 * world objects by path, wires the buttons, selects the first pack, registers the purchase
 * callbacks and only then marks the shop Ready. Swipes, fling tweens, snapping and the prev/next
 * buttons all go through ScrollItem, which moves the pool, tracks which slot is centred, rebinds
 * slot contents when the centre drifts to an edge slot, and tweens scales. The host screen talks
 * back through OnGoldShopUIActionCommand, and the UserDataManager dialog stack gates every button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JellyBubble;

/// <summary>
/// A MonoBehaviour whose lookups in Start assume a fixed hierarchy: "UI Root" with TopBar,
/// ClientArea and BottomBar children, and "Root/GoldShop" in the world holding Ground and Item-0 to
/// Item-2.
/// </summary>
public class GoldShopUI : MonoBehaviour {
    /// <summary>Shop Action enum type</summary>
    public enum Action
    {
        ///<summary>Change to avatar shop from gold shop.</summary>
        ChangeAvatarShop = 0,
        ///<summary>Get client rect in UI</summary>
        GetClientRect,
        /// <summary>Update UI</summary>
        UpdateUI,
    }

    /// <summary>Status flags of gold shop</summary>
    enum GoldShopUIStat
    {
        /// <summary>
        /// Values are distinct powers of two, so several flags fit in _status at once and are
        /// combined with | and tested with &amp;.
        /// </summary>
        None = 0,
        Active = 1,
        Ready = 2,
        OnPressedBuy = 4,
        OnScrollGold = 8,
        CurrGoldScrollComplete = 16,
        NextGoldScrollComplete = 32,
    }

    /// <summary>Gold Shop Action Command Delegate</summary>
    /// <param name="act">Called action type</param>
    /// <param name="rect">Client rect</param>
    public delegate void GoldShopUIActionCommand(Action act, ref Rectanglef rect);

    /// <summary>Display item count limit</summary>
    const int NUM_DISPLAY_ITEMS = 3;
    const int CACHING_DISPLAY_ITEM = 0;

    /// <summary>
    /// Gap in world units between neighbouring item bounds. ResetItemPosition uses it for layout,
    /// and UpdateIndicatorItemPool uses it for the centre-change threshold.
    /// </summary>
    const float INTERVAL = 1.0f;
    /// <summary>
    /// Seconds for the snap-to-centre movement. It is multiplied by the target frame rate to get
    /// the number of per-frame steps.
    /// </summary>
    const float DURATION_MOVE_CORRECTION = 0.4f;
    /// <summary>
    /// Target scale of the centred slot. Every other slot is tweened back to 1.0.
    /// </summary>
    const float SELECT_SCALE = 1.2f;
    const float SCALE_TWEEN_DURATION = 0.3f;

    /// <summary>Shop Root UI </summary>
    GameObject _dialogRoot;

    /// <summary>Top Bar </summary>
    GameObject _goldshopTopbar;

    /// <summary>Client area</summary>
    GameObject _goldshopClientArea;
    /// <summary>Button bar </summary>
    GameObject _goldshopBottomBar;

    /// <summary>Gold shop in world</summary>
    GameObject _goldshopRoot;

    /// <summary>Free button bedge</summary>
    GameObject _freeBedge;
    /// <summary>Free button bedge text</summary>
    UILabel _freeBedgeTxt;

    /// <summary>Avatar button bedge</summary>
    GameObject _avatarBedge;
    /// <summary>Avatar button bedge text</summary>
    UILabel _avatarBedgeTxt;

    /// <summary>Selected item name</summary>
    UILabel _itemName;

    /// <summary>Condition object</summary>
    GameObject _condition;
    /// <summary>Condition Widget</summary>
    UISprite _conditionWdg;
    /// <summary>Condition text</summary>
    UILabel _conditionTxt;

    /// <summary>buy button text</summary>
    UILabel _btnBuyTxt;

    /// <summary>
    /// The top of its bounds is the floor that CorrectAltitude rests every item on.
    /// </summary>
    GameObject _ground;
    /// <summary>
    /// Pool of NUM_DISPLAY_ITEMS world objects that are reused for whichever cash items sit around
    /// the selection. Slot k is not item k: UpdateItems maps slots to list indices relative to
    /// _indiItemCurr.
    /// </summary>
    GameObject[] _items;

    /// <summary>
    /// While this dialog is active, the item name is dimmed to alpha 0.3 by ActiveGoldShop.
    /// </summary>
    ChatDialog _chatDlg;

    /// <summary>
    /// Empty object that OnBtnBuy pushes onto the dialog stack, so IsShowDialog blocks every
    /// handler until a purchase or restore callback pops it.
    /// </summary>
    GameObject _dummyPopup;

    /// <summary>
    /// Index into GameDataManager.CashItems of the pack whose name and price are shown. Only
    /// UpdateItem and Reset write it, and UpdateItem only writes indices that are in range.
    /// </summary>
    int _idxSelected;

    /// <summary>
    /// Pool slot currently treated as the centred one. ResetItemPosition, UpdateIndicatorItemPool
    /// and CheckScrollToSwitchObjects move it, and the last two clamp or guard it to
    /// 0..NUM_DISPLAY_ITEMS-1.
    /// </summary>
    int _indiItemCurr;
    /// <summary>
    /// Value of _indiItemCurr when scales were last updated. ScrollItem rescales whenever the two
    /// differ, so setting it unequal forces a rescale.
    /// </summary>
    int _indiItemPrev;

    /// <summary>
    /// Scratch vector shared by the positioning methods. Each use overwrites it with Set first, so
    /// its value means nothing between calls.
    /// </summary>
    Vector3f _tmpPos;

    /// <summary>Status of gold shop</summary>
    GoldShopUIStat _status;

    /// <summary>Last touch position</summary>
    Vector3 _lastPickPos;

    /// <summary>
    /// Client rectangle received from the host and shifted into world space by the shop root
    /// position. Only ResetItemPosition fills it.
    /// </summary>
    Rectanglef _rectClient;

    /// <summary>
    /// Host callback. The rect is passed by ref so that GetClientRect can return one. UpdateUI and
    /// ChangeAvatarShop pass null and ignore it.
    /// </summary>
    public GoldShopUIActionCommand OnGoldShopUIActionCommand;

    /// <summary>
    /// Allocates the pool array and the dummy popup before Start, which fills the pool slots.
    /// </summary>
    private void Awake()
    {
        _tmpPos = new Vector3f();
        _rectClient = new Rectanglef();

        // Sized from NUM_DISPLAY_ITEMS. Start then looks up one "Item-i" child per slot, so the
        // scene must contain that many item objects.
        _items = new GameObject[NUM_DISPLAY_ITEMS];
        _dummyPopup = new GameObject();
    }

    /// <summary>
    /// Each lookup chain ends in .gameObject or GetComponent, so a missing path throws here. The
    /// lookups must run before Reset, because UpdateItem writes to _itemName and _btnBuyTxt.
    /// </summary>
    private void Start()
    {
        _dialogRoot = GameObject.Find("UI Root/Dialog Root");


        _goldshopTopbar = GameObject.Find("UI Root").transform.Find("TopBar/GoldShop").gameObject;

        _goldshopClientArea = GameObject.Find("UI Root").transform.Find("ClientArea/GoldShop").gameObject;
        _goldshopBottomBar = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop").gameObject;

        _freeBedge = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/BtnFree/BadgeFree").gameObject;
        _freeBedgeTxt = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/BtnFree/BadgeFree/Txt").gameObject.GetComponent<UILabel>();

        _avatarBedge = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/BtnAvatar/BadgeAvatar").gameObject;
        _avatarBedgeTxt = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/BtnAvatar/BadgeAvatar/Txt").gameObject.GetComponent<UILabel>();

        _itemName = GameObject.Find("UI Root").transform.Find("ClientArea/GoldShop/ItemName").gameObject.GetComponent<UILabel>();

        _condition = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/Condition").gameObject;
        _conditionWdg = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/Condition/Bg").gameObject.GetComponent<UISprite>();
        _conditionTxt = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/Condition/Txt").gameObject.GetComponent<UILabel>();

        _btnBuyTxt = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/BtnBuy/BtnGet/Txt").gameObject.GetComponent<UILabel>();

        _chatDlg = GameObject.Find("UI Root").transform.Find("TopBar/ChatDlg").gameObject.GetComponent<ChatDialog>();


        _goldshopRoot = GameObject.Find("Root/GoldShop");

        _ground = GameObject.Find("Root").transform.Find("GoldShop/Ground").gameObject;

        // Slots are bound to the children Item-0, Item-1 and Item-2 in order. The layout code
        // depends on slot order matching left-to-right order.
        for (int i=0; i<_items.Length; i++) {
            string childPath = string.Format("GoldShop/Item-{0}", i);
            _items[i] = GameObject.Find("Root").transform.Find(childPath).gameObject;
        }

        // Handlers are passed by name as strings, together with the button paths relative to this
        // object.
        this.SetBtnHandler("TopBar/GoldShop/BtnBack", "OnBtnBackLobby");
        this.SetBtnHandler("BottomBar/GoldShop/BtnFree/BtnGo", "OnBtnFree");
        this.SetBtnHandler("BottomBar/GoldShop/BtnAvatar/BtnGo", "OnBtnAvatar");
        this.SetBtnHandler("BottomBar/GoldShop/BtnBuy/BtnGet", "OnBtnBuy");
        this.SetBtnHandler("ClientArea/GoldShop/BtnPrev", "OnBtnPrev");
        this.SetBtnHandler("ClientArea/GoldShop/BtnNext", "OnBtnNext");

        // Set button text to localized string
        string avatarText = "Avatar";
        // Falls back to the English literal when the string table has no entry for the key. The
        // same pattern is used for every text in this class.
        avatarText      = (JellyBubble.StringTable.ExistString("str.btn.avatar")) ? JellyBubble.StringTable.Get("str.btn.avatar") : avatarText;

        string freeText = "Free";
        freeText        = (JellyBubble.StringTable.ExistString("str.btn.free")) ? JellyBubble.StringTable.Get("str.btn.free") : freeText;

        // Unlike the lookups above, these paths are resolved from this component's own transform.
        // They only resolve if this object has the same BottomBar/GoldShop children as "UI Root".
        transform.Find("BottomBar/GoldShop/BtnFree/BtnGo/Txt").GetComponent<UILabel>().text = freeText;
        transform.Find("BottomBar/GoldShop/BtnAvatar/BtnGo/Txt").GetComponent<UILabel>().text = avatarText;

        // Reset clears _status and selects pack 0. Ready is added after it, so IsReady turns true
        // only once setup and delegate registration are done.
        Reset();

        SetPurchaseDelegate();

        AddStat(GoldShopUIStat.Ready);
    }

    /// <summary>
    /// Opens the offer wall. The callback receives the reward amount as _r, shows a notice with the
    /// game paused, grants that many gems and asks the host to refresh its top bar.
    /// </summary>
    void OnBtnFree()
    {
        // Any dialog on the UserDataManager stack, including the purchase dummy, makes this and
        // every other button handler a no-op.
        if (UserDataManager.instance.IsShowDialog()) {
            return;
        }
        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayFx(FX.Button, true);
        }

        string title = (StringTable.ExistString("str.title.tnk")) ? StringTable.Get("str.title.tnk") : "Get Free Diamonds!";

        TnkAdManager.instance.ShowOfferWall(title, (_v, _r) =>
        {
            // Reward
            string template     = (StringTable.ExistString("str.msg.tnk.reward.diamond")) ? StringTable.Get("str.msg.tnk.reward.diamond") : "Reward! [ffc81f]{0:#,###}Diamonds[-]\n";
            // The "{0:#,###}" format adds group separators, so a reward of 1500 reads "1,500" and
            // 250 reads "250".
            string msg          = string.Format(template, _r);

            GameObject notice   = JellyBubble.Util.ShowDialog("UI/Dialog_notice", msg);
            if (notice != null)
            {
                // The game stays paused while the notice is up. The dismiss handler restores a
                // time scale of 1 and pops the notice from the dialog stack.
                Time.timeScale = 0.0f;
                Dialog notiDlg = notice.GetComponent<Dialog>();
                UserDataManager.instance.PushDialog(notice);
                if (notiDlg != null)
                {
                    notiDlg.OnDisMiss = delegate(bool confirmed){
                        UserDataManager.instance.PopDialog();
                        Time.timeScale = 1.0f;
                    };
                }
                // The gem grant and the host refresh happen only inside the branch where the
                // notice dialog was created.
                UserDataManager.instance.GainGem((uint)_r);

                // update gem on top bar
                if (OnGoldShopUIActionCommand != null)
                {
                    // UpdateUI ignores the rect, so null is passed.
                    Rectanglef ptr = null;
                    OnGoldShopUIActionCommand(Action.UpdateUI, ref ptr);
                }
            }
        });
    }

    /// <summary>
    /// Asks the host to switch to the avatar shop. If no host callback is set, the button only
    /// plays its sound.
    /// </summary>
    void OnBtnAvatar()
    {
        if (UserDataManager.instance.IsShowDialog()) {
            return;
        }
        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayFx(FX.Button, true);
        }
        
        Rectanglef ptr = null;
        if (OnGoldShopUIActionCommand != null) {
            OnGoldShopUIActionCommand(Action.ChangeAvatarShop, ref ptr);
        }
    }

    /// <summary>
    /// Pushing the dummy popup makes IsShowDialog true, which blocks all shop buttons until
    /// SetPurchaseDelegate's callbacks pop it. OnPressedBuy stays set until the result notice is
    /// dismissed or a restore result arrives.
    /// </summary>
    void OnBtnBuy()
    {
        if (UserDataManager.instance.IsShowDialog()) {
            return;
        }
        UserDataManager.instance.PushDialog(_dummyPopup);
        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayFx(FX.Button, true);
        }
        if (!IsStatOn(GoldShopUIStat.OnPressedBuy)) {
            AddStat(GoldShopUIStat.OnPressedBuy);
            OnBuyItem(_idxSelected);
        }
    }

    /// <summary>
    /// Buy selected item
    /// </summary>
    /// <param name="idx">Selected item index</param>
    void OnBuyItem(int idx)
    {
        List<Protocol.MsgCashItem> items = GameDataManager.instance.CashItems;
        // An index at or beyond the list length starts no purchase.
        if (idx < items.Count) {
            BuyItem(items[idx]);
        }
    }

    /// <summary>
    /// Scrolls by the distance between the centred slot and its left neighbour. With slots at x -3,
    /// 0 and 3 and slot 1 centred, the delta is 0-(-3)=3, which moves everything right so the left
    /// item reaches the centre.
    /// </summary>
    void OnBtnPrev()
    {
        if (UserDataManager.instance.IsShowDialog()) {
            return;
        }
        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayFx(FX.Button, true);
        }
        // Does nothing on the first pack. If the left neighbour lies outside the pool, GetDistance
        // returns 0 and the items do not move.
        if (_idxSelected > 0)
        {
            float deltaX = GetDistance(_indiItemCurr, _indiItemCurr - 1);
            ScrollItem(deltaX);
        }
    }

    /// <summary>
    /// Mirror of OnBtnPrev: with slots at -3, 0 and 3 the delta is 0-3=-3, which pulls the right
    /// neighbour to the centre. It stops at the last pack of the list.
    /// </summary>
    void OnBtnNext()
    {
        if (UserDataManager.instance.IsShowDialog()) {
            return;
        }
        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayFx(FX.Button, true);
        }
        List<Protocol.MsgCashItem> items = GameDataManager.instance.CashItems;
        if (_idxSelected < items.Count-1)
        {
            float deltaX = GetDistance(_indiItemCurr, _indiItemCurr + 1);
            ScrollItem(deltaX);
        }
    }

    /// <summary>
    /// Returns the local x of slot curr minus that of slot next. The sign is the direction
    /// ScrollItem must move to bring next where curr is. Returns 0 when either index is outside the
    /// pool.
    /// </summary>
    float GetDistance(int curr, int next)
    {
        float delta = 0.0f;
        if (curr > -1 && curr < _items.Length && next > -1 && next < _items.Length) {
            float x = _items[curr].transform.localPosition.x - _items[next].transform.localPosition.x;
            delta = x;
        }

        return delta;
    }

    /// <summary>Back button handler</summary>
    void OnBtnBackLobby()
    {
        if (UserDataManager.instance.IsShowDialog()) {
            return;
        }
        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayFx(FX.Button, true);
        }

        if (OnGoldShopUIActionCommand != null) {
            Rectanglef ptr = null;
            OnGoldShopUIActionCommand(Action.ChangeAvatarShop, ref ptr);
        }

    }

    /// <summary>Set free bedge number</summary>
    /// <param name="numNew">New item count</param>
    void SetFreeBadge(int numNew)
    {
        if ( numNew > 0) {
            this._freeBedgeTxt.text = numNew.ToString();
            ShowFreeBadge(true);
        } else {
            ShowFreeBadge(false);
        }
    }

    /// <summary>Set avatar bedge number</summary>
    /// <param name="numNew">New item count</param>
    void SetAvatarBadge(int numNew)
    {
        if (numNew > 0) {
            this._avatarBedgeTxt.text = numNew.ToString();
            ShowAvatarBadge(true);
        } else {
            ShowAvatarBadge(false);
        }
    }

    /// <summary>Show/Hide avatar badge</summary>
    /// <param name="bShow">Flag to show</param>
    void ShowAvatarBadge(bool bShow)
    {
        if (this._avatarBedge != null && this._avatarBedge.activeSelf != bShow) {
            this._avatarBedge.SetActive(bShow);
        }
    }

    /// <summary>Show/Hide free badge</summary>
    /// <param name="bShow">Flag to show</param>
    void ShowFreeBadge(bool bShow)
    {
        if (this._freeBedge != null && this._freeBedge.activeSelf != bShow) {
            this._freeBedge.SetActive(bShow);
        }
    }

    /// <summary>
    /// Update item
    /// </summary>
    /// <param name="idx">Index in shop array</param>
    void UpdateItem(int idx)
    {
        List<Protocol.MsgCashItem> items = GameDataManager.instance.CashItems;
        if (items != null && idx > -1 && idx < items.Count) {
            string buyBtnString, itemName, stringFormat, stringPrice;

            // Get store item id
            string productId = string.Empty;
            {
                productId = items[idx].playStoreId;
            }

            // update item name
            itemName = string.Empty;
            {
                // Data version 26 or later labels packs as diamonds; older data labels them as
                // gold.
                if (GameDataManager.instance.Version >= 26) {
                    stringFormat = (StringTable.ExistString("str.title.diashop.name")) ? StringTable.Get("str.title.diashop.name") : "{0} Diamonds";
                }
                else {
                    stringFormat = (StringTable.ExistString("str.title.goldshop.name")) ? StringTable.Get("str.title.goldshop.name") : "{0} Golds";
                }

                // The device language picks between the Korean and the default item name field.
                if (Application.systemLanguage == SystemLanguage.Korean) {
                    itemName = string.Format(stringFormat, items[idx].nameKo);
                }
                else {
                    itemName = string.Format(stringFormat, items[idx].name);
                }
            }

            // Get price
            buyBtnString = string.Empty;
            {
                // The price comes from the store product info, not the cash item. When no product
                // info is found, the buy button text stays empty.
                SSUnityGameLib.SSUnityGameIAP.ProductInfo pInfo = SSUnityGameLib.SSUnitySingleton<SSUnityGameLib.SSUnityGameIAP>.Instance.GetProductInfo(productId);
                if (pInfo != null)
                {
                    // The store title is used first and then replaced by the readable price
                    // whenever one exists.
                    if (!string.IsNullOrEmpty(pInfo.title)) {
                        buyBtnString = pInfo.title;
                    }

                    if (!string.IsNullOrEmpty(pInfo.readablePrice)) {
                        Debug.Log("IAP> 2." + pInfo.readablePrice + "/ " + pInfo.valuePrice + "/ " + pInfo.countryCode + "/ " + pInfo.currencyCode);
                        // For KRW prices one character is cut from the store string and the number
                        // is placed in the "{0} won" template. A string starting with a digit
                        // loses its last character ("1,200X" becomes "1,200"); otherwise it loses
                        // its first ("X1,200" becomes "1,200").
                        if (pInfo.currencyCode.Equals("KRW")) {
                            stringPrice = (Application.systemLanguage == SystemLanguage.Korean) ? ((StringTable.ExistString("str.title.goldshop.button.buy")) ? StringTable.Get("str.title.goldshop.button.buy") : "{0} won") : "{0} won";
                            string priceString;
                            if (pInfo.readablePrice[0] >= '0' && pInfo.readablePrice[0] <= '9')
                            {
                                priceString = pInfo.readablePrice.Substring(0, pInfo.readablePrice.Length - 1);
                            }
                            else
                            {
                                priceString = pInfo.readablePrice.Substring(1, pInfo.readablePrice.Length - 1);
                            }
                            buyBtnString = string.Format(stringPrice, priceString);
                        } else {
                            buyBtnString = pInfo.readablePrice;
                        }
                    }
                }
            }

            this._itemName.text = itemName;
            this._btnBuyTxt.text = buyBtnString;

            // rateDiscount is a fraction shown as a percentage: 0.25 becomes "Bonus 25%". Zero or
            // less hides the badge.
            if (items[idx].rateDiscount > 0.0f) {
                ShowCondition(true);
                string template, msg;
                
                float tempBonus = items[idx].rateDiscount * 100.0f;
                template = (StringTable.ExistString("str.msg.buy.gold.bonus"))? StringTable.Get("str.msg.buy.gold.bonus") : "Bonus {0}%";
                
                msg = string.Format(template, tempBonus);
                SetPositionCondition(msg);
            } else {
                ShowCondition(false);    
            }

            _idxSelected = idx;
        }
    }

    /// <summary>
    /// Is payable
    /// </summary>
    /// <param name="item">CashShopItem</param>
    bool IsPayable(Protocol.MsgCashItem item)
    {
        bool bResult = true;
        
        return bResult;
    }

    /// <summary>
    /// Buy item
    /// </summary>
    /// <param name="item">Item</param>
    /// <returns>Always <c>true</c>.</returns>
    bool BuyItem(Protocol.MsgCashItem item)
    {
        // get store product id
        string productId = string.Empty;
        {
            productId = item.playStoreId;
        }

        // try to buy product
        SSUnityGameLib.SSUnityGameIAP.ProductInfo pInfo = SSUnityGameLib.SSUnitySingleton<SSUnityGameLib.SSUnityGameIAP>.Instance.GetProductInfo(productId);
        if (pInfo != null && !string.IsNullOrEmpty(pInfo.readablePrice))
        {
            Debug.Log ("IAP." + pInfo.productId);
            SSUnityGameLib.SSUnitySingleton<SSUnityGameLib.SSUnityGameIAP>.Instance.PurchaseItem(pInfo.productId, pInfo.title, pInfo.readablePrice, pInfo.itemType);
        }
        return true;
    }

    /// <summary>
    /// Changes the button sprite.
    /// </summary>
    /// <param name="strBtn">String button.</param>
    /// <param name="strSprite">String sprite.</param>
    void ChangeButtonSprite(string strBtn, string strSprite)
    {
        UISprite sp = transform.Find(strBtn).GetComponent<UISprite>();
        sp.spriteName = strSprite;

        sp.GetComponent<UIButton>().normalSprite = strSprite;
        sp.GetComponent<UIButton>().hoverSprite = strSprite;
        sp.GetComponent<UIButton>().pressedSprite = strSprite;
        sp.GetComponent<UIButton>().disabledSprite = strSprite;
    }

    /// <summary>Show/Hide condition png</summary>
    /// <param name="bShow">Flag to show</param>
    void ShowCondition(bool bShow)
    {
        if (this._condition != null && this._condition.activeSelf != bShow) {
            this._condition.SetActive(bShow);
        }
    }

    /// <summary>Set position of condition</summary>
    /// <param name="msg">Message</param>
    void SetPositionCondition(string msg)
    {
        int thisWidth;
        float txtWidth;

        int totalWidth = 0;

        // Set text
        _conditionTxt.text = msg;

        // Get width
        txtWidth = _conditionTxt.transform.localScale.x;
        thisWidth = (int)Mathf.Ceil(_conditionTxt.printedSize.x * txtWidth);
        totalWidth = thisWidth + 7 * 2;

        _conditionWdg.width = totalWidth;
    }

    /// <summary>Reset item position in list</summary>
    /// <param name="idxSelected">Selected item index</param>
    void ResetItemPosition(int idxSelected)
    {
        Rectanglef ptr = null;
        if (OnGoldShopUIActionCommand != null) {
            OnGoldShopUIActionCommand(Action.GetClientRect, ref ptr);
            if (ptr != null) {
                _rectClient.Set(ptr.Min, ptr.Max);
                _rectClient.Translate(_goldshopRoot.transform.position);

                float prev;
                float curr;
                float dist;

                int i;
                // With 3 slots the middle slot is index 1. Slots left of it are placed leftward,
                // and cntRight places one slot to its right.
                int zeroIndex   = NUM_DISPLAY_ITEMS / 2;

                int cntRight    = 1;
                int cntExternal = 0;

                int updateIndex;
                int replaceIndex;

                if (zeroIndex > -1 && zeroIndex < _items.Length) {
                    // Get bounds
                    Bounds boundObject = Util.GetObjectBound(_items[zeroIndex].gameObject);

                    // Set to Zero
                    _tmpPos.Set(0, _items[zeroIndex].transform.localPosition.y, 0);
                    _items[zeroIndex].transform.localPosition = _tmpPos.Vec;
                    // Each left item is placed INTERVAL beyond the previous item's edge. With
                    // every width 2, the centre sits at 0 and prev=-1, the left item goes to
                    // -1-(1+1)=-3 and its edge becomes -4.
                    prev = -(boundObject.size.x/2);

                    // Align left
                    for (i = 1; i <= zeroIndex; i++) {
                        Bounds bound = Util.GetObjectBound(_items[zeroIndex - i].gameObject);
                        curr = prev - (INTERVAL + bound.size.x / 2);
                        prev = curr - bound.size.x / 2;

                        _tmpPos.Set(_items[zeroIndex - i].transform.localPosition);
                        _tmpPos.x = curr;

                        _items[zeroIndex - i].transform.localPosition = _tmpPos.Vec;
                    }

                    // Align right
                    prev = boundObject.size.x / 2;
                    for (i = 1; i <= cntRight; i++) {
                        if (zeroIndex + i < _items.Length) {
                            Bounds bound = Util.GetObjectBound(_items[zeroIndex + i].gameObject);
                            curr = prev + (INTERVAL + bound.size.x / 2);
                            prev = curr + bound.size.x / 2;

                            _tmpPos.Set(_items[zeroIndex + i].transform.localPosition);
                            _tmpPos.x = curr;

                            _items[zeroIndex + i].transform.localPosition = _tmpPos.Vec;
                        }
                    }
                }

                int idxBase = 1;

                List<Protocol.MsgCashItem> items = GameDataManager.instance.CashItems;
                // Near the start of the list there are no packs to fill the left slots, so the
                // pool shifts right and the selection sits in a left slot. idxBase -1 walks left
                // from the middle. Near the end the pool shifts left instead.
                if (idxSelected <= zeroIndex)
                {
                    cntExternal     = zeroIndex - idxSelected;
                    idxBase         = -1;
                }
                else if (idxSelected >= items.Count - zeroIndex)
                {
                    // Example with 5 packs and idxSelected 4: cntExternal = 1-(5-4-1) = 1, so the
                    // pool moves by x1-x2 = -3 to -6, -3 and 0, and slot 2 holds the selection.
                    cntExternal     = zeroIndex - (items.Count - idxSelected - 1);
                }

                curr = 0.0f;
                // Adds up the gaps between consecutive slots walked from the middle. For
                // idxSelected 0: replaceIndex 1 and updateIndex 0 give 0-(-3)=3, so the pool moves
                // to 0, 3 and 6.
                for (i = 1; i <= cntExternal; i++)
                {
                    replaceIndex    = zeroIndex + (idxBase * i - idxBase);
                    updateIndex     = zeroIndex + idxBase*i;
                    if (replaceIndex > -1 && replaceIndex < _items.Length && updateIndex > -1 && updateIndex < _items.Length)
                    {
                        dist = _items[replaceIndex].transform.localPosition.x - _items[updateIndex].transform.localPosition.x;
                        curr += dist;
                    }
                }
                for (i=0; i<_items.Length; i++) {
                    _tmpPos.Set(_items[i].transform.localPosition);
                    _tmpPos.x += curr;
                    _items[i].transform.localPosition = _tmpPos.Vec;
                }
                    

                // The middle slot is moved by cntExternal in the shift direction: idxSelected 0
                // gives 1-1*1=0, and the 5-pack end case gives 1-1*(-1)=2.
                _indiItemCurr   = zeroIndex - cntExternal * -idxBase;
                _indiItemPrev   = _indiItemCurr;
            }
        }
    }

    /// <summary>Update items</summary>
    void UpdateItems()
    {
        List<Protocol.MsgCashItem> itemList = GameDataManager.instance.CashItems;

        if (_idxSelected > -1 && _idxSelected < itemList.Count && _indiItemCurr > -1 && _indiItemCurr < _items.Length) {
            Bounds groundBound = Util.GetObjectBound(_ground);

            int pool;
            int idx;
            for (pool=0; pool<_items.Length; pool++) {
                idx = _idxSelected + (pool - _indiItemCurr);
                // A slot whose computed index falls outside the list keeps its previous sprite and
                // position.
                if (idx > -1 && idx < itemList.Count) {
                    ChangeItem(_items[pool], itemList[idx], idx);
                    CorrectAltitude(groundBound, pool);
                }
            }

        }
    }

    /// <summary>Check altitude and correction</summary>
    /// <param name="boundGrd">bound of ground</param>
    /// <param name="idxAvatar">Index of avatar</param>
    void CorrectAltitude(Bounds boundGrd, int idxAvatar)
    {
        if (idxAvatar > -1 && idxAvatar < _items.Length) {
            CorrectAltitude(boundGrd, _items[idxAvatar].gameObject);
        }
    }

    /// <summary>Check altitude and correction</summary>
    /// <param name="boundGrd">bound of ground</param>
    /// <param name="target">Target object</param>
    void CorrectAltitude(Bounds boundGrd, GameObject target)
    {
        Bounds boundObj = Util.GetObjectBound(target);

        _tmpPos.Set(target.transform.localPosition);
        _tmpPos.y = (boundGrd.max.y + boundObj.size.y / 2) - 0.1f;
        target.transform.localPosition = _tmpPos.Vec;
    }

    /// <summary>Check object switch condition when scrolling items</summary>
    /// <param name="delta">Distance of X axis</param>
    void CheckScrollToSwitchObjects(float delta)
    {
        int lowerLimit = NUM_DISPLAY_ITEMS / 2;

        if (delta > 0) {
            if (_indiItemCurr < lowerLimit) {
                if (SwitchItem(false)) {
                    _indiItemCurr++;
                    // Making prev differ from curr forces ScrollItem to run UpdateObjectsScale
                    // after the switch.
                    _indiItemPrev = _indiItemCurr+1;

                    UpdateItems();
                }
            }
        } else {
            if (_indiItemCurr > lowerLimit) {
                if (SwitchItem(true)) {
                    _indiItemCurr--;
                    _indiItemPrev = _indiItemCurr-1;

                    UpdateItems();
                }
            }
        }
    }

    /// <summary>Switch item position when _indiItemCurr is changed</summary>
    /// <param name="bRight">Direction flag is right?</param>
    bool SwitchItem(bool bRight)
    {
        int i;
        float deltaX;

        // With slots at -3, 0 and 3 and slot 0 centred, left mode gives x0-x1 = -3. The pool
        // slides left one spacing while the contents move up one slot.
        deltaX = (bRight) ? GetDistance(_indiItemCurr, _indiItemCurr - 1) : GetDistance(_indiItemCurr, _indiItemCurr + 1);
        
        int idx;
        int edgeIndex;
        int replaceIndex;
        int updateIndex;

        List<Protocol.MsgCashItem> items = GameDataManager.instance.CashItems;
        
        edgeIndex      = (bRight)?(_items.Length - 1):0;
        updateIndex    = (bRight) ? (_indiItemCurr - 1) : (_indiItemCurr + 1);
        replaceIndex   = (bRight) ? (updateIndex - 1) : (updateIndex + 1);
        // List index that the edge slot would show after the switch. Left mode with slot 0 centred
        // gives _idxSelected-1.
        idx             = _idxSelected + (edgeIndex - updateIndex);

        if (idx > -1 && idx < items.Count) {
            // change position of each items
            for (i = 0; i < _items.Length; i++) {
                _tmpPos.Set(_items[i].transform.localPosition);
                _tmpPos.x += deltaX;
                _items[i].transform.localPosition = _tmpPos.Vec;

                // Every slot except the two receiving copied scales is reset to 1, because their
                // contents change.
                if (i != replaceIndex && i != updateIndex) {
                    _items[i].transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                }
            }

            // set scale for update item
            if (replaceIndex > -1 && replaceIndex < _items.Length) {
                // Carries the enlarged scale along with the content: the slot one step further in
                // takes the scale of updateIndex, which takes the scale of the centred slot.
                _items[replaceIndex].transform.localScale = _items[updateIndex].transform.localScale;
                _items[updateIndex].transform.localScale = _items[_indiItemCurr].transform.localScale;
            }

            return true;
        }
        else {
            return false;
        }
    }

    /// <summary>Move goldshop group</summary>
    /// <param name="deltaX">Delta Distance</param>
    void ScrollItem(float deltaX)
    {
        // change position of each items
        for (int i = 0; i < NUM_DISPLAY_ITEMS; i++)
        {
            _tmpPos.Set(_items[i].transform.localPosition);
            _tmpPos.x += deltaX;
            _items[i].transform.localPosition = _tmpPos.Vec;
        }

        UpdateIndicatorItemPool();

        CheckScrollToSwitchObjects(deltaX);

        if (_indiItemPrev != _indiItemCurr) {
            UpdateObjectsScale();
            _indiItemPrev = _indiItemCurr;
        }
    }

    /// <summary>update goldshop object's scale</summary>
    void UpdateObjectsScale()
    {
        iTween.Stop(gameObject, "ScaleTo");

        int i;
        int curr = _indiItemCurr;
        
        float scale;
        for (i = 0; i < _items.Length; i++)
        {
            scale = (i == curr) ? SELECT_SCALE : 1.0f;
			if (_items[i].transform.localScale.x == scale && _items[i].transform.localScale.y == scale) {
				continue;
			}
            UpdateScale(_items[i].gameObject, scale);
        }
    }

    /// <summary>scroll line correction</summary>
    void ScrollLineCorrection()
    {
        int i, idxShortCentor;
        float centor = _goldshopRoot.transform.position.x;
        idxShortCentor = -1;

        float dist;
        float distShort = float.MaxValue;
        for (i = 0; i < _items.Length; i++)
        {
            dist = Mathf.Abs(centor - _items[i].transform.position.x);
            if (dist < distShort)
            {
                distShort = dist;
                idxShortCentor = i;
            }
        }
        
        if (idxShortCentor > -1 && idxShortCentor < _items.Length)
        {
            float trans = (centor - _items[idxShortCentor].transform.position.x);
            StartCoroutine(CoUpdateScrollCorrection(trans));
        }
    }

    /// <summary>
    /// Spreads the correction over fps × 0.4 frames, with one ScrollItem per frame. For trans 3 at
    /// 60 fps the step is 0.125 over 24 frames. When the accumulated distance passes |trans|, the
    /// last step is cut so the total is exactly |trans|. A trans of 0 moves nothing.
    /// </summary>
    IEnumerator CoUpdateScrollCorrection(float trans)
    {
        float delta = 0.0f;
        float sliced = trans / (Constants.AppSetting._targetFps * DURATION_MOVE_CORRECTION);
        float totalAmount = Mathf.Abs(trans);

        while (delta < totalAmount)
        {
            delta += Mathf.Abs(sliced);
            if (delta > totalAmount)
            {
                float sign = (sliced >= 0) ? 1.0f : -1.0f;
                ScrollItem(sign * (Mathf.Abs(sliced) - (delta - totalAmount)));
            }
            else
            {
                ScrollItem(sliced);
            }


            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// The fling's ValueTo calls this every frame with the current value, which eases from the
    /// initial delta to 0. The value is used directly as that frame's movement, not as a
    /// difference.
    /// </summary>
    void OnUpdateScrollGoldshopAccel(float scrollAmount)
    {
        ScrollItem(scrollAmount);
    }

    /// <summary>
    /// When the fling ends, the pool snaps so that the nearest slot is centred.
    /// </summary>
    void OnCompleteScrollGoldshopAccel()
    {
        ScrollLineCorrection();
    }

    /// <summary>update goldshop items when item objects are changed.</summary>
    void UpdateIndicatorItemPool()
    {
        if (_indiItemCurr > -1 && _indiItemCurr < _items.Length) {
            Bounds bound = Util.GetObjectBound(_items[_indiItemCurr].gameObject);

            float criteria1 = _goldshopRoot.transform.position.x - (bound.size.x / 2) - INTERVAL - 0.0f;
            float criteria2 = criteria1 + bound.size.x + INTERVAL + 0.0f;

            if (_items[_indiItemCurr].transform.position.x < criteria1) {
                // The post-increment stores the old slot in _indiItemPrev, so ScrollItem sees a
                // change. The slot is clamped to the pool, and UpdateItem ignores a list index
                // past either end.
                _indiItemPrev = _indiItemCurr++;
                if (_indiItemCurr >= _items.Length) {
                    _indiItemCurr = _items.Length - 1;
                }

                UpdateItem(_idxSelected + 1);
            } else if (_items[_indiItemCurr].transform.position.x > criteria2) {
                _indiItemPrev = _indiItemCurr--;
                if (_indiItemCurr < 0) {
                    _indiItemCurr = 0;
                }

                UpdateItem(_idxSelected - 1);
            }
        }
    }
        
    /// <summary>
    /// Tweens the target's scale over SCALE_TWEEN_DURATION. The update callback re-grounds the
    /// target every frame as its bounds change, and the completion callback re-checks every slot's
    /// scale.
    /// </summary>
    void UpdateScale(GameObject target, float scale)
    {
        Vector3 toScale = new Vector3(scale, scale, scale);

        iTween.ScaleTo(target,
                       iTween.Hash("scale", toScale,
                                   "time", SCALE_TWEEN_DURATION,
                                   "looptype", iTween.LoopType.none,
                                   "easetype", iTween.EaseType.linear,
                                   "onupdate", "OnUpdateItemScale",
                                   "onupdateparams", target,
                                   "onupdatetarget", gameObject,
                                   "oncomplete", "OnCompleteItemScale",
                                   "oncompletetarget", gameObject
                       )
        );
    }

    void OnUpdateItemScale(GameObject target)
    {
        // correct altitude
        Bounds boundGroundBound = Util.GetObjectBound(_ground);
        CorrectAltitude(boundGroundBound, target);
    }

    /// <summary>
    /// Re-running UpdateObjectsScale after each tween catches slots whose centre status changed
    /// while the tween was running.
    /// </summary>
    void OnCompleteItemScale()
    {
        UpdateObjectsScale();
    }

    /// <summary>Change item display style</summary>
    /// <param name="goItem">Game object of item</param>
    /// <param name="item">Cash Item</param>
    /// <param name="idxList">Index in list</param>
    void ChangeItem(GameObject goItem, Protocol.MsgCashItem item, int idxList)
    {
        // Set sprite image
        // Get image resource
        SpriteRenderer sprite = goItem.GetComponent<SpriteRenderer>();
        if (sprite != null && item != null)
        {
            string iconName = item.iconFile;
            iconName = iconName.Replace(".png", string.Empty);
            
            string path;
			string fname = iconName;
			path = string.Format("Item/shop/{0}", fname);

            Sprite result   = Resources.Load(path, typeof(Sprite)) as Sprite;
            if (result != null)
            {
                sprite.sprite = result;
                
                FitColliderSize(goItem);
            }
        }
    }

    /// <summary>
    /// Fits the collider size.
    /// </summary>
    /// <param name="go">Go.</param>
    void FitColliderSize(GameObject go)
    {
        Renderer bounds = Util.GetObjectRenderer(go);
        BoxCollider2D boxCollider = go.GetComponent<BoxCollider2D>();

        if (bounds != null && boxCollider != null)
        {
            _tmpPos.Set(bounds.bounds.size.x, bounds.bounds.size.y, 0);
            _tmpPos.x = _tmpPos.x / go.transform.localScale.x;
            _tmpPos.y = _tmpPos.y / go.transform.localScale.y;

            boxCollider.size = _tmpPos.Vec;
        }
    }

    /// <summary>
    /// Sets the purchase and restore delegates.
    /// </summary>
    void SetPurchaseDelegate()
    {
        // Every result first pops the dummy popup pushed by OnBtnBuy. A Purchased result looks up
        // the cash item with the same store id and grants its quantity. Any other purchase type is
        // shown as a failure. Both paths clear OnPressedBuy only when their notice is dismissed.
        SSUnityGameLib.SSUnitySingleton<SSUnityGameLib.SSUnityGameIAP>.Instance.SetOnPurchaseProductResult = delegate(SSUnityGameLib.SSUnityGameIAP.ProductInfo pi, SSUnityGameLib.SSUnityGameIAP.PurchaseType type)
        {
            UserDataManager.instance.PopDialog();
            if (type == SSUnityGameLib.SSUnityGameIAP.PurchaseType.PurchaseTypePurchased)
            {
                List<Protocol.MsgCashItem> items = GameDataManager.instance.CashItems;
                Protocol.MsgCashItem item = null;
                // The first cash item with a non-empty matching store id wins. When none matches,
                // no reward or notice follows and OnPressedBuy stays set.
                foreach (Protocol.MsgCashItem i in items) {
                    string productId = string.Empty;
                    productId = i.playStoreId;
                    if (!string.IsNullOrEmpty(productId) && productId == pi.productId) {
                        item = i;
                        break;
                    }
                }

                if (item != null)
                {
                    uint gain = item.quantity;
                    string template, msg;

                    // The data version picks the currency in the same way as UpdateItem: 26 or
                    // later grants gems, older data grants gold.
                    if (GameDataManager.instance.Version >= 26)
                    {
                        template = (StringTable.ExistString("str.msg.buy.diamond.succ")) ? StringTable.Get("str.msg.buy.diamond.succ") : "Purchase complete\nGained {0:#,###} diamonds";
                        msg = string.Format(template, gain);
                        UserDataManager.instance.GainGem(gain);
                    }
                    else
                    {
                        template = (StringTable.ExistString("str.msg.buy.gold.succ")) ? StringTable.Get("str.msg.buy.gold.succ") : "Purchase complete\nGained {0:#,###} golds";
                        msg = string.Format(template, gain);
                        UserDataManager.instance.GainGold(gain);
                    }

                    // update gold on top bar
                    if (OnGoldShopUIActionCommand != null) {
                        Rectanglef ptr = null;
                        OnGoldShopUIActionCommand(Action.UpdateUI, ref ptr);
                    }
                        
                    GameObject notice = JellyBubble.Util.ShowDialog("UI/Dialog_notice", msg);
                    Dialog notiDlg = notice.GetComponent<Dialog>();
                    if (notiDlg != null)
                    {
                        UserDataManager.instance.PushDialog(notice);

                        notiDlg.OnDisMiss = delegate(bool confirmed){
                            UserDataManager.instance.PopDialog();	// will be called after the dialog dismiss motion

                            RemoveStat(GoldShopUIStat.OnPressedBuy);
                        };
                        
                    }
                }
                

            }
            else
            {
                string msg;
                if (GameDataManager.instance.Version >= 26) {
                    msg = (StringTable.ExistString("str.msg.buy.diamond.fail")) ? StringTable.Get("str.msg.buy.diamond.fail") : "Failed to buy diamonds!";
                }
                else
                {
                    msg = (StringTable.ExistString("str.msg.buy.gold.fail")) ? StringTable.Get("str.msg.buy.gold.fail") : "Failed to buy gold!";
                }
                Debug.Log("IAP> title." + pi.title + "product id." + pi.productId + " avail" + pi.available + " readablePrice." + pi.readablePrice + " countryCode." + pi.countryCode + " currencyCode." + pi.currencyCode + " valuePrice." + pi.valuePrice);

                GameObject notice = JellyBubble.Util.ShowDialog("UI/Dialog_notice", msg);
                Dialog notiDlg = notice.GetComponent<Dialog>();
                if (notiDlg != null)
                {
                    UserDataManager.instance.PushDialog(notice);

                    notiDlg.OnDisMiss = delegate(bool confirmed){
                        UserDataManager.instance.PopDialog();	// will be called after the dialog dismiss motion

                        RemoveStat(GoldShopUIStat.OnPressedBuy);
                    };
                }
                
                
            }
        };

        // A restore result, whatever its type, releases the buy lock and pops one dialog from the
        // stack.
        SSUnityGameLib.SSUnitySingleton<SSUnityGameLib.SSUnityGameIAP>.Instance.SetOnRestoreProductResult = delegate(List<string> ids, SSUnityGameLib.SSUnityGameIAP.PurchaseType type)
        {
            Debug.Log(ids);
            RemoveStat(GoldShopUIStat.OnPressedBuy);
            UserDataManager.instance.PopDialog();
        };
    }

    #region Public Methods
    /// <summary>Reset</summary>
    public void Reset()
    {
        _status = GoldShopUIStat.None;
        _idxSelected = 0;
        UpdateItem(_idxSelected);
    }

    public bool IsReady()
    {
        return IsStatOn(GoldShopUIStat.Ready);
    }

    /// <summary>
    /// Fades only the item-name label.
    /// </summary>
    public void SetClientAreaAlpha(float alpha)
    {
        this._itemName.alpha = alpha;

    }

    /// <summary>Active goldshop</summary>
    /// <param name="cntNewAvatar">new avatar count</param>
    /// <param name="cntNewFree">new free item count</param>
    public void ActiveGoldShop(int cntNewAvatar = 0, int cntNewFree = 0)
    {
        if (this._goldshopTopbar != null && !this._goldshopTopbar.activeSelf) {
            this._goldshopTopbar.SetActive(true);
        }

        if (this._goldshopClientArea != null && !this._goldshopClientArea.activeSelf) {
            this._goldshopClientArea.SetActive(true);
        }

        if (this._goldshopBottomBar != null && !this._goldshopBottomBar.activeSelf) {
            this._goldshopBottomBar.SetActive(true);
        }

        SetAvatarBadge(cntNewAvatar);
        SetFreeBadge(cntNewFree);

        UpdateItem(_idxSelected);
        if (IsOpenChatDlg()) {
            SetClientAreaAlpha(0.3f);
        } else {
            SetClientAreaAlpha(1.0f);
        }

        AddStat(GoldShopUIStat.Active);
    }

    /// <summary>
    /// Hides the UI groups and clears Active, so swipe handlers ignore input afterwards. The world
    /// item objects are left as they are; HideShopItems handles them.
    /// </summary>
    public void DeactiveGoldShop()
    {
        if (this._goldshopTopbar != null && this._goldshopTopbar.activeSelf) {
            this._goldshopTopbar.SetActive(false);
        }

        if (this._goldshopClientArea != null && this._goldshopClientArea.activeSelf) {
            this._goldshopClientArea.SetActive(false);
        }

        if (this._goldshopBottomBar != null && this._goldshopBottomBar.activeSelf) {
            this._goldshopBottomBar.SetActive(false);
        }

        RemoveStat(GoldShopUIStat.Active);
    }

    public bool IsActiveGoldShop()
    {
        return IsStatOn(GoldShopUIStat.Active);
    }

    public int GetDialogDepth(Transform dialog)
    {
        return Util.GetDialogDepth(_dialogRoot, dialog);
    }

    public int GetMaxDialogDepth()
    {
        return Util.GetMaxDialogDepth(_dialogRoot);
    }

    /// <summary>
    /// Places the condition badge and the free, avatar and buy buttons onto matching marker objects
    /// under "Root/GoldShop/PosSets", converting between the main and UI cameras with
    /// Util.GetAppropriatePosition.
    /// </summary>
    public void SetUIPosition(Camera mainCam, Camera uiCam)
    {
        GameObject goAppropri, goOrigin, goBottomBar;

        GameObject goItemSet = GameObject.Find("Root/GoldShop");

        GameObject goSetPosAppropribars = GameObject.Find("UI Root/BottomBar");

        #region Calculate Position

        // condition
        goAppropri = GameObject.Find("Root/GoldShop/PosSets/posCondition");
        goOrigin = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/Condition").gameObject;

        goOrigin.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, goOrigin, goAppropri, goSetPosAppropribars, goItemSet);

        // free btn
        goAppropri = GameObject.Find("Root/GoldShop/PosSets/posBtnFree");
        goOrigin = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/BtnFree").gameObject;

        goOrigin.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, goOrigin, goAppropri, goSetPosAppropribars, goItemSet);

        // avatar btn
        goAppropri = GameObject.Find("Root/GoldShop/PosSets/posBtnAvatar");
        goOrigin = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/BtnAvatar").gameObject;

        goOrigin.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, goOrigin, goAppropri, goSetPosAppropribars, goItemSet);

		// buy btn
		goAppropri = GameObject.Find("Root/GoldShop/PosSets/posBtnBuy");
		goOrigin = GameObject.Find("UI Root").transform.Find("BottomBar/GoldShop/BtnBuy").gameObject;

        goOrigin.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, goOrigin, goAppropri, goSetPosAppropribars, goItemSet);
		
		#endregion
	}

	/// <summary>Get client rect and check _indiItemPool</summary>
	public void ItemUpdateToScroll()
	{
		// The selection is checked against the pool size, not the list size: with 3 slots a
		// selection of 3 or more is reset to 0.
		if (_idxSelected < 0 || _idxSelected >= _items.Length) {
			_idxSelected = 0;
		}

		ResetItemPosition(this._idxSelected);
		UpdateItems();
		UpdateItem(this._idxSelected);

		// set scale
		if( _indiItemCurr>-1 && _indiItemCurr<_items.Length )UpdateScale(this._items[_indiItemCurr].gameObject, SELECT_SCALE);
	}

	/// <summary>Method about Gesture manager</summary>
	public void OnSwipeStart(Gesture gesture, Camera mainCam, Camera uiCam)
	{
		// Records the touch in world space and stops fling tweens, so a new touch halts a running
		// fling.
		if (IsActiveGoldShop() && mainCam != null && uiCam != null)
		{
			Vector3 pickedPos	= Util.UnProject(mainCam, uiCam, gesture.startPosition);
			_lastPickPos		= pickedPos;
			iTween.Stop (gameObject,"ValueTo");
			iTween.Stop (gameObject, "MoveTo");
		}
	}

	/// <summary>Method about Gesture manager</summary>
	public void OnSwipe(Gesture gesture, Camera mainCam, Camera uiCam)
	{
		// Drag-follow: the world-space x change since the last swipe event is applied directly, so
		// the pool moves with the finger.
		if (IsActiveGoldShop() && mainCam != null && uiCam != null)
		{
			Vector3 currPos = Util.UnProject(mainCam, uiCam, gesture.position);
			float delta		= currPos.x - _lastPickPos.x;
			this.ScrollItem(delta);
			_lastPickPos = currPos;
		}
	}

	/// <summary>Method about Gesture manager</summary>
	public void OnSwipeEnd(Gesture gesture, Camera mainCam, Camera uiCam)
	{
		if (IsActiveGoldShop() && mainCam != null && uiCam != null)
		{
			// check swipe for correct line.
			if (Mathf.Abs(gesture.deltaPosition.x) < 2 || (_indiItemCurr == 0 && gesture.deltaPosition.x > 0.5f) || (_indiItemCurr == _items.Length - 1 && gesture.deltaPosition.x < -0.5f)) {
				this.ScrollLineCorrection();
			} else {
				// Get moved distance
				float convert = 2.0f;
				this._tmpPos.Set(gesture.position);
				// Estimates fling distance by projecting a point (dx-2)/2 pixels ahead. A 10-pixel
				// swipe gives an offset of 4 pixels. The world difference of the two projections
				// becomes the starting per-frame speed.
				this._tmpPos.x += (gesture.deltaPosition.x - convert) / 2;
				Vector3 frontPos = Util.UnProject(mainCam, uiCam, gesture.position);
				Vector3 backPos = Util.UnProject(mainCam, uiCam, this._tmpPos.Vec);

				float delta = backPos.x - frontPos.x;
				float time = Mathf.Abs (delta);
				// The fling lasts |delta| seconds, capped at 0.8.
				if (time > 0.8f) {
					time = 0.8f;
				}

				iTween.ValueTo(gameObject,
				               iTween.Hash("from", delta,
				            "to", 0.0f,
				            "time", time,
				            "looptype", iTween.LoopType.none,
				            "easetype", iTween.EaseType.easeInOutCubic,
				            "onupdate", "OnUpdateScrollGoldshopAccel",
				            "oncomplete", "OnCompleteScrollGoldshopAccel",
				            "oncompletetarget", gameObject,
				            "onupdatetarget", gameObject
				            )
				               );
			}

			Vector3 currPos = Util.UnProject(mainCam, uiCam, gesture.position);
			// Keeps the last touch position current for the next swipe sequence.
			_lastPickPos = currPos;
		}
	}

	/// <summary>
	/// Shows the object.
	/// </summary>
	/// <param name="go">Go.</param>
	/// <param name="bShow">If set to <c>true</c> b show.</param>
	public void ShowObject(GameObject go, bool bShow)
	{
		if (go != null && go.activeSelf != bShow) {
			go.SetActive(bShow);
		}
	}

	/// <summary>Hide GoldShop Items</summary>
	public void HideShopItems()
	{
		if (this._items != null) {
			for (int i = 0; i < this._items.Length; i++) {
				this.ShowObject(this._items[i], false);
			}
		}
	}

	/// <summary>Show GoldShop Items</summary>
	public void ShowShopItems()
	{
		if (this._items != null) {
			for (int i = 0; i < this._items.Length; i++) {
				this.ShowObject(this._items[i], true);
			}
		}
	}
    #endregion

    #region Local Methods

    /// <summary>Check whether chat dialog is open or not</summary>
    /// <returns>Return true/false</returns>
    bool IsOpenChatDlg()
    {
        if (_chatDlg != null) {
            return _chatDlg.gameObject.activeSelf;
        }

        return false;
    }

    #region Manage Status

    /// <summary>
    /// Determines whether status is on.
    /// </summary>
    /// <returns><c>true</c> if this instance is status on the specified checkStat; otherwise, <c>false</c>.</returns>
    /// <param name="checkStat">Check stat.</param>
    bool IsStatOn(GoldShopUIStat checkStat)
    {
        return ((_status & checkStat) != 0) ? true : false;
    }

    bool IsStatMultiOn(GoldShopUIStat checkStat)
    {
        return ((_status & checkStat) == checkStat) ? true : false;
    }

    /// <summary>Add stat</summary>
    /// <param name="add">Add stat</param>
    void AddStat(GoldShopUIStat add)
    {
        _status |= add;
    }

    /// <summary>
    /// Removes the stat.
    /// </summary>
    /// <param name="del">Del.</param>
    void RemoveStat(GoldShopUIStat del)
    {
        _status = (_status & ~del);
    }

    /// <summary>
    /// Resets the stat.
    /// </summary>
    void ResetStat()
    {
        _status = GoldShopUIStat.None;
    }

    #endregion
    #endregion
}
