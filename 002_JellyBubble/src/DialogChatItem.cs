/*
 * Renders one chat line. RefreshItem stores the item, shows the avatar only for user messages and
 * hides it otherwise, then fills the label's text and colour. The "Txt" label and "Avatar" sprite
 * are found lazily and cached in _chatTxt and _avatar, which ShowAvatar, SetAvatar, SetText and
 * GetHeight all share. GetHeight finds the label itself if needed and measures whatever text was
 * set last, so it should be read after RefreshItem. For systems in languages other than Korean and
 * English, Start swaps the font.
 */
using JellyBubble;

using UnityEngine;

public class DialogChatItem : MonoBehaviour
{
    ChatItem _chatItem;
    UILabel _chatTxt;
    UISprite _avatar;

    void Start()
    {
        if (Application.systemLanguage != SystemLanguage.Korean &&
            Application.systemLanguage != SystemLanguage.English) {
            Util.ChangeFont("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform);
        }
    }

    /// <summary>
    /// A null item is still stored, but the display is left as it was.
    /// </summary>
    public void RefreshItem(ChatItem chatItem, float basicCellHeight)
    {
        _chatItem = chatItem;
        if (_chatItem != null) {
            if (_chatItem.Type == ChatItem.ChatItemType.UserChatItem) {
                SetAvatar();
            }
            else {
                ShowAvatar(false);
            }
            SetText();
        }
    }

    /// <summary>
    /// The result is the label's printed height times its x scale; for example, a printed height of
    /// 40 at a scale of 0.5 gives 20. It returns 0 only when no UILabel is found.
    /// </summary>
    public float GetHeight()
    {
        if (_chatTxt == null)
            _chatTxt = transform.Find("Txt").GetComponent<UILabel>();

        if (_chatTxt != null)
            return _chatTxt.printedSize.y * _chatTxt.gameObject.transform.localScale.x;

        return 0;
    }

    void ShowAvatar(bool bShow)
    {
        if (_avatar == null)
            _avatar = transform.Find("Avatar").GetComponent<UISprite>();

        // SetActive is called only when the requested state differs from the current one.
        if (_avatar != null && _avatar.gameObject.activeSelf != bShow)
            _avatar.gameObject.SetActive(bShow);
    }

    void SetAvatar()
    {
        UserChatItem chatItem = _chatItem as UserChatItem;
        if (chatItem != null) {
            uint costumeType = chatItem.Avatar;
            bool bFound = false;

            if (_avatar == null)
                _avatar = transform.Find("Avatar").GetComponent<UISprite>();

            if (_avatar != null) {
                ShowAvatar(true);

                // A costume of 0 skips the lookup and falls through to the default icon.
                if (costumeType != 0u) {
                    Protocol.MsgShopCostume iCosutme = GameDataManager.instance.GetCostume(costumeType);
                    if (iCosutme != null) {
                        string imgName;
                        // The icon name comes from the costume image name with ".png" removed and
                        // "_icon" added; for example, "hat_3.png" becomes "hat_3_icon".
                        string head = iCosutme.imageName.Replace(".png", string.Empty);
                        imgName = string.Format("{0}_icon", head);
                        // The sprite is assigned only if the atlas holds it, so a missing icon
                        // never leaves a blank name.
                        if (_avatar.atlas.GetSprite(imgName) != null) {
                            _avatar.spriteName = imgName;
                            bFound = true;
                        }
                    }
                }
                // The default icon covers three cases: a zero costume, an unknown costume, and an
                // icon missing from the atlas.
                if (bFound == false) {
                    _avatar.spriteName = "avatar_0_icon";
                }
            }
        }
    }

    void SetText()
    {
        if (_chatTxt == null)
            _chatTxt = transform.Find("Txt").GetComponent<UILabel>();

        if (_chatTxt != null) {
            string showText = string.Empty;
            Clover.ColorRef textColor = null;
            // Only user messages get a "[name]:" prefix and a grade-based colour. System, join and
            // notice messages all use grade 99.
            switch (_chatItem.Type) {
                case ChatItem.ChatItemType.UserChatItem:
                    UserChatItem userChatItem = _chatItem as UserChatItem;
                    // Only the message passes through StripSymbols, so NGUI markup symbols in it
                    // are removed. For example, user "Player" with "hi" shows "[Player]:hi".
                    showText = string.Format("[{0}]:{1}",
                        userChatItem.UserName, 
                        NGUIText.StripSymbols(userChatItem.Msg));
                    textColor = MonoBehaviourSingleton<JJChatManager>.Instance.GetColorByGrade(userChatItem.UserGrade);
                    break;
                case ChatItem.ChatItemType.SystemChatItem:
                    SystemChatItem sysChatItem = _chatItem as SystemChatItem;
                    showText = NGUIText.StripSymbols(sysChatItem.Msg);
                    textColor = MonoBehaviourSingleton<JJChatManager>.Instance.GetColorByGrade(99);
                    break;
                case ChatItem.ChatItemType.JoinChatItem:
                    JoinChatItem joinChatItem = _chatItem as JoinChatItem;
                    showText = NGUIText.StripSymbols(joinChatItem.Msg);
                    textColor = MonoBehaviourSingleton<JJChatManager>.Instance.GetColorByGrade(99);
                    break;
                case ChatItem.ChatItemType.NoticeChatItem:
                    // Notice items read Msg from the base type and need no cast.
                    showText = NGUIText.StripSymbols(_chatItem.Msg);
                    textColor = MonoBehaviourSingleton<JJChatManager>.Instance.GetColorByGrade(99);
                    break;
            }

            _chatTxt.color = textColor.ToColor;
            _chatTxt.text = showText;
        }
    }
}
