/*
 * Shows the newest chat line in a compact bar next to a chat button. Start looks up the bar's
 * widgets under ChatControl and registers a handler with JJChatManager. The manager calls that
 * handler with a message type and a chat item, and the handler either shows text, shows a
 * connection status line, or opens an alert popup. SetText formats the item, cuts it to the bar's
 * width by measuring the label, and picks an avatar icon. A system message holds the bar for
 * SystemMessageDuration seconds; when that time ends, the last item of the manager's chat list is
 * shown again.
 */
using UnityEngine;
using JellyBubble;
using Clover;
using Protocol;

public class ChatMiniBar : MonoBehaviour {
	public enum MiniChatMassageHandlerType {
		PopupFailedAutoJoin,
		PopupFailedJoin,
		PopupInvalidChannel,
		DisableOpenChat,
		SetJoin,
		SetText
	}

	UILabel _miniChatTxt;

	UIWidget _wdgMiniChat;
	UIWidget _wdgMiniChatBar;
	UIWidget _wdgChatBarBg;
	UIWidget _wdgChatBarTxt;
	UIWidget _wdgChatBtn;
	UIWidget _wdgChatIcon;

	UISprite _miniChatIcon;
	GameObject _popupAlert;
	UIButton _chatBtn;
	
	/// <summary>
	/// True while a system message is being held; while it is set, user and notice items don't
	/// replace the shown text.
	/// </summary>
	bool _bDispNotice = false;

	/// <summary>
	/// Hold time in seconds, passed to Invoke by SetNotice.
	/// </summary>
	float _forceDispSysMsgDuration = 5f;
	
	public float SystemMessageDuration {
		get {
			return _forceDispSysMsgDuration;
		}
		set {
			_forceDispSysMsgDuration = value;
		}
	}

	/// <summary>
	/// Each path must exist under ChatControl, because GetComponent is called directly on the
	/// result of GameObject.Find. Fonts are swapped only when the system language is neither Korean
	/// nor English.
	/// </summary>
	void Start() {
		_miniChatTxt = GameObject.Find("ChatControl/MiniChatBar/Txt").GetComponent<UILabel>();

		_wdgMiniChat = GameObject.Find("ChatControl").GetComponent<UIWidget>();
		_wdgMiniChatBar = GameObject.Find("ChatControl/MiniChatBar").GetComponent<UIWidget>();
		_wdgChatBarBg = GameObject.Find("ChatControl/MiniChatBar/Bg").GetComponent<UIWidget>();
		_wdgChatBarTxt = GameObject.Find("ChatControl/MiniChatBar/Txt").GetComponent<UIWidget>();
		_wdgChatIcon = GameObject.Find("ChatControl/MiniChatBar/IconProfile").GetComponent<UIWidget>();
		_wdgChatBtn = GameObject.Find("ChatControl/BtnChat").GetComponent<UIWidget>();

		_miniChatIcon = GameObject.Find("ChatControl/MiniChatBar/IconProfile").GetComponent<UISprite>();
		_chatBtn = GameObject.Find("ChatControl/BtnChat").GetComponent<UIButton>();

		SetDelegate();

		if (Application.systemLanguage != SystemLanguage.Korean && Application.systemLanguage != SystemLanguage.English) {
			Util.ChangeFont("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform);
		}
	}

	void OnDestroy() {
		// Clears the manager's handler only when its target is this component, so a handler
		// registered by a newer bar is left in place.
		if (JJChatManager.isAlive && JJChatManager.Instance.MiniChatHandler != null && JJChatManager.Instance.MiniChatHandler.Target == (object)this)
			JJChatManager.Instance.MiniChatHandler = null;
	}

	void SetDelegate() {
		// Replaces any handler set earlier. SetText shows the item, if there is one, and enables
		// the button. DisableOpenChat and SetJoin redraw through UpdateMiniBar, and SetJoin clears
		// the text first.
		JJChatManager.Instance.MiniChatHandler = delegate(MiniChatMassageHandlerType handleType, ChatItem ci) {

			if (handleType == MiniChatMassageHandlerType.SetText) {
				if (ci != null) {
					SetText(ci);
				}
				EnableChatBtn();
			}
			else if (handleType == MiniChatMassageHandlerType.DisableOpenChat) {
				UpdateMiniBar();
			}
			else if (handleType == MiniChatMassageHandlerType.SetJoin) {
				if (_miniChatTxt != null) {
					_miniChatTxt.text = string.Empty;
				}
				UpdateMiniBar();
			}
			else if (handleType == MiniChatMassageHandlerType.PopupFailedJoin) {

				// Only one alert is kept open: the earlier popup is destroyed before the new one
				// is shown. Dismissing this popup reserves another auto-join attempt.
				if (_popupAlert) {
					Destroy(_popupAlert);
				}
				// "Channel is full or \nunavailable to connect";
				string line1 = StringTable.ExistString("str.chat.msg.channel.failed.bound.main") ? 
					StringTable.Get("str.chat.msg.channel.failed.bound.main") : "Channel is full or\n" + "unavailable to connect";
				//"Available to connect : 1~{0}";
				string line2 = StringTable.ExistString("str.chat.msg.channel.failed.bound.sub") ? 
					string.Format(StringTable.Get("str.chat.msg.channel.failed.bound.sub"), JJChatManager.Instance.MaxChannel) : 
						string.Format("(Available to connect : 1~{0})", JJChatManager.Instance.MaxChannel);

				_popupAlert = Util.ShowPopupAlert(line1, line2);
				_popupAlert.GetComponent<DialogPopupAlert>().OnDisMiss = delegate() {
					JJChatManager.Instance.ReserveReAutoJoin();
				};
			}
			else if (handleType == MiniChatMassageHandlerType.PopupInvalidChannel) {

				// Shows the same text as the failed-join popup, but dismissing it starts nothing.
				if (_popupAlert) {
					Destroy(_popupAlert);
				}
				// "Channel is full or \nunavailable to connect";
				string line1 = StringTable.ExistString("str.chat.msg.channel.failed.bound.main") ? 
					StringTable.Get("str.chat.msg.channel.failed.bound.main") : "Channel is full or\n" + "unavailable to connect";
				//"Available to connect : 1~{0}";
				string line2 = StringTable.ExistString("str.chat.msg.channel.failed.bound.sub") ? 
					string.Format(StringTable.Get("str.chat.msg.channel.failed.bound.sub"), JJChatManager.Instance.MaxChannel) : 
						string.Format("(Available to connect : 1~{0})", JJChatManager.Instance.MaxChannel);

				_popupAlert = Util.ShowPopupAlert(line1, line2);
				_popupAlert.GetComponent<DialogPopupAlert>().OnDisMiss = (DialogPopupAlert.DialogDelegate) delegate() {
					return;
				};
			}

		};
	}
	/// <summary>
	/// bRetreive is true when an item is shown again after the hold, so a redisplayed system
	/// message does not restart its timer.
	/// </summary>
	void SetText(ChatItem ci, bool bRetreive = false) {
		string str = string.Empty;
		bool bNotice = false;
		bool bUpDate = false;
		uint avatarCode = 0;

		ColorRef colorRef = null;

		// System and notice items use the color of grade 99. Any other item type leaves str empty,
		// and nothing is shown.
		switch(ci.Type) {

		case ChatItem.ChatItemType.UserChatItem:
			UserChatItem userChat = (UserChatItem)ci;
			str = string.Format("[{0}]:{1}", userChat.UserName, NGUIText.StripSymbols(userChat.Msg));
			colorRef = JJChatManager.Instance.GetColorByGrade(userChat.UserGrade);
			avatarCode = userChat.Avatar;
			break;
			
		case ChatItem.ChatItemType.SystemChatItem:
			SystemChatItem system = (SystemChatItem)ci;
			str = NGUIText.StripSymbols(system.Msg);
			colorRef = JJChatManager.Instance.GetColorByGrade(99);
			bNotice = true;
			break;
		
		case ChatItem.ChatItemType.NoticeChatItem:
			NoticeChatItem notice = (NoticeChatItem)ci;
			str = NGUIText.StripSymbols(notice.Msg);
			colorRef = JJChatManager.Instance.GetColorByGrade(99);
			break;
		}

		// For example, a system message at 0s is held; a user line at 2s is skipped; at 5s
		// ReleaseNotice shows the list's last item.
		if (bNotice || !_bDispNotice) {
			bUpDate = true;
		}

		if (bUpDate && str.Length > 0 && _wdgMiniChatBar != null && _miniChatTxt != null) {
			int limit = _wdgMiniChatBar.width;
			string tuncStr = TruncateStringByLocaleLabel(str, limit);

			_miniChatTxt.color = colorRef.ToColor;
			_miniChatTxt.text = tuncStr;
			
			if (bNotice) {
				if (!bRetreive) SetNotice();
				ShowAvatar(false);
			}
			else {
				ShowAvatar(true);
				bool userAvatar = false;

				// A costume image "costume_a.png" gives the icon "costume_a_icon". The default
				// icon is used when the code is 0, the costume is unknown, or the atlas has no
				// such sprite.
				if (avatarCode != 0) {
					MsgShopCostume item = GameDataManager.instance.GetCostume(avatarCode);
					if (item != null) {
						string iconDefaultName;
						string imageDefaultName = item.imageName.Replace(".png", string.Empty);
						iconDefaultName = string.Format("{0}_icon", imageDefaultName);
						if (_miniChatIcon.atlas.GetSprite(iconDefaultName) != null) {
							_miniChatIcon.spriteName = iconDefaultName;
							userAvatar = true;
						}
					}
				}
				if (!userAvatar) {
					_miniChatIcon.spriteName = "avatar_0_icon";
				}
			}
		}
	}

	void ShowAvatar(bool bShow) {
		if (_miniChatIcon != null && _miniChatIcon.gameObject.activeSelf != bShow) {
			_miniChatIcon.gameObject.SetActive(bShow);
		}
	}
	/// <summary>
	/// Measures by writing each trial into the label itself, so the label keeps the last trial
	/// until the caller sets the final text. The string comes back unchanged when it fits with two
	/// font sizes to spare; otherwise it comes back cut, with "..." added.
	/// </summary>
	string TruncateStringByLocaleLabel(string orgStr, int limitWidth) {
		string retStr = string.Copy(orgStr);
		if (orgStr.Length > 0 && _miniChatTxt != null) {
			_miniChatTxt.text = orgStr;
			float fontSize = _miniChatTxt.fontSize;
			if (_miniChatTxt.printedSize.x + fontSize * 2 > _miniChatTxt.localSize.x) {
				// The first guess is one character per font size, at most the text's length. For
				// example, a width of 300 with font size 20 gives 15 characters.
				int num = Mathf.Min((int)(_miniChatTxt.localSize.x / fontSize), orgStr.Length);
				bool bFitted = false;
				bool bShrunk = false;

				do {
					retStr = orgStr.Substring(0, num);
					_miniChatTxt.text = retStr;

					float printedWidth = _miniChatTxt.printedSize.x;
					
					// The loop grows the cut while more than two font sizes are spare and shrinks
					// it while less than one is spare. It stops when the spare width is between
					// one and two font sizes, or at least one font size once it has shrunk.
					if (printedWidth + fontSize < _miniChatTxt.localSize.x ) {
						if (!bShrunk && printedWidth + (fontSize * 2)	 < _miniChatTxt.localSize.x ) {
							++num;
							continue;
						}
					} 
					
					if ( printedWidth + fontSize > _miniChatTxt.localSize.x) {
						--num;
						bShrunk = true;
					}
					else {
						bFitted = true;
					}
				} while (!bFitted);
				// The ellipsis is added after the fitted cut.
				retStr = (orgStr.Substring(0, num) + "...");
			}
		}
		return retStr;
	}

	/// <summary>
	/// Public switch that shows or hides the chat button and resizes the bar to match.
	/// </summary>
	public void EnableChat(bool bEnable) {
		ActiveChatBtn(bEnable);
	}

	void EnableChatBtn(bool bEnable = true) {
		if (_chatBtn != null && _chatBtn.isEnabled != bEnable) {
			_chatBtn.enabled = bEnable;
		}
	}

	/// <summary>
	/// With the button shown, the bar narrows by the button's width less one. Each position shift
	/// is half the change in width, applied before the widths are set, because it reads the old bar
	/// width. For example, with a width of 500 and a button of 80, the new width is 421. The bar
	/// moves by (int)(-39.5) = -39, and the icon and text child widgets move +39, so those children
	/// stay where they were on screen.
	/// </summary>
	void ActiveChatBtn(bool bActive) {
		if (_wdgMiniChat != null && _wdgMiniChatBar != null && _wdgChatBtn != null &&  _wdgChatBarBg != null &&
		    _wdgChatBarTxt  != null && _wdgChatIcon != null) {
			int orgWidth = _wdgMiniChat.width;
			int adjustWidth;
			Vector3 orgLocalPos;

			// The text widget is scaled, so its width is divided by its scale. With a scale of
			// 0.5, a width of 421 becomes 842.
			float ratio = 1.0f / _wdgChatBarTxt.transform.localScale.x;

			if (bActive) {
				adjustWidth = orgWidth - _wdgChatBtn.width + 1;
			} else {
				adjustWidth = orgWidth;
			}

			orgLocalPos = _wdgMiniChatBar.transform.localPosition;
			_wdgMiniChatBar.transform.localPosition = new Vector3(orgLocalPos.x + (int)((adjustWidth - _wdgMiniChatBar.width) / 2f), orgLocalPos.y, orgLocalPos.z);
			orgLocalPos = _wdgChatIcon.transform.localPosition;
			_wdgChatIcon.transform.localPosition = new Vector3(orgLocalPos.x + (int)((_wdgMiniChatBar.width - adjustWidth) / 2f), orgLocalPos.y, orgLocalPos.z);
			orgLocalPos = _wdgChatBarTxt.transform.localPosition;
			_wdgChatBarTxt.transform.localPosition = new Vector3(orgLocalPos.x + (int)((_wdgMiniChatBar.width - adjustWidth) / 2f), orgLocalPos.y, orgLocalPos.z);

			_wdgMiniChatBar.width = adjustWidth;
			_wdgChatBarBg.width = adjustWidth;
			_wdgChatBarTxt.width = (int)(adjustWidth * ratio + 0.5f);
			_wdgChatBtn.gameObject.SetActive(bActive);

			// Redraws the last line so it is cut again to the new width.
			RetreiveLastChat();
		}
	}
	
	void SetNotice() {
		// Cancelling first restarts the timer, so system messages that come one after another each
		// get the full hold.
		CancelInvoke("ReleaseNotice");
		Invoke("ReleaseNotice", _forceDispSysMsgDuration);
		_bDispNotice = true;
	}
	
	void ReleaseNotice() {
		_bDispNotice = false;
		RetreiveLastChat();
	}
	
	void RetreiveLastChat() {
		// An empty list leaves the bar as it is.
		int lastIndex = JJChatManager.Instance.ChatList.Count - 1;
		if (lastIndex > -1) {
			ChatItem ci = JJChatManager.Instance.ChatList[lastIndex];
			SetText(ci, true);
		}
	}

	void UpdateMiniBar() {
		if (_miniChatTxt != null) {
			// While the manager isn't alive, a status line is shown as a notice item. Notice items
			// don't start a hold, and they are skipped while a system message is held. Channel 0
			// counts as no connection.
			if (!JJChatManager.Instance.IsAlive) {
				string str;
				if (JJChatManager.Instance.User.currChannel == 0) {
					// no connect
					// "No Connection"
					str =  StringTable.ExistString("str.chat.msg.channel.noconnection") ? 
						StringTable.Get("str.chat.msg.channel.noconnection") : "No Connection";
				} else {
					// mini-chat text
					//"connecting to channel......";
					
					str =  StringTable.ExistString("str.chat.msg.channel.connect") ? 
						StringTable.Get("str.chat.msg.channel.connect") : "connecting to channel......";
				}
				NoticeChatItem nci = new NoticeChatItem(ChatItem.ChatItemType.NoticeChatItem, str);
				SetText(nci);
			} else {
				RetreiveLastChat();
			}
		}
	}
}
