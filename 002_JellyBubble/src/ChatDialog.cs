/*
 * Runs the chat window: it mirrors the chat manager's message list in an infinite table view,
 * sends typed messages and lets the player switch channels. Start wires the buttons and input
 * events, creates a hidden template cell used only for measuring row heights, copies the manager's
 * existing messages, then registers a handler on the manager. The manager then pushes enable,
 * disable, new-message and clear events through that handler. OnDestroy removes the handler only
 * if it still belongs to this dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using JellyBubble;

public class ChatDialog : MonoBehaviour
{
	/// <summary>
	/// Actions the chat manager passes to ChatDlgHandler; the switch in SetDelegate chooses the
	/// dialog's response from this value.
	/// </summary>
	public enum ChatDlgMassageHandlerType
	{
		DisableChat,
		EnableChat,
		SetMessage,
		Clear
	}

	/// <summary>
	/// Byte limit for the chat input; OnChangeChat truncates longer text to this many bytes using
	/// StringHelper.
	/// </summary>
	const int maxInputBytes = 200;
	public delegate void DialogDelegate();
	public DialogDelegate OnDisMiss;

	UIInput _inputChat;
	UIInput _inputChannel;
	UILabel _txtChannel;
	UIButton _btnSend;
	UIButton _btnChgCh;
	GameObject _popupAlert;

	// 현재 채팅 메세지 리스트
	List<ChatItem> _chatList;
	UIInfiniteTableView _chatListview;
	DialogChatItem _dynamicChatItem;
	/// <summary>
	/// Added to every measured cell height before the minimum of 11 is applied.
	/// </summary>
	const float _PADDING = 1f;

	void Awake()
	{
		// Sets the manager's AppName when the dialog wakes, before Start reads the manager's
		// channel or message state.
		if( !JJChatManager.Instance.AppName.Equals( "jellybubble" ) )
			JJChatManager.Instance.AppName = "jellybubble";

		// Created in Awake so that Init in Start and the manager handler can append to it.
		_chatList = new List<ChatItem>();
	}

	void Start()
	{
		this.SetBtnHandler( "wndTranslation/TopBar/BtnClose", "OnClose" );
		this.SetBtnHandler( "wndTranslation/TopBar/BtnChgCh", "OnBtnChangeChannel" );
		this.SetBtnHandler( "wndTranslation/BottomBar/BtnSend", "OnBtnSend" );

		_inputChat = this.transform.Find("wndTranslation/BottomBar/ChatInput").GetComponent<UIInput>();
		_inputChannel = this.transform.Find("wndTranslation/TopBar/InputCh").GetComponent<UIInput>();
		_txtChannel = this.transform.Find("wndTranslation/TopBar/InputCh/TxtCh").GetComponent<UILabel>();
        _btnSend = this.transform.Find("wndTranslation/BottomBar/BtnSend").GetComponent<UIButton>();
        _btnChgCh = this.transform.Find("wndTranslation/TopBar/BtnChgCh").GetComponent<UIButton>();
        _chatListview = this.transform.Find("wndTranslation/ChatArea/ScrollView").GetComponent<UIInfiniteTableView>();

        if (StringTable.ExistString("str.chat.button.change.channel"))
        {
            string strChnManage = StringTable.Get("str.chat.button.change.channel");
            transform.Find("wndTranslation/TopBar/BtnChgCh/Txt").GetComponent<UILabel>().text = strChnManage;
        }

        if (StringTable.ExistString("str.char.send"))
        {
            string strSend = StringTable.Get("str.char.send");
            transform.Find("wndTranslation/BottomBar/BtnSend/Txt").GetComponent<UILabel>().text = strSend;
        }

        if (StringTable.ExistString("str.chat.touch.to.chat"))
        {
            string strChat = StringTable.Get("str.chat.touch.to.chat");
            transform.Find("wndTranslation/BottomBar/ChatInput/Txt").GetComponent<UILabel>().text = strChat;
        }

        // Return submits, which fires onSubmit, so Enter sends the chat text or applies the typed
        // channel.
        _inputChannel.onReturnKey = UIInput.OnReturnKey.Submit;
		_inputChat.onReturnKey = UIInput.OnReturnKey.Submit;

        EventDelegate.Add(_inputChat.onSubmit, new EventDelegate(this, "OnBtnSend"));	
		EventDelegate.Add(_inputChat.onChange, new EventDelegate(this, "OnChangeChat"));
		EventDelegate.Add(_inputChat.onSelect, new EventDelegate(this, "OnSelectChat"));

        
        EventDelegate.Add(_inputChannel.onSubmit, new EventDelegate(this, "OnBtnChangeChannel"));
        EventDelegate.Add(_inputChannel.onSelect, new EventDelegate(this, "OnSelectChannel"));
        EventDelegate.Add(_inputChannel.onDeselect, new EventDelegate(this,"OnDeselectChannel"));
        EventDelegate.Add(_inputChannel.onChange, new EventDelegate(this,"OnChangeChannel"));
        

        // Inactive copy of the table's cell template. GetHeightForIndex fills it with a message to
        // measure a row's height before the table lays out real cells. OnDestroy destroys it.
        GameObject go = NGUITools.AddChild(this.gameObject, _chatListview.TemplatePrefab);
		_dynamicChatItem = go.GetComponent<DialogChatItem>();
		NGUITools.SetActive(go,false);

		// Init copies the messages the manager already holds before the handler is registered;
		// messages arriving later come through the SetMessage case.
		Init();

		SetDelegate();

		//폰트 변경
		if ( Application.systemLanguage != SystemLanguage.Korean && Application.systemLanguage != SystemLanguage.English)
		{
			Util.ChangeFont("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", transform); // 고정폰트로 대체
		}
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnClose();
        }
    }

    void SetDelegate()
	{
		// Assigning replaces any earlier handler, so only the most recently started dialog
		// receives manager events.
		JJChatManager.Instance.ChatDlgHandler  = (handleType, ci) =>
		{
			switch( handleType )
			{
				// Disable and enable both toggle the send button, then refresh the channel label
				// and the chat placeholder text.
				case ChatDlgMassageHandlerType.DisableChat:
				{
					if( _btnSend != null )
					{
						_btnSend.enabled = false;
						UpdateCurrentChannel();
						UpdateChat();
					}
				}
				break;
				
				case ChatDlgMassageHandlerType.EnableChat:
				{
					if( _btnSend != null )
					{
						_btnSend.enabled = true;
						UpdateCurrentChannel();
						UpdateChat();
					}
				}
				break;
				
				case ChatDlgMassageHandlerType.SetMessage:
				{
					if( ci != null )
					{
						AddItem( ci );
					}
				}
				break;
				
				
				case ChatDlgMassageHandlerType.Clear:
				{
					// Drops the local copy, then Init reloads from whatever list the manager now
					// holds and rebuilds the view.
					_chatList.Clear();
					Init();
				}
				break;
			}
		};
	}

	/// <summary>
	/// Appends without clearing, so calling it twice without clearing first would list every
	/// message twice; the Clear case empties _chatList before calling it.
	/// </summary>
	public void Init()
	{
		List<ChatItem> chatItems = JJChatManager.Instance.ChatList;
		foreach(ChatItem item in chatItems)
			_chatList.Add( item );

		UpdateCurrentChannel();
		RefreshList( _chatList );
	}

	void OnDestroy()
	{
		// The Target check leaves the handler alone when a newer dialog has already replaced it.
		if( JJChatManager.isAlive && JJChatManager.Instance.ChatDlgHandler != null && JJChatManager.Instance.ChatDlgHandler.Target == (object)this )
			JJChatManager.Instance.ChatDlgHandler = null;

		if( _dynamicChatItem != null && _dynamicChatItem.gameObject != null )
			Destroy( _dynamicChatItem.gameObject );
	}

	void RefreshList( List<ChatItem> chatItems )
	{
		// The table receives the row count, a callback that fills a cell, and a callback that
		// returns a row height. Both callbacks ignore indices outside the list: the fill returns
		// early and the height is 0. The fill also resizes the widget with the same formula used
		// by GetHeightForCell, so the widget's size matches the measured height.
		_chatListview.Init( chatItems.Count, 
		                  (cellItem, index) => 
		                  {
							GameObject go = cellItem.Target.gameObject; 
							if(index >= chatItems.Count || index < 0)
								return;
							DialogChatItem item = go.GetComponent<DialogChatItem>();
							item.RefreshItem( chatItems[ index ], _chatListview.CellHeight );

							//동적으로 셀의 사이즈가 변경할 때 크기를 계산하려면...
							UIWidget widget = item.GetComponent<UIWidget>();
							widget.SetDimensions( widget.width, (int)GetHeightForCell( item ) );
						},
						(index) =>
						{
							if(index >= chatItems.Count || index < 0)
								return 0f;
							return GetHeightForIndex( index, chatItems[index] );
						});

		_chatListview.ResetPosition();

		if(_chatListview.SpringPanelStrength > 0f)
			_chatListview.SpringPanelStrength = 0f;
	}

	/// <summary>
	/// Measures by filling the hidden template cell, so no visible cell is disturbed.
	/// </summary>
	float GetHeightForIndex( int index, ChatItem item )
	{
		_dynamicChatItem.RefreshItem( item, _chatListview.CellHeight );
		return GetHeightForCell( _dynamicChatItem );
	}

	float GetHeightForCell( DialogChatItem item )
	{
		// Example: GetHeight 8 plus padding gives 9, which is raised to 11; GetHeight 20 gives 21.
		return Math.Max( item.GetHeight() + _PADDING, 11f );
	}

	void AddItem( ChatItem ci )
	{
		_chatList.Add( ci );

		// A null cell means the view has reached its limit. The view then only jumps to the end
		// with ScrollToEnd(false). Otherwise the new cell is filled, sized and scrolled to with
		// ScrollToEnd(true).
		UIInfiniteTableCellItem cell = _chatListview.AddItemBack();

		// limit reach
		if( cell == null )
			_chatListview.ScrollToEnd( false );
		else
		{
			DialogChatItem item = cell.Target.GetComponent<DialogChatItem>();
			item.RefreshItem( ci, _chatListview.CellHeight );

			UIWidget widget = item.GetComponent<UIWidget>();
			widget.SetDimensions( widget.width, (int)GetHeightForCell( item ) );

			_chatListview.ScrollToEnd( true );
		}

		// Once an add brings the count to 50, the oldest entry is removed from both the list and
		// the view. After the cap is reached, the count settles at 49 after each add.
		if( _chatList.Count >= 50 )
		{
			_chatList.RemoveAt( 0 );
			_chatListview.RemoveFirstDynamicItem();
		}
	}

	public void OnClose()
	{
		if( OnDisMiss != null )
			OnDisMiss();
	}

	/// <summary>
	/// Input that is not a number or lies outside 1..MaxChannel opens an alert and ends the method.
	/// Entering the current channel only clears the field; any other valid channel calls MoveRoom.
	/// An empty field is selected again instead.
	/// </summary>
	public void OnBtnChangeChannel()
	{
		if( _inputChannel != null )
		{
			int channel = 0;

			_inputChannel.LoadValue();
			if( !string.IsNullOrEmpty( _inputChannel.value ) )
			{
				bool convert = int.TryParse( _inputChannel.value, out channel );
				if( convert == false || channel < 1 || channel > JJChatManager.Instance.MaxChannel )
				{
					// Only one alert is kept; a previous one is destroyed before a new one opens.
					if( _popupAlert )
						GameObject.Destroy( _popupAlert );

               
						string strMsgOver1 = "Channel is full or\nunavailable to connect" ;
						// English defaults are used when the string table lacks the key. With
						// MaxChannel 30 this reads "(Available to connect : 1~30)".
						string strMsgOver2 = string.Format("(Available to connect : 1~{0})", JJChatManager.Instance.MaxChannel);

						if(StringTable.ExistString("str.chat.msg.channel.failed.bound.main"))
							strMsgOver1 = StringTable.Get("str.chat.msg.channel.failed.bound.main");

						if(StringTable.ExistString("str.chat.msg.channel.failed.bound.sub"))
							strMsgOver2 = string.Format(StringTable.Get("str.chat.msg.channel.failed.bound.sub"), JJChatManager.Instance.MaxChannel);
                    

                    _popupAlert = Util.ShowPopupAlert( strMsgOver1, strMsgOver2 );
					// Dismissing the alert clears the invalid channel text.
					_popupAlert.GetComponent<DialogPopupAlert>().OnDisMiss = delegate()
					{
						_inputChannel.value = string.Empty;
						_inputChannel.SaveValue();
					};
					return;
				}

				if( JJChatManager.Instance.User.currChannel != channel )
					JJChatManager.Instance.MoveRoom( channel );
				else
				{
					_inputChannel.value = string.Empty;
					_inputChannel.SaveValue();
				}

				_inputChannel.RemoveFocus();
			}
			else
				_inputChannel.isSelected = true;
		}
	}

	public void OnSelectChannel()
	{
		if( _inputChannel != null )
		{
            _inputChannel.LoadValue();
            if (string.IsNullOrEmpty(_inputChannel.value))
            {
                string strMsgSelect = string.Format("Enter between 1~{0}", JJChatManager.Instance.MaxChannel);

                if (StringTable.ExistString("str.chat.msg.channel.select"))
                    strMsgSelect = string.Format(StringTable.Get("str.chat.msg.channel.select"), JJChatManager.Instance.MaxChannel);

                // While the field is empty there is no character limit and the hint shows the
                // valid range. OnChangeChannel sets the limit once text is typed.
                _inputChannel.characterLimit = 0;
                _inputChannel.defaultText = strMsgSelect;
                _inputChannel.SaveValue();
            }

			_inputChannel.SaveValue();
		}
	}

	public void OnDeselectChannel()
	{
		// Passes false so text the player typed stays in the field while the hint is refreshed.
		UpdateCurrentChannel( false );
	}

	public void OnChangeChannel()
	{
		if( _inputChannel != null && _btnChgCh.isEnabled && _txtChannel != null )
		{
			_inputChannel.LoadValue();
			if( !string.IsNullOrEmpty( _inputChannel.value ) )
				_inputChannel.characterLimit = JJChatManager.Instance.MaxChannel.ToString().Length;

			_inputChannel.SaveValue();
		}
	}

	public void OnChangeChat()
	{
		if( _inputChat != null )
		{
			_inputChat.LoadValue();
			// Length is checked in bytes as StringHelper counts them, and the text is cut back to
			// 200.
			if( !string.IsNullOrEmpty( _inputChat.value ) && StringHelper.GetStringLength( _inputChat.value ) > maxInputBytes )
			{
				string trunced = StringHelper.TruncStringByByte( _inputChat.value, maxInputBytes );
				_inputChat.value = trunced;
				_inputChat.SaveValue();
			}

			_inputChannel.SaveValue();
		}
	}

	public void OnSelectChat()
	{
		UpdateCurrentChannel();
		// Selecting the chat field refreshes the channel hint and asks the manager to verify the
		// connection.
		JJChatManager.Instance.VerifyingConnection();
	}

	public void OnBtnSend()
	{
		// Sends only while the send button is enabled. The field is cleared after the text is
		// handed to the manager.
		if( _inputChat != null && _btnSend.isEnabled )
		{
			_inputChat.LoadValue();
			JJChatManager.Instance.SendInstantMessage( _inputChat.value );
			_inputChat.value = string.Empty;
			_inputChat.SaveValue();
		}
	}

	void UpdateCurrentChannel( bool bResetValue = true )
	{
		if( _inputChannel != null && _txtChannel != null )
		{
			string currStr;

            // Channel 0 means not connected. Any other channel is shown as, for example, "Channel
            // 3" for channel 3, or by the string table's format.
            if (JJChatManager.Instance.User.currChannel == 0)
            {
                currStr = "No Connection";
                if (StringTable.ExistString("str.chat.msg.channel.noconnection"))
                    currStr = StringTable.Get("str.chat.msg.channel.noconnection");

            }
            else
            {
                currStr = string.Format("Channel {0}", JJChatManager.Instance.User.currChannel);
                if (StringTable.ExistString("str.chat.msg.channel.info"))
                    currStr = string.Format(StringTable.Get("str.chat.msg.channel.info"), JJChatManager.Instance.User.currChannel);
            }

			// Clears typed text by default; OnDeselectChannel passes false to keep it.
			if( bResetValue )
				_inputChannel.value = string.Empty;

			_inputChannel.defaultText = currStr;
			_inputChannel.SaveValue();
		}
	}

    void UpdateChat()
	{
		if( _inputChat != null )
		{
			// Chooses the placeholder text from the connection state. When the manager is alive
			// with a channel, it prompts to send; when alive on channel 0 it stays empty. When the
			// manager is not alive, channel 0 prompts to connect and any other channel shows
			// "connecting". Typed text is always cleared.
			string currStr = string.Empty;
			
			if( JJChatManager.Instance.IsAlive )
			{
                if (JJChatManager.Instance.User.currChannel != 0)
                {
                    currStr = "Tap to send message";
                    if (StringTable.ExistString("str.chat.touch.to.chat"))
                        currStr = StringTable.Get("str.chat.touch.to.chat");
                }
            }
			else
			{
				if( JJChatManager.Instance.User.currChannel == 0 )
                {
                    currStr = "touch to connect";
                    if (StringTable.ExistString("str.chat.noconnection"))
                        currStr = StringTable.Get("str.chat.noconnection");
                }

				else
                {
                    currStr = "connecting to channel......";
                    if (StringTable.ExistString("str.chat.msg.channel.connect"))
                        currStr = StringTable.Get("str.chat.msg.channel.connect");
                }
			}

			_inputChat.value = string.Empty;
			_inputChat.defaultText = currStr;
			_inputChat.SaveValue();
		}
	}
}
