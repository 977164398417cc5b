/*
 * Acts as the scene-level coordinator for the lobby, avatar shop, gold shop, quiz main and quiz
 * game panels, all found as components on the UI root in Start. Each panel reports user actions
 * through its own delegate, which this class wires in Set*UIDelegate and turns either into a
 * direct call on another panel or into an Action raised on OnLobbySceneUIActionCommand for the
 * outer listener to perform the actual screen change. Escape-key handling in Update follows the
 * same mapping, but is ignored while any dialog pushed on UserDataManager or the chat dialog is
 * open. Chat setup, lobby item spawning and hit-testing, and swipe forwarding to whichever shop is
 * active are also handled here, sharing the UI camera and the scratch position and rectangles
 * created in Awake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JellyBubble;
using Protocol;
using SSUnityGameLib;

public class LobbySceneUI : MonoBehaviour
{
	/// <summary>
	/// Despite its name, this 0.3 value is used as the dimmed client-area alpha while chat is open
	/// and as the lowered quiz BGM volume while the quit-quiz confirmation is shown.
	/// </summary>
	const float BGM_VOLUME  = 0.3f;
	
	Camera				_uiCam				= null;
	ChatMiniBar			_chatBar			= null;
	ChatDialog			_chatDlg			= null;
	GameObject			_chatPopup			= null;
	/// <summary>
	/// Parent passed to every MapItem.Set call in this class; its Object is bound to
	/// "ClientArea/Lobby" in Start.
	/// </summary>
	BaseObject			_clientArea			= null;
	/// <summary>
	/// Root under which Util measures dialog depth in GetDialogDepth and GetMaxDialogDepth.
	/// </summary>
	GameObject			_dialogRoot			= null;
	LobbyUI				_lobbyUI			= null;
	AvatarShopUI		_avatarShopUI		= null;
	GoldShopUI			_goldShopUI			= null;
	QuizMainUI			_quizMainUI			= null;
	QuizGameUI			_quizGameUI			= null;
	
	/// <summary>
	/// Jetpack distances in meters, indexed by the subIndex argument of CreateLobbyItem, so a
	/// subIndex there must lie in 0..3.
	/// </summary>
	uint[]	_JETPACK_METERS = new uint[]{500, 1000, 3000, 5000};
	
	/// <summary>
	/// Two rectangles reused by HittestLobbyItem: index 0 is the click area, index 1 the item under
	/// test.
	/// </summary>
	Rectanglef[]		_tmpRect			= null;
	/// <summary>
	/// Scratch position filled by CreateLobbyItem, CoCreateInventoryItem and DropLobbyItem before
	/// use.
	/// </summary>
	Vector3f			_tmpPos				= null;
	/// <summary>
	/// Handed back to the avatar and gold shops when they request GetClientRect; Reset sets it to
	/// null.
	/// </summary>
	Rectanglef			_rectClient			= null;
		
	public Rectanglef RectClient { get { return _rectClient; } set { _rectClient = value; } }
	
	public delegate void LobbySceneUIActionCommand( Action act );
	/// <summary>
	/// Single listener that performs the scene-level transitions; every Change*, LoadGame and
	/// similar method does nothing when it is null.
	/// </summary>
	public LobbySceneUIActionCommand	OnLobbySceneUIActionCommand	= null;
	/// <summary>
	/// Commands raised to OnLobbySceneUIActionCommand; the receiver decides what each one does.
	/// </summary>
	public enum Action
	{
		LoadGame					,
		Accomplish					,
		ChangeAvatarShop			,
		ChangeLobby					,
		ChangeGoldShop				,
		ChangeLobbyToQuizMain		,
		CheckQuizTime				,
		ChangeQuizMainToLobby		,
		ClickQuizStart				,
		ChangeQuizGame				,
		ChangeQuizGameToQuizMain	,
		FadeInQuizGameResult		,
	}
	
	// Use this for initialization
	void Awake () 
	{
		// Created in Awake so the objects exist before Start or any public call from other scripts
		// that may run earlier than Start.
		_clientArea		= new BaseObject();
		_tmpPos			= new Vector3f();
		_tmpRect		= new Rectanglef[]{ new Rectanglef(), new Rectanglef() };
	}
	
	void Start ()
	{
		// Each lookup assumes the named object exists; a null from GameObject.Find makes the
		// chained GetComponent or transform access throw.
		_uiCam				= GameObject.Find( "UI Root/Camera" ).GetComponent<Camera>();
		_dialogRoot			= GameObject.Find( "UI Root/Dialog Root" );
		_chatBar			= GameObject.Find( "TopBar/ChatControl" ).GetComponent<ChatMiniBar>();
		_chatDlg			= GameObject.Find ("UI Root").transform.Find( "TopBar/ChatDlg" ).gameObject.GetComponent<ChatDialog>();
        _clientArea.Object	= GameObject.Find( "ClientArea/Lobby" );
		_lobbyUI			= GameObject.Find ("UI Root").GetComponent<LobbyUI>();
		_avatarShopUI		= GameObject.Find ("UI Root").GetComponent<AvatarShopUI>();
		_goldShopUI			= GameObject.Find ("UI Root").GetComponent<GoldShopUI>();
		_quizMainUI			= GameObject.Find ("UI Root").GetComponent<QuizMainUI>();
		_quizGameUI			= GameObject.Find ("UI Root").GetComponent<QuizGameUI>();
		
		// The chat button on the top bar sends "OnBtnChat" to this component.
		this.SetBtnHandler( "TopBar/ChatControl/BtnChat", "OnBtnChat" );

		// The delegates must be set after the panel fields above are filled, because each one
		// dereferences its panel.
		SetLobbyUIDelegate();
		SetAvatarShopUIDelegate();
		SetGoldShopUIDelegate();
		SetQuizMainUIDelegate();
		SetQuizGameUIDelegate();
		
		if( _chatDlg != null ) {
			// Closing the chat dialog swaps back to the mini bar and restores full client-area
			// alpha on the first active view in order lobby, avatar shop, gold shop, quiz game;
			// ShowChatDialog performs the reverse.
			_chatDlg.OnDisMiss = ()=>{
				_chatDlg.gameObject.SetActive( false );
				if( _chatBar.gameObject.activeSelf == false ) {
					_chatBar.gameObject.SetActive( true );
				}
				
				if( _lobbyUI.IsActiveLobby() ) {
					_lobbyUI.SetClientAreaAlpha( 1.0f );
				} else if( _avatarShopUI.IsActiveAvatarShop() ) {
					_avatarShopUI.SetClientAreaAlpha( 1.0f );
				} else if( _goldShopUI.IsActiveGoldShop() ) {
					_goldShopUI.SetClientAreaAlpha( 1.0f );
				} else if( _quizGameUI.IsActiveQuizGame() ) {
					_quizGameUI.SetClientAreaAlpha( 1.0f );
				}
			};
		}
		
		// Runs after the panel fields are filled because it calls SetUIPosition on the lobby and
		// both shops.
		SetUIPosition();
		
		// Started by name, so it can also be stopped by the string "InitLate".
		StartCoroutine("InitLate");
		
		// Languages other than Korean and English switch labels using the named bitmap font to the
		// CJK fallback font under this transform.
		if( Application.systemLanguage != SystemLanguage.Korean && Application.systemLanguage != SystemLanguage.English ) {
			Util.ChangeFont( "BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", this.transform );
		}
	}
	
	/// <summary>
	/// Exit prompt offering a review: the left button marks the review as handled and opens the
	/// store page for the app ID, the center quits, and any button pops the dialog from
	/// UserDataManager.
	/// </summary>
	void ShowReviewExitDlg()
	{
		// Each string falls back to a built-in English text when the string table has no entry for
		// the key.
		string strMsg = StringTable.ExistString("str.msg.review") ? StringTable.Get("str.msg.review") : "Are you post the review to store?";
		string strBtnLeft = StringTable.ExistString("str.btn.write.review") ? StringTable.Get("str.btn.write.review") : "Review";
		string strBtnCenter = StringTable.ExistString("str.btn.exit.game") ? StringTable.Get("str.btn.exit.game") : "Exit Game";
		string strBtnRight = StringTable.ExistString("str.msg.close") ? StringTable.Get("str.msg.close") : "Cancel";
		GameObject dlgObj = Util.ShowThreeBtnDialog("UI/DIalog_confirmThreeBtns", strMsg, strBtnLeft, strBtnCenter, strBtnRight);
		if( dlgObj != null ) {
			Dialog_confirmThreeBtns dlg = dlgObj.GetComponent<Dialog_confirmThreeBtns>();
			// Pushing the dialog makes IsShowDialog true, which blocks further Escape handling in
			// Update until the dismiss handler pops it.
			UserDataManager.instance.PushDialog( dlgObj );
			if( dlg != null ) {
				dlg.OnDisMiss = (string btnName)=>{
					if( btnName.Equals( "BtnLeft" ) ) {
						UserDataManager.instance.CheckWriteReview();
						Application.OpenURL(string.Format("market://details?id={0}", Constants.AppSetting.AppID));
					} else if( btnName.Equals( "BtnCenter" ) ) {
						Application.Quit();			
					}
					
					UserDataManager.instance.PopDialog();
				};
			}
		}
	}
	
	/// <summary>
	/// Plain exit confirmation: confirming quits the application, and either choice pops the dialog
	/// pushed below.
	/// </summary>
	void ShowCommonExitDlg()
	{
		string strMsg = StringTable.ExistString("str.msg.exit") ? StringTable.Get("str.msg.exit") : "Are you sure to exit the game?";
		string strOk = StringTable.ExistString("str.ok") ? StringTable.Get("str.ok") : "Ok";
		string strCancel = StringTable.ExistString("str.cancel") ? StringTable.Get("str.cancel") : "Cancel";
		GameObject dlgObj = Util.ShowDialog("UI/Dialog_confirm", strMsg, strOk, strCancel );
		if( dlgObj != null ) {
			Dialog dlg = dlgObj.GetComponent<Dialog>();
			UserDataManager.instance.PushDialog( dlgObj );
			if( dlg != null ) {
				dlg.OnDisMiss = (bool confirmed)=>{
					if( confirmed ) {
						Application.Quit();				
					}					
					UserDataManager.instance.PopDialog();
				};
			}
		}		
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Escape is mapped to a back step for whichever view is active, checked in the order
		// lobby, avatar shop, gold shop, quiz main, quiz game; only the first match is handled.
		if( Input.GetKeyDown( KeyCode.Escape )) {
			// Any open dialog or the visible chat dialog swallows the key so a dialog already on
			// screen is not stacked with another.
			if( UserDataManager.instance.IsShowDialog() || ( _chatDlg != null && _chatDlg.gameObject.activeSelf == true ) ) {
				return;
			}
			
			if( _lobbyUI != null && _lobbyUI.IsActiveLobby() ) {
				if( SoundManager.instance != null ) {
					SoundManager.instance.PlayFx( JellyBubble.FX.Button, true );
				}
				
				// On the lobby, Escape asks to exit, choosing the review variant when
				// UserDataManager says the review prompt is due.
				if( UserDataManager.instance.IsProperToShowReviewExitDlg() ) {
					ShowReviewExitDlg();
				} else {
					ShowCommonExitDlg();
				}
			} else if( _avatarShopUI != null && _avatarShopUI.IsActiveAvatarShop() ) {
				if( SoundManager.instance != null ) {
					SoundManager.instance.PlayFx( JellyBubble.FX.Button, true );
				}
				
				// Back from the avatar shop goes to the lobby; back from the gold shop goes to the
				// avatar shop.
				ChangeLobby();
			} else if( _goldShopUI != null && _goldShopUI.IsActiveGoldShop() ) {
				if( SoundManager.instance != null ) {
					SoundManager.instance.PlayFx( JellyBubble.FX.Button, true );
				}
				
				ChangeAvatarShop();
			} else if( _quizMainUI != null && _quizMainUI.IsActiveQuizMain() ) {
				if( SoundManager.instance != null ) {
					SoundManager.instance.PlayFx( JellyBubble.FX.Button, true );
				}
				
				// The start and back flags keep repeated Escape presses from raising the
				// transition again while one is already underway.
				if( !_quizMainUI.IsOnStart() && !_quizMainUI.IsOnBack() ) {
					ChangeQuizMainToLobby();
					_quizMainUI.SetOnBack();
				}
			} else if( _quizGameUI != null && _quizGameUI.IsActiveQuizGame() ) {
				if( SoundManager.instance != null ) {
					SoundManager.instance.PlayFx( JellyBubble.FX.Button, true );
				}
				// SetOnBack stays set until ResetOnBack runs in the confirmation dialog's dismiss
				// handler inside ChangeQuizGameToQuizMain, so only one back request is handled at
				// a time.
				if( !_quizGameUI.IsOnBack() ) {
					ChangeQuizGameToQuizMain();
					_quizGameUI.SetOnBack();
				}
			}
		}
	}
	#region Lobby
	void SetLobbyUIDelegate()
	{
		// Routes lobby panel actions; bEnable is only read for EnableChat.
		_lobbyUI.OnLobbyUIActionCommand = (LobbyUI.Action act, bool bEnable )=>
		{
			if( act == LobbyUI.Action.Play ) {
				LoadGame();
			}
			else if( act == LobbyUI.Action.Accomplish ) {
				Accomplish();
			}
			else if( act == LobbyUI.Action.ChangeAvatarShop ) {
				ChangeAvatarShop();
			}
			else if( act == LobbyUI.Action.ChangeQuizMain ) {
				ChangeLobbyToQuizMain();
			}
			else if( act == LobbyUI.Action.EnableChat ) {
				this.EnableChat( bEnable );
			}
		};
	}
	#endregion
	
	#region AvatarShop
	void SetAvatarShopUIDelegate()
	{
		// The rect parameter is by ref so GetClientRect can hand back RectClient to the shop;
		// other actions leave it untouched.
		_avatarShopUI.OnAvatarShopUIActionCommand = (AvatarShopUI.Action act, ref Rectanglef rect )=>
		{
			if( act == AvatarShopUI.Action.ChangeLobby ) {
				ChangeLobby();
			}
			else if( act == AvatarShopUI.Action.ChangeGoldShop ) {
				ChangeGoldShop();
			}
			else if( act == AvatarShopUI.Action.GetClientRect ) {
				rect = this.RectClient;
			}
			else if( act == AvatarShopUI.Action.UpdateUI ) {
				UpdateUI();
			}
		};
	}
	#endregion
	#region GoldShop
	void SetGoldShopUIDelegate()
	{
		_goldShopUI.OnGoldShopUIActionCommand = (GoldShopUI.Action act, ref Rectanglef rect )=>
		{
			if ( act == GoldShopUI.Action.ChangeAvatarShop ) {
				ChangeAvatarShop();
			}
			else if( act == GoldShopUI.Action.GetClientRect ) {
				rect = this.RectClient;
			}
			else if( act == GoldShopUI.Action.UpdateUI ) {
				UpdateUI();
			}
		};
	}
	#endregion
	#region QuizMain
	void SetQuizMainUIDelegate()
	{
		// Quiz main actions map one to one onto the private helpers below, except DeactiveLobby,
		// which hides the lobby panel directly.
		_quizMainUI.OnQuizMainUIActionCommand = ( QuizMainUI.Action act )=>
		{
			if( act == QuizMainUI.Action.CheckQuizTime ) {
				CheckQuizTime();
			}
			else if( act == QuizMainUI.Action.ChangeQuizMainToLobby ) {
				ChangeQuizMainToLobby();
			}
			else if( act == QuizMainUI.Action.ClickQuizStart ) {
				ClickQuizStart();
			}
			else if( act == QuizMainUI.Action.UpdateUI ) {
				UpdateUI();
			}
			else if( act == QuizMainUI.Action.DeactiveLobby ) {
				DeactiveLobby();
			}
		};
	}
	#endregion
	#region QuizGame
	void SetQuizGameUIDelegate()
	{
		_quizGameUI.OnGameUIActionCommand = ( QuizGameUI.Action act )=>
		{
			if( act == QuizGameUI.Action.ChangeQuizGameToQuizMain ) {
				ChangeQuizGameToQuizMain();
			}
			else if( act == QuizGameUI.Action.UpdateUI ) {
				UpdateUI();
			}
			else if( act == QuizGameUI.Action.FadeInResult ) {
				FadeInQuizGameResult();
			}
		};
	}
	#endregion	
	
	/// <summary>
	/// Positions the lobby and both shop panels using the scene's "Main Camera" and the UI camera;
	/// the quiz game is positioned separately through the public SetUIPosition overload.
	/// </summary>
	void SetUIPosition()
	{
		GameObject mainCamObj = GameObject.Find( "Main Camera" );
		Camera mainCam = mainCamObj.GetComponent<Camera>();
		
		_lobbyUI.SetUIPosition( mainCam, _uiCam );
		_avatarShopUI.SetUIPosition( mainCam, _uiCam );
		_goldShopUI.SetUIPosition( mainCam, _uiCam );
	}
	
	void EvaluateUIPosition()
	{
	}

	/// <summary>
	/// Opens chat, first asking for a nickname when the chat user still has id 0 after the refresh
	/// below.
	/// </summary>
	void OnBtnChat()
	{		
		if( UserDataManager.instance.IsShowDialog() ) {
			return;
		}
		UpdateChatUserInfo();
		
		if( SoundManager.instance != null ) {
			SoundManager.instance.PlayFx( FX.Button, true );
		}
		// An existing nickname popup is destroyed before a new one is shown so only one stays
		// open.
		if( JJChatManager.Instance.User.userId == 0 ) {
			if( _chatPopup ) {
				GameObject.Destroy( _chatPopup );
			}
			
			// Converts the chat bar position to world space and then into the UI camera's local
			// space so the popup can be placed at the bar's height.
			Vector3 vecBtnChat = _chatBar.transform.localToWorldMatrix.MultiplyPoint( _chatBar.transform.localPosition );
			Vector3 vecBtnChatPosConvCam = _uiCam.transform.worldToLocalMatrix.MultiplyPoint( vecBtnChat );
			_chatPopup = Util.ShowChatPopupNick( vecBtnChatPosConvCam.y );
			
			UserDataManager.instance.PushDialog( _chatPopup );
			
			// After a name is entered it is applied to both the chat manager and the local user,
			// the popup is popped, and chat opens.
			_chatPopup.GetComponent<DialogPopupNick>().OnDisMiss = (string name)=>{
				JJChatManager.Instance.ResetUserName( name );
				UserDataManager.instance.user.name = name;
				UserDataManager.instance.PopDialog();
				StartCoroutine( ShowChatDialog() );
			};
		} else {
			StartCoroutine( ShowChatDialog() );
		}
	}
	
	/// <summary>
	/// When a chat name can be obtained and its id differs from the current chat user, the user is
	/// replaced; otherwise only the grade is refreshed.
	/// </summary>
	void UpdateChatUserInfo()
	{
		string userName = string.Empty;
		int userId = 0;
		int userGrade = GetUserGradeToChat();
		
		if( UserDataManager.instance.GetUserNameToChat( out userName, out userId ) && JJChatManager.Instance.User.userId != userId ) {
			JJChatManager.Instance.User.Set( userName, userId, userGrade );
			JJChatManager.Instance.UpdateUserName( userName );
			
			// An id of 0 is replaced by the hash of the user name so the chat user gets a non-zero
			// id in most cases.
			if( JJChatManager.Instance.User.userId == 0 ) {
				JJChatManager.Instance.User.userId = JJChatManager.Instance.User.userName.GetHashCode();
			}
		}else{
			JJChatManager.Instance.User.userGrade = userGrade;
		}
	}
	
	/// <summary>
	/// Maps MaxScore to a chat grade from 0 to 5, or -1 when no band matches. Band g covers
	/// [threshold of g-1, threshold of g), where threshold g is setting "user_grade_g" or g*10000
	/// when absent, and band 1 starts at 0. With defaults, MaxScore 23000 falls in grade 3's band
	/// [20000, 30000), giving 2; 50000 or more matches no band and is caught by the maxLimit check,
	/// giving 5.
	/// </summary>
	int GetUserGradeToChat()
	{
		int grade, down, up, result;
		string tmp = "user_grade_" + 5.ToString();
		MsgSetting msg = GameDataManager.GetSetting( tmp );
		// The top limit is read from the grade-5 threshold, so scores at or above it get grade 5
		// after the loop finds no band.
		int maxLimit = msg != null ? msg.v_int : 50000;
		down = 0;
		result = -1;
		for( grade=1; grade<=5; grade++ ) {
			tmp = "user_grade_" + grade.ToString();
			MsgSetting msg2 = GameDataManager.GetSetting( tmp );
			up = msg2 != null ? msg2.v_int : grade*10000;
			
			if( UserDataManager.instance.MaxScore >= down && UserDataManager.instance.MaxScore < up ) {
				result = grade - 1;
				break;
			}
			down = up;
		}
		
		if( result < 0 && UserDataManager.instance.MaxScore >= maxLimit ) {
			result = 5;
		}
		return result;
	}
	
	/// <summary>
	/// Disabling closes an open chat dialog before the mini bar is disabled; enabling only touches
	/// the mini bar.
	/// </summary>
	void EnableChat( bool bEnable )
	{
		if( bEnable == false ) {
			if( _chatDlg != null && _chatDlg.gameObject.activeSelf == true ) {
				_chatDlg.OnClose();
			}
		}

		if( _chatBar != null ) {
			_chatBar.EnableChat( bEnable );
		}
	}
	
	/// <summary>
	/// The one-frame waits before and after UpdateChat let the chat settings and connection call
	/// settle before the dialog is shown.
	/// </summary>
	IEnumerator ShowChatDialog()
	{
		yield return null;	
		UpdateChat();
		yield return null;
		// Opening hides the mini bar and dims the active view's client area to 0.3, mirroring the
		// dialog's OnDisMiss handler set in Start.
		if( _chatDlg.gameObject.activeSelf == false ) {
			if( _chatBar.gameObject.activeSelf == true ) {
				_chatBar.gameObject.SetActive( false );
			}

			_chatDlg.gameObject.SetActive( true );
			
			if( _lobbyUI.IsActiveLobby() ) {
				_lobbyUI.SetClientAreaAlpha( BGM_VOLUME );
			} else if( _avatarShopUI.IsActiveAvatarShop() ) {
				_avatarShopUI.SetClientAreaAlpha( BGM_VOLUME );
			} else if( _goldShopUI.IsActiveGoldShop() ) {
				_goldShopUI.SetClientAreaAlpha( BGM_VOLUME );
			} else if( _quizGameUI.IsActiveQuizGame() ) {
				_quizGameUI.SetClientAreaAlpha( BGM_VOLUME );
			}
		}
	}
	
	/// <summary>
	/// Briefly activating the chat dialog for one frame lets Unity initialize its components once
	/// before it is hidden again.
	/// </summary>
	IEnumerator InitLate()
	{
		bool bDone = false;
		
		_chatDlg.gameObject.SetActive( true );
		yield return null;
		_chatDlg.gameObject.SetActive( false );
		
		// Polls each frame until the lobby and both shops report ready; ActiveLobby runs on every
		// pass where the lobby is ready, so it can run more than once before the loop exits.
		do {
			if( _lobbyUI.IsReady() ) {
				ActiveLobby();				
			}
			
			if( _avatarShopUI.IsReady() ) {
			
			}
		
			if( _goldShopUI.IsReady() ) {
			
			}
			
			bDone = _lobbyUI.IsReady()
					&& _avatarShopUI.IsReady()
					&& _goldShopUI.IsReady()
					;
			
			yield return null;
		} while( !bDone );
	}
	
	/// <summary>
	/// Applies chat settings from GameDataManager to JJChatManager, connects if needed, and
	/// refreshes the chat user.
	/// </summary>
	public void UpdateChat()
	{
		if( !JJChatManager.Instance.AppName.Equals( "jellybubble" ) ) {
			JJChatManager.Instance.AppName = "jellybubble";
		}
		
		// Chinese uses the "china" domain and other non-Korean languages use "others"; for Korean
		// the domain is left as it was.
		if( Application.systemLanguage == SystemLanguage.Chinese ) {
			JJChatManager.Instance.DomainName = "china";
		} else if( Application.systemLanguage != SystemLanguage.Korean ) {
			JJChatManager.Instance.DomainName = "others";
		}
		
		// Fallbacks when the settings are absent: 100 users per channel and 9999 channels.
		int maxUserInChannel = 100;		
		int maxChannel = 9999;
		if( GameDataManager.GetSetting( "chat_max_user_in_channel" ) != null ) {
			maxUserInChannel = GameDataManager.GetSetting( "chat_max_user_in_channel" ).v_int;
		}
		
		if( GameDataManager.GetSetting( "chat_max_channel" ) != null ) {
			maxChannel = GameDataManager.GetSetting( "chat_max_channel" ).v_int;
		}
		
		if( GameDataManager.GetSetting( "chat_force_display_system_message" ) != null ) {
			GameObject chatCtrlObj = GameObject.Find( "TopBar/ChatControl" );
			if( chatCtrlObj != null ) {
				chatCtrlObj.GetComponent<ChatMiniBar>().SystemMessageDuration = GameDataManager.GetSetting( "chat_force_display_system_message" ).v_float;
			}
		}
		
		if( GameDataManager.GetSetting( "chat_message_color_system" ) != null ) {
			MsgSetting setting = GameDataManager.GetSetting("chat_message_color_system");
			string strColorSystem = setting != null ? setting.v_string : "255.255.255";
			// Color slot 0 holds system messages and slot 2 normal messages; the fallback string
			// inside the branch is never used because the branch is only entered when the setting
			// exists.
			JJChatManager.Instance.ChatColor[0].SetColorByDecimal(strColorSystem);
		}
		
		if( GameDataManager.GetSetting( "chat_message_color_normal" ) != null ) {
			MsgSetting setting = GameDataManager.GetSetting("chat_message_color_normal");
			string strColorNormal = setting != null ? setting.v_string : "255.255.255";
			JJChatManager.Instance.ChatColor[2].SetColorByDecimal(strColorNormal);
		}
		
		int keyGrade = 1;
		// Slots 3 to 7 take grade colors 1 to 5, so idx 3 reads "chat_message_color_grade1" and
		// idx 7 reads "chat_message_color_grade5"; a missing setting gets the fallback string.
		for( int idx=3; idx<8; idx++ ) {
			string gradeText = keyGrade.ToString();
			MsgSetting setting = GameDataManager.GetSetting("chat_message_color_grade" + gradeText);
			string strColor = setting != null ? setting.v_string : "255.255.255";
			JJChatManager.Instance.ChatColor[idx].SetColorByDecimal(strColor);
			keyGrade++;
		}
		
		JJChatManager.Instance.MaxUser = maxUserInChannel;
		JJChatManager.Instance.MaxChannel = maxChannel;
		
		// Connect is only called when not connected, so repeated UpdateChat calls reuse the
		// existing connection.
		if( !JJChatManager.Instance.IsConnect ) {
			JJChatManager.Instance.Connect();
		}
		
		UpdateChatUserInfo();		
	}
	
	/// <summary>
	/// Before the game loads, the chat UI delegate is detached when chat is connected and the
	/// ranking delegate is always detached, then LoadGame is raised.
	/// </summary>
	void LoadGame()
	{
		if( JJChatManager.Instance.IsConnect ) {
			JJChatManager.Instance.DetachUIDelegate();
		}
		RankingManager.Instance.DetachUIDelegate();

		if( OnLobbySceneUIActionCommand != null ) {
			OnLobbySceneUIActionCommand( Action.LoadGame );
		}
	}

	/// <summary>
	/// Writes the distance as "&lt;meter&gt;m" into the item's "Txt" child label; an item without
	/// an Object is left untouched.
	/// </summary>
	void SetJetpackText( MapItem mi,  uint meter )
	{
		if( mi.Object != null ) {
			UILabel lbl = mi.Object.transform.Find( "Txt" ).gameObject.GetComponent<UILabel>();
			lbl.text = string.Format( "{0}m", meter );
		}
	}
	
	/// <summary>
	/// After this, GetClientRect requests from the shops receive null until RectClient is set
	/// again.
	/// </summary>
	public void Reset()
	{
		this.RectClient = null;
	}

	void Accomplish()
	{
		if( OnLobbySceneUIActionCommand != null ) {
			OnLobbySceneUIActionCommand( Action.Accomplish );
		}
	}
	
	/// <summary>
	/// Hides the avatar shop before showing the lobby with the current new-avatar count, then
	/// rechecks ad availability.
	/// </summary>
	public void ActiveLobby()
	{	
		if( _lobbyUI != null ) {
			DeactiveAvatarShop();
			_lobbyUI.ActiveLobby( (int)UserDataManager.instance.NewAvatarCount );
		}

		CheckAdvAvailable();
	}
	
	public void DeactiveLobby()
	{
		if( _lobbyUI != null ) {
			_lobbyUI.DeactiveLobby();
		}
	}
	
	/// <summary>
	/// Like ChangeAvatarShop and ChangeGoldShop, this hides the current panel and saves the user
	/// before raising the command, and does nothing at all when no listener is set.
	/// </summary>
	void ChangeLobby()
	{
		if( OnLobbySceneUIActionCommand != null ) {
			DeactiveAvatarShop();
			UserDataManager.instance.SaveUser();
			
			OnLobbySceneUIActionCommand( Action.ChangeLobby );
		}
	}

	public void AvatarUpdateToScroll()
	{
		if( _avatarShopUI != null ) {
			_avatarShopUI.AvatarUpdateToScroll();
		}
	}
	
	public void ActiveAvatarShop()
	{
		if( _avatarShopUI != null ) {
			DeactiveLobby();
			_avatarShopUI.ActiveAvatarShop( 0, 0 );
		}
	}
	
	void DeactiveAvatarShop()
	{
		if( _avatarShopUI != null ) {
			_avatarShopUI.DeactiveAvatarShop();
		}
	}
	
	/// <summary>
	/// Both the lobby and the gold shop are hidden because the avatar shop can be reached from
	/// either one.
	/// </summary>
	void ChangeAvatarShop()
	{
		if( OnLobbySceneUIActionCommand != null ) {
			DeactiveLobby();
			DeactiveGoldShop();
			
			UserDataManager.instance.SaveUser();
			
			OnLobbySceneUIActionCommand( Action.ChangeAvatarShop );
		}
	}
	
	public void ActiveQuizMain()
	{
		if( _quizMainUI != null ) {
			_quizMainUI.ActiveQuizMain();
		}
	}
	
	public void DeactiveQuizMain()
	{
		if( _quizMainUI != null ) {
			_quizMainUI.DeactiveQuizMain();
		}
	}
	
	/// <summary>
	/// Unlike the shop transitions, this one does not save the user.
	/// </summary>
	void ChangeLobbyToQuizMain()
	{
		if( OnLobbySceneUIActionCommand != null ) {
			DeactiveLobby();
			OnLobbySceneUIActionCommand( Action.ChangeLobbyToQuizMain );
		}
	}
	
	void ChangeQuizMainToLobby()
	{
		if( OnLobbySceneUIActionCommand != null ) {
			OnLobbySceneUIActionCommand( Action.ChangeQuizMainToLobby );
		}
	}
	
	void ClickQuizStart()
	{
		if( OnLobbySceneUIActionCommand != null ) {
			OnLobbySceneUIActionCommand( Action.ClickQuizStart );
		}
	}
	
	/// <summary>
	/// Returns the position 0 to 4 of cateUid among round_1..round_5 of the set, or -1 when no
	/// round matches; if several rounds match, the first one wins.
	/// </summary>
	int FindIndexInQuizSet( uint cateUid, MsgTodayQuizSet quizSet )
	{
		for( int i = 0; i < 5; ++i ) {
			uint quizUid = 0;
			switch( i ) {
			case 0:
				quizUid = quizSet.round_1;
				break;
			case 1:
				quizUid = quizSet.round_2;
				break;
			case 2:
				quizUid = quizSet.round_3;
				break;
			case 3:
				quizUid = quizSet.round_4;
				break;
			case 4:
				quizUid = quizSet.round_5;
				break;
			}
			
			if( quizUid == cateUid ) {
				return i;
			}
		}
		
		return -1;
	}
	
	/// <summary>
	/// For an open round, prepares the quiz game with the category name, round number and round
	/// color, then raises ChangeQuizGame; a closed round shows a notice and reopens the category
	/// view.
	/// </summary>
	public void OnClickQuizStart( uint cateUid, MsgTodayQuizSet quizSet, List<MsgQuizData> todayQuiz )
	{
		if( _quizMainUI != null ) {
			if( _quizMainUI.IsClickValidRound( cateUid ) ) {
				if( OnLobbySceneUIActionCommand != null ) {
					if( _quizGameUI != null ) {
						string cateName = string.Empty;
						List<MsgQuizCategory> cates = GameDataManager.instance.QuizCategories;
						// Linear search by uid; cateName stays empty when no category matches.
						for( int i = 0; i < cates.Count; ++i ) {
							if( cates[i].uid == cateUid ) {
								cateName = cates[i].name_category;
								break;
							}
						}
						
						int idxRound = FindIndexInQuizSet( cateUid, quizSet );
						// The round number is one-based: a category found at round_3 gives idx 2,
						// the key "quiz_round_color_3" and round 3 passed to SetQuizGame. A
						// category not in the set gives -1, so the key becomes
						// "quiz_round_color_0" and the round passed is 0.
						string roundColor = string.Format( "quiz_round_color_{0}", idxRound + 1 );
						MsgSetting setting = GameDataManager.GetSetting( roundColor );
						string hexColorString = setting != null ? setting.v_string : "231.231.231";
						
						// The setting value or its fallback string is passed on unchanged for
						// QuizGameUI to interpret.
						_quizGameUI.SetQuizGame( todayQuiz, idxRound+1, cateName, hexColorString );
					}
					
					// Raised even when _quizGameUI is null, in which case no game data is
					// prepared.
					OnLobbySceneUIActionCommand( Action.ChangeQuizGame );
				}
			} else {
				string strMsg = StringTable.ExistString("str.msg.clicked.invalid.round") ? StringTable.Get("str.msg.clicked.invalid.round") : "This Round is closed now";

				GameObject dlgObj = Util.ShowDialog( "UI/Dialog_notice", strMsg );
				
				if( dlgObj != null ) {
					Dialog dlg = dlgObj.GetComponent<Dialog>();
					// The category view is reopened only after the notice is dismissed, or at once
					// when no dialog could be shown.
					dlg.OnDisMiss = (bool confirmed)=>{
						_quizMainUI.ActiveQuizCate( quizSet, cateUid );
					};
				} else {
					_quizMainUI.ActiveQuizCate( quizSet, cateUid );
				}
			}
		}
	}
	
	/// <summary>
	/// Hides quiz main before showing the quiz game.
	/// </summary>
	public void ActiveQuizGame()
	{
		if( _quizGameUI != null ) {
			DeactiveQuizMain();
			_quizGameUI.ActiveQuizGame();
		}
	}
	public void DeactiveQuizGame()
	{
		if( _quizGameUI != null ) {
			_quizGameUI.DeactiveQuizGame();
		}
	}

	/// <summary>
	/// Positions only the quiz game panel; the lobby and shops are positioned once in Start.
	/// </summary>
	public void SetUIPosition( Camera mainCam )
	{
		if( _quizGameUI != null ) {
			_quizGameUI.SetUIPosition( mainCam, _uiCam );
		}
	}
		
	public void StartQuiz()
	{
		if( _quizGameUI != null ) {
			_quizGameUI.StartQuiz();
		}
	}
	
	/// <summary>
	/// A finished round returns to quiz main, possibly after an interstitial ad; an unfinished
	/// round asks for confirmation first.
	/// </summary>
	void ChangeQuizGameToQuizMain()
	{
		if( _quizGameUI.IsEndRound() ) {
			if( OnLobbySceneUIActionCommand != null ) {
				// 결과 광고 보기
				MsgSetting setting = GameDataManager.GetSetting("quiz_advertisement_in_result");
				// The ad is shown unless the setting is present and 0; a missing setting counts as
				// 1.
				int isShow = setting != null ? setting.v_int : 1;
				if( isShow != 0 && UnityAdManager.instance.IsAdvertisementReady() ) {
					// The transition is deferred to the ad's result callback, which also logs
					// whether the video finished.
					UnityAdManager.instance.OnVideoResult = (bool finished)=>{
						SSUnityGameWebLog.Log( "quiz_watch_ad", new string[]{ "succeed", finished.ToString(), "Hint", "False" } );
						
						OnLobbySceneUIActionCommand( Action.ChangeQuizGameToQuizMain );
					};
					UnityAdManager.instance.ShowInterstitialAd();
				} else {
					OnLobbySceneUIActionCommand( Action.ChangeQuizGameToQuizMain );
				}
			}
		} else {
			string strMsg = StringTable.ExistString("str.msg.quiz.quit.quizgame") ? StringTable.Get("str.msg.quiz.quit.quizgame") : "Are you sure to quit?";
			string strOk = StringTable.ExistString("str.ok") ? StringTable.Get("str.ok") : "Ok";
			string strCancel = StringTable.ExistString("str.cancel") ? StringTable.Get("str.cancel") : "Cancel";
			if( SoundManager.instance != null ) {
				// The quiz BGM is lowered to 0.3 while the confirmation is open and restored to
				// 1.0 only when the user cancels.
				SoundManager.instance.VolumeAdjust( BG.BGM_QUIZ, BGM_VOLUME );
			}
			GameObject dlgObj = Util.ShowDialog( "UI/Dialog_confirm", strMsg, strOk, strCancel );
			
			Dialog dlg = dlgObj.GetComponent<Dialog>();
			if( dlg != null ) {
				UserDataManager.instance.PushDialog( dlg );
				
				// ResetOnBack clears the flag set by Update so Escape works again; on confirm the
				// transition is raised before QuitQuiz is called.
				dlg.OnDisMiss = (bool confirmed)=>{
					UserDataManager.instance.PopDialog();
					_quizGameUI.ResetOnBack();
					if( confirmed ) {
						if( OnLobbySceneUIActionCommand != null ) {
							OnLobbySceneUIActionCommand( Action.ChangeQuizGameToQuizMain );
						}
						_quizGameUI.QuitQuiz();
					} else {
						if( SoundManager.instance != null ) {
							SoundManager.instance.VolumeAdjust( BG.BGM_QUIZ, 1.0f );
						}
					}
				};
			}
		}
	}
	
	void FadeInQuizGameResult()
	{
		if( OnLobbySceneUIActionCommand != null ) {
			OnLobbySceneUIActionCommand( Action.FadeInQuizGameResult );
		}
	}
	
	public void OnQuizGameResult()
	{
		if( _quizGameUI != null ) {
			_quizGameUI.OnResult();
		}
	}

	public void ItemUpdateToScroll()
	{
		if( _goldShopUI != null ) {
			_goldShopUI.ItemUpdateToScroll();
		}
	}
	
	/// <summary>
	/// Hides the avatar shop before showing the gold shop.
	/// </summary>
	public void ActiveGoldShop()
	{
		if( _goldShopUI != null ) {
			DeactiveAvatarShop();
			_goldShopUI.ActiveGoldShop( 0, 0 );
		}
	}
	
	void DeactiveGoldShop()
	{
		if( _goldShopUI != null ) {
			_goldShopUI.DeactiveGoldShop();
		}
	}
	
	void ChangeGoldShop()
	{
		if( OnLobbySceneUIActionCommand != null ) {
			DeactiveAvatarShop();
			
			UserDataManager.instance.SaveUser();
			
			OnLobbySceneUIActionCommand( Action.ChangeGoldShop );
		}
	}
	
	void CheckQuizTime()
	{
		if( OnLobbySceneUIActionCommand != null ) {
			OnLobbySceneUIActionCommand( Action.CheckQuizTime );
		}
	}

	/// <summary>
	/// Reuses ActiveLobby on the panel to refresh the new-avatar badge with the given count.
	/// </summary>
	public void SetAvatarBadge( int cntNewAvatar )
	{
		if( _lobbyUI != null ) {
			_lobbyUI.ActiveLobby( cntNewAvatar );
		}
	}
	
	public void ResetDig( int pigHp )
	{
		if( _lobbyUI != null ) {
			_lobbyUI.ResetDig( pigHp );
		}
	}

	/// <summary>
	/// Refreshes both gold and gem displays on the lobby; shops and the quiz request this through
	/// their UpdateUI action.
	/// </summary>
	public void UpdateUI()
	{
		if( _lobbyUI != null ) {
			_lobbyUI.UpdateGold();
			_lobbyUI.UpdateGem();
		}
	}
	
	public void UpdateGold()
	{
		if( _lobbyUI != null ) {
			_lobbyUI.UpdateGold();
		}
	}
	
	public void UpdateGem()
	{
		if( _lobbyUI != null ) {
			_lobbyUI.UpdateGem();
		}
	}

	public void UpdateRecord()
	{
		if( _lobbyUI != null ) {
			_lobbyUI.UpdateRecord();
		}
	}
	
	public void OnHitPig( int dec )
	{
		if( _lobbyUI != null ) {
			_lobbyUI.OnHitPig( dec );
		}
	}

	public int GetDialogDepth( Transform dialog )
	{
		return Util.GetDialogDepth( _dialogRoot, dialog );
	}
	
	public int GetMaxDialogDepth()
	{
		return Util.GetMaxDialogDepth( _dialogRoot );
	}
	
	/// <summary>
	/// Spawns a lobby item at a viewport position converted into this transform's local space with
	/// z forced to 0. A subIndex of 0 or more marks a jetpack, whose reward is its meters divided
	/// by _RUNNING_MULT; otherwise ninja, overwhelming and magnet items get a duration reward from
	/// settings, with fallbacks of 10, 10 and 30. Other types get no reward.
	/// </summary>
	public void CreateLobbyItem( BaseObject.ObjectType typeItem, MapItem mi, Vector3 posStart, int subIndex = -1 )
	{
		if( mi != null ) {
			Vector3 posWld = _uiCam.ViewportToWorldPoint( posStart );
			Vector3 posLocalStart = this.transform.worldToLocalMatrix.MultiplyPoint( posWld );
			posLocalStart.z = 0;
			_tmpPos.Set( posLocalStart );
			mi.Set( GameDataManager.instance.GetGameObject( typeItem ), typeItem, _tmpPos, 1.0f, _clientArea );
			// TagTime stamps the item with its creation time.
			mi.TagTime = Time.time;
			
			if( subIndex > -1 ) {
				SetJetpackText( mi, this._JETPACK_METERS[subIndex] );
				mi.SetReward( (float)_JETPACK_METERS[subIndex] / Constants.GeneralConstants._RUNNING_MULT );
			} else {
				float duration = 10;
				if( typeItem == BaseObject.ObjectType.NinjaLobby ) {
					MsgSetting setting = GameDataManager.GetSetting( "ninja_duration_lobby" );
					duration = setting != null ? setting.v_float : 10.0f;
					mi.SetReward( duration );
				} else if( typeItem == BaseObject.ObjectType.OverwhelmingLobby ) {
					MsgSetting setting = GameDataManager.GetSetting( "superjelly_duration_lobby" );
					duration = setting != null ? setting.v_float : 10.0f;
					mi.SetReward( duration );
				} else if( typeItem == BaseObject.ObjectType.MagnetLobby ) {
					MsgSetting setting = GameDataManager.GetSetting( "magnet_duration_lobby" );
					duration = setting != null ? setting.v_float : 30.0f;
					mi.SetReward( duration );
				}
			}
		}
	}
	
	/// <summary>
	/// Moves the item from its current position to the viewport end point converted into local
	/// space; items without a UISprite are not moved.
	/// </summary>
	public void DropLobbyItem( MapItem mi, Vector3 posEnd )
	{
		if( mi != null ) {
			UISprite uiSprt = mi.Object.GetComponent<UISprite>();
			if( uiSprt != null ) {			
				Vector3 posEndWld = _uiCam.ViewportToWorldPoint( posEnd );
				Vector3 posLocalEnd = this.transform.worldToLocalMatrix.MultiplyPoint( posEndWld );

				// 중심으로 보내기 위함
				_tmpPos.Set( posLocalEnd );
				_tmpPos.y += uiSprt.height/2f;
				_tmpPos.z = 0;
				
				mi.DropItem( mi.Position.Vec, posLocalEnd );
			}
		}
	}

	public delegate void deleCompleteCreateItem( bool succ, MapItem mi = null );
	public void CreateInventoryItem( MapItem mi, MsgRewardItem mri, Vector3 posStart, deleCompleteCreateItem OnComplete )
	{
		StartCoroutine( CoCreateInventoryItem( mi, mri, posStart, OnComplete ) );
	}
	
	/// <summary>
	/// Waits until at least one second has passed and the UI camera is set, then spawns the item
	/// for the reward id, compared case-insensitively.
	/// </summary>
	IEnumerator CoCreateInventoryItem( MapItem mi, MsgRewardItem mri, Vector3 posStart, deleCompleteCreateItem OnComplete )
	{
		bool res = false;
		float delta = 0;
		while( _uiCam == null || delta < 1.0f ) {
			delta += Time.deltaTime;
			yield return null;
		}
		
		if( mi != null && _uiCam != null ) {
			BaseObject.ObjectType typeItem = BaseObject.ObjectType.None;
			
			Vector3 posUiWld = _uiCam.ViewportToWorldPoint( posStart );
			Vector3 posLocalStart = this.transform.worldToLocalMatrix.MultiplyPoint( posUiWld );
			posLocalStart.z = 0;
			_tmpPos.Set( posLocalStart );
			
			if( mri.itemId.ToLower().Equals( "jetpack" ) ) {
				// The jetpack value is divided by _RUNNING_MULT, and the reward is only set when
				// the result is above the epsilon, so a value of 0 leaves the reward unset.
				float meter = (float)mri.value / Constants.GeneralConstants._RUNNING_MULT;
				if( meter > Constants.GeneralConstants._singleFloatEpsilonPico ) {
					mi.SetReward( meter );
				}
				typeItem = BaseObject.ObjectType.JetPackLobby;
				res = true;
			} else if( mri.itemId.ToLower().Equals( "shield" ) ) {
				mi.SetReward( (float)mri.value );
				typeItem = BaseObject.ObjectType.OverwhelmingLobby;
				res = true;
			} else if( mri.itemId.ToLower().Equals( "ninja" ) ) {
				mi.SetReward( (float)mri.value );
				typeItem = BaseObject.ObjectType.NinjaLobby;
				res = true;
			} else if( mri.itemId.ToLower().Equals( "magnet" ) ) {
				mi.SetReward( (float)mri.value );
				typeItem = BaseObject.ObjectType.MagnetLobby;
				res = true;
			} else if( mri.itemId.ToLower().Equals( "heart" ) ) {
				// A heart always gets a reward of 1 whatever its value.
				mi.SetReward( 1.0f );
				typeItem = BaseObject.ObjectType.LifeLobby;
				res = true;
			}
			
			// type이 결정되야지만 item type 생성 가능
			if( typeItem != BaseObject.ObjectType.None ) {
				mi.Set( GameDataManager.instance.GetGameObject( typeItem ), typeItem, _tmpPos, 1.0f, _clientArea );
				mi.TagTime = Time.time;
				
				if( typeItem == BaseObject.ObjectType.JetPackLobby ) {
					SetJetpackText( mi, (uint)mri.value );
				}
			} else {
				// An unknown item id leaves res false and clears mi, so the callback receives
				// (false, null).
				mi = null;
			}
		}

		// The callback runs in every case, including a null mi passed in, where it receives
		// (false, null).
		if( OnComplete != null ) {
			OnComplete( res, mi );
		}
	}
	
	/// <summary>
	/// Returns the first item in queue order whose sprite rectangle intersects a 10 by 10 area at
	/// the click point, skipping removed, invisible and object-less items; null when nothing is hit
	/// or the queue is empty.
	/// </summary>
	public MapItem HittestLobbyItem( CircularQueue<MapItem> itemQueue, Vector3 posClick )
	{
		// The click is taken in screen coordinates and converted to this transform's local space
		// to match the sprites' local positions.
		Vector3 worldPos = _uiCam.ScreenToWorldPoint( posClick );
		Vector3 localPosWithoutZ = this.transform.worldToLocalMatrix.MultiplyPoint( worldPos );
		
		int size = itemQueue.Size();
		if( _tmpRect != null && size > 0 ) {
			Rectanglef rcInstance = _tmpRect[0];
			Rectanglef rcItem = _tmpRect[1];
						
			rcInstance.Set( localPosWithoutZ, 10, 10 );
			
			for( int i=0; i<size; ++i ) {
				MapItem tmp = itemQueue.Get( i );
				if( !tmp.IsObjectStatOn( BaseObject.ObjectStat.Removed ) && !tmp.IsObjectStatOn( BaseObject.ObjectStat.Invisible ) && tmp.Object != null ) {
					UISprite spr = tmp.Object.GetComponent<UISprite>();
					if( spr != null ) {
						// UI는 position이 local로만 나옴
						rcItem.Set( spr.transform.localPosition, spr.width, spr.height );
						
						if( rcInstance.IsIntersect( rcItem ) ) {
							return tmp;
						}
					}
				}
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Swipes are forwarded only to an active shop, the avatar shop taking precedence; with neither
	/// active they are dropped, and OnSwipe and OnSwipeEnd follow the same rule.
	/// </summary>
	public void OnSwipeStart( Gesture gesture, Camera mainCam )
	{
		if( _avatarShopUI != null && _avatarShopUI.IsActiveAvatarShop() ) {
				_avatarShopUI.OnSwipeStart( gesture, mainCam, _uiCam );
		} else if( _goldShopUI != null && _goldShopUI.IsActiveGoldShop() ) {
			_goldShopUI.OnSwipeStart( gesture, mainCam, _uiCam );
		}
	}
	
	public void OnSwipe( Gesture gesture, Camera mainCam )
	{
		if( _avatarShopUI != null && _avatarShopUI.IsActiveAvatarShop() ) {
			_avatarShopUI.OnSwipe( gesture, mainCam, _uiCam );
		} else if( _goldShopUI != null && _goldShopUI.IsActiveGoldShop() ) {
			_goldShopUI.OnSwipe( gesture, mainCam, _uiCam );
		}
	}
	
	public void OnSwipeEnd( Gesture gesture, Camera mainCam )
	{
		if( _avatarShopUI != null && _avatarShopUI.IsActiveAvatarShop() ) {
			_avatarShopUI.OnSwipeEnd( gesture, mainCam, _uiCam );
		} else if( _goldShopUI != null && _goldShopUI.IsActiveGoldShop() ) {
			_goldShopUI.OnSwipeEnd( gesture, mainCam, _uiCam );
		}
	}
	
	public void ShowEventNotice( string strMsg )
	{
		if( _lobbyUI != null ) {
			_lobbyUI.ShowEventNotice( strMsg );			
		}
	}
	
	/// <summary>
	/// Unlike the other queries, this one has no null check on the panel.
	/// </summary>
	public bool IsActiveLobby()
	{
		return _lobbyUI.IsActiveLobby();
	}
	
	public bool IsActiveAvatarShop()
	{
		if( _avatarShopUI != null ) {
			return _avatarShopUI.IsActiveAvatarShop();
		}
		
		return false;
	}
	
	public void HideShopAvatars()
	{
		if( _avatarShopUI != null ) {
			_avatarShopUI.HideShopAvatars();
		}
	}
	
	public void ShowShopAvatars()
	{
		if( _avatarShopUI != null ) {
			_avatarShopUI.ShowShopAvatars();
		}
	}
	
	public bool IsActiveGoldShop()
	{
		if( _goldShopUI != null ) {
			return _goldShopUI.IsActiveGoldShop();
		}
		
		return false;
	}
	
	public void HideShopItems()
	{
		if( _goldShopUI != null ) {
			_goldShopUI.HideShopItems();
		}
	}
	
	public void ShowShopItems()
	{
		if( _goldShopUI != null ) {
			_goldShopUI.ShowShopItems();
		}
	}

	public void CheckAdvAvailable()
	{
		if( _lobbyUI != null ) {
			_lobbyUI.CheckAdvAvailable();
		}
	}
	
	public bool IsShowAdvertisement()
	{
		if( _lobbyUI != null ) {
			return _lobbyUI.IsShowAdvertisement();
		}
		
		return false;
	}
	
	public void SetQuizBadge( int cntBadge )
	{
		if( _lobbyUI != null ) {
			_lobbyUI.SetQuizBadge(cntBadge);
		}
	}
	
	public void ActiveQuizCate( MsgTodayQuizSet quizSet, uint cateUid )
	{
		if( _quizMainUI != null ) {
			_quizMainUI.ActiveQuizCate( quizSet, cateUid );
		}
	}
	
	public bool IsActiveQuizMain()
	{
		if( _quizMainUI != null ) {
			return _quizMainUI.IsActiveQuizMain();
		}
		
		return false;
	}
	
	/// <summary>
	/// Forwards the current time to quiz main so it can schedule its refresh.
	/// </summary>
	public void ReserveQuizRefresh( DateTime currTime )
	{
		if( _quizMainUI != null ) {
			_quizMainUI.ReserveRefresh( currTime );
		}
	}
}
