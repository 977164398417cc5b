/*
 * Runs the game's chat session over a Clover.SSChatCompo socket component: it connects, joins
 * numbered channels, filters text going out and coming in, and passes chat items to the chat
 * dialog and the mini-chat bar through two public delegates. Socket events reach OnRecv, which
 * sends each one to the handler chain registered for its lower-cased name in Start (OnWSConn,
 * OnWSChat or OnWSRoom). Those handlers record connection and join changes as bit flags in one
 * shared status word. Update then acts on the flags: it times out a pending join after _timeoutSec
 * seconds, or handles at most one other pending flag per frame. Each user message sent is kept in
 * a queue until its echo returns with the same msgId, and the queue is sent again when a rejoin
 * asks for a resend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 108 // base class, warning.

namespace JellyBubble
{
	/// <summary>
	/// Single scene-wide instance; UI classes attach to MiniChatHandler and ChatDlgHandler and
	/// receive chat items and enable or disable commands through them.
	/// </summary>
	public class JJChatManager : MonoBehaviourSingleton<JJChatManager>
	{
		/// <summary>
		/// Status bits OR'd into _status through AddStat and RemoveStat; each constant is a single
		/// bit, so several can be set at once.
		/// </summary>
		public const uint STAT_NONE					= /* 0x00000000 */ 0x0000u;
		public const uint STAT_AUTOJOIN				= /* 0x00000001 */ 0x0001u;
		public const uint STAT_JOINING				= /* 0x00000002 */ 0x0002u;

		/// <summary>
		/// REQ_REAUTOJOIN is only a request, set when a join is refused for too many members;
		/// ReserveReAutoJoin turns it into REAUTOJOIN, which Update answers by reconnecting to
		/// channel 0.
		/// </summary>
		public const uint STAT_REQ_REAUTOJOIN		= /* 0x00000004 */ 0x0004u;
		public const uint STAT_REAUTOJOIN			= /* 0x00000008 */ 0x0008u;
		/// <summary>
		/// REQ_RESEND is set by SetAutoJoin; when the members reply for that join arrives it
		/// becomes RETRY_SEND, and Update then sends the queued messages again.
		/// </summary>
		public const uint STAT_REQ_RESEND			= /* 0x00000010 */ 0x0010u;
		public const uint STAT_RETRY_SEND			= /* 0x00000020 */ 0x0020u;
		public const uint STAT_CHAT_ENABLE			= /* 0x00000100 */ 0x0100u;
		public const uint STAT_CHAT_DISABLE			= /* 0x00000200 */ 0x0200u;
		/// <summary>
		/// CHAT_CLEAR_MINICHAT, POP_INVALID and POP_RANGEERR are one-shot UI requests that Update
		/// hands to MiniChatHandler and then clears.
		/// </summary>
		public const uint STAT_CHAT_CLEAR_MINICHAT	= /* 0x00000400 */ 0x0400u;
		public const uint STAT_RECONNECT			= /* 0x00001000 */ 0x1000u;
		public const uint STAT_POP_INVALID			= /* 0x00002000 */ 0x2000u;
		public const uint STAT_POP_RANGEERR			= /* 0x00004000 */ 0x4000u;
		/// <summary>
		/// Set while ConnectSocketAfterDisconnect waits to reconnect; ResetUserName returns early
		/// while it is on.
		/// </summary>
		public const uint STAT_RESET_USERNAME		= /* 0x00008000 */ 0x8000u;
		public const uint STAT_ALL					= /* 0x0000ffff */ 0xffffu;

		/// <summary>
		/// Socket "error" events are counted in _cntTryConn; once the count reaches this value,
		/// each further error clears the mini chat.
		/// </summary>
		private const int _numRetry					= 5;
		/// <summary>
		/// Seconds after _reqStart before Update abandons a pending join.
		/// </summary>
		private const int _timeoutSec				= 10;

		private int _cntTryConn						= 0;
		private System.DateTime _reqStart;
		private uint _status = STAT_NONE;
		/// <summary>
		/// Highest accepted channel number: JoinChannel and the "join" reply reject anything above
		/// it.
		/// </summary>
		private int _cntChannels					= 9999;
		/// <summary>
		/// A members list longer than this makes OnWSRoom refuse the channel.
		/// </summary>
		private int _numMaxUser						= 100;
		/// <summary>
		/// Sent as appName and domain in every join message.
		/// </summary>
		private string _appName						= "jellybubble";
		private string _domainName					= "korea";

		private List<ChatItem>	_chatList			= null;
		private UserInfo		_userInfo			= null;
		private SlangInfo		_slangList			= null;
		/// <summary>
		/// Filled by _slangList.FindSlang with character ranges to mask; First is inclusive and
		/// Second is exclusive, as SendInstantMessage uses them.
		/// </summary>
		private List<Pair<int, int>> _posSlangs		= null;
		private char[]			_delim				= new char[] { ' ' };

		/// <summary>
		/// The queue holds the last user message sent until its echo is seen; the lock is taken
		/// around the queue's Enqueue, Dequeue and iteration.
		/// </summary>
		private object _msgQueueLock;
		private Queue<JSONObject> _msgQueue;
		private System.Random _rand					= null;
		/// <summary>
		/// When false, incoming user messages are dropped, but system and notice messages are still
		/// shown.
		/// </summary>
		private bool _isChatOn						= true;

		private Clover.SSChatCompo _ssChatComp		= null;
		private Clover.ColorRef[] _chatColor		= null;

		public delegate void ChatDlgDelegate(ChatDialog.ChatDlgMassageHandlerType handleType, ChatItem ci = null);
		public delegate void MiniChatDelegate(ChatMiniBar.MiniChatMassageHandlerType handleType, ChatItem ci = null);
		public delegate void RecvHandlerDelegate(string ev, ChatData data);

		/// <summary>
		/// Handler chains keyed by lower-cased event name; the three handler fields keep the same
		/// delegate instances so OnDestroy can remove exactly what Start added.
		/// </summary>
		private Dictionary<string, RecvHandlerDelegate> _eventDelegates;
		private RecvHandlerDelegate _handlerOnConn = null;
		private RecvHandlerDelegate _handlerOnChat = null;
		private RecvHandlerDelegate _handlerOnRoom = null;

		public MiniChatDelegate MiniChatHandler;
		public ChatDlgDelegate ChatDlgHandler;

		public int	MaxChannel	{ get { return _cntChannels; } set { _cntChannels = value; } }
		public int	MaxUser		{ get { return _numMaxUser; } set { _numMaxUser = value; } }
		public Clover.ColorRef[] ChatColor { get { return _chatColor; } }
		public string AppName	{ get { return _appName; } set { _appName = value; } }
		public string DomainName{ get { return _domainName; } set { _domainName = value; } }
		public List<ChatItem> ChatList { get { return _chatList; } }
		public UserInfo	User { get { return _userInfo; } }
		public SlangInfo Slang { get { return _slangList; } }
		public bool IsChatOn { get { return _isChatOn; } set { _isChatOn = value; } }
		public Clover.SSChatCompo ChatCompo { get { return _ssChatComp; } }

		private void Awake()
		{
			// Made here, not in Start: the lobby asks to Connect as soon as it has the instance.
			_ssChatComp = new Clover.SSChatCompo();
			_ssChatComp.Init();
			_chatList = new List<ChatItem>();
			_slangList = new SlangInfo();
			_posSlangs = new List<Pair<int, int>>();
			_userInfo = new UserInfo("Anonymous");
			// Grade lookups map grades 1 to 5 onto indices 3 to 7, grade 99 onto index 0 and any
			// other grade onto index 2; index 1 is set here but no grade lookup returns it.
			_chatColor = new Clover.ColorRef[8];
			for (int i = 0; i < _chatColor.Length; i++)
			{
				_chatColor[i] = new Clover.ColorRef();
			}
			// _chatColor[0]: NONE_COLOR => 닉네임
			// 닉네임 컬러는 무조건 특별 컬러(99)로
			_chatColor[0].SetColor(255, 200, 31);

			// _chatColor[1]: ADMIN_COLOR => 닉네임 (관리자용)
			_chatColor[1].SetColor(255, 200, 31);
			_chatColor[2].SetColor(255, 255, 255); // _chatColor[2]: NORMAL USER	: WHITE	 => 흰색(-)
			_chatColor[3].SetColor(202, 174, 255); // _chatColor[3]: GRADE[0]	: PURPLE => 보라(1)
			_chatColor[4].SetColor(64, 206, 255); // _chatColor[4]: GRADE[1]	: BLUE	 => 파란(2)
			_chatColor[5].SetColor(24, 237, 24); // _chatColor[5]: GRADE[2]	: GREEN	 => 초록(3)
			_chatColor[6].SetColor(255, 224, 3); // _chatColor[6]: GRADE[3]	: GOLD	 => 금색(4)
			_chatColor[7].SetColor(255, 69, 92); // _chatColor[7]: GRADE[4]	: RED	 => 빨강(5)
			
		}

		/// <summary>
		/// The queue, its lock, the random generator and the handler table are created here, so
		/// sending or receiving must not start before Start has run.
		/// </summary>
		private void Start()
		{
			_msgQueueLock = new object();
			_msgQueue = new Queue<JSONObject>();
			_rand = new System.Random();

			_eventDelegates = new Dictionary<string, RecvHandlerDelegate>();
			_handlerOnConn = new RecvHandlerDelegate(OnWSConn);
			_handlerOnChat = new RecvHandlerDelegate(OnWSChat);
			_handlerOnRoom = new RecvHandlerDelegate(OnWSRoom);
			// Registers OnRecv handlers
			RegistRecvHandler("open", _handlerOnConn);
			RegistRecvHandler("close", _handlerOnConn);
			RegistRecvHandler("error", _handlerOnConn);
			// Each registration also subscribes OnRecv on the socket component for that event
			// name; "echoRecv" and "chat" both go to OnWSChat.
			RegistRecvHandler("echoRecv", _handlerOnChat);
			RegistRecvHandler("chat", _handlerOnChat);
			RegistRecvHandler("join", _handlerOnRoom);
			RegistRecvHandler("left", _handlerOnRoom);
			RegistRecvHandler("members", _handlerOnRoom);

			// load slang from server.
			_slangList.LoadSlangs(StringTable.instance.ForbiddenStringTable);

		}

		/// <summary>
		/// Each frame pumps the socket component first, then either checks the join timeout or
		/// handles one pending flag, in the order the branches below test them.
		/// </summary>
		void Update()
		{
			_ssChatComp.Update();

			// 채널 입장을 시도한 상태에서 응답 대기 시간 초과 확인
			if (IsStatOn(STAT_JOINING))
			{
				if (IsStatOn(STAT_AUTOJOIN))
				{
					// Example: a join stamped at 10:00:00 is still pending at 10:00:10.5, so 10.5
					// > 10 and the socket is closed, the channel reset to 0 and chat disabled; the
					// auto-join branch also clears AUTOJOIN.
					if (System.DateTime.Now.Subtract(_reqStart).TotalSeconds > _timeoutSec)
					{
						_ssChatComp.Close();
						ResetChannel();
						AddStat(JJChatManager.STAT_CHAT_DISABLE);
						RemoveStat(STAT_JOINING | STAT_AUTOJOIN);
					}
				}
				else
				{
					if (System.DateTime.Now.Subtract(_reqStart).TotalSeconds > _timeoutSec)
					{
						_ssChatComp.Close();
						ResetChannel();
						AddStat(JJChatManager.STAT_CHAT_DISABLE);
						RemoveStat(STAT_JOINING);
					}
				}
			}
			else // 채널 조인과 관련 없을때 [AutoJoin을 안하는 때도 항상 처리하도록]
			{
				// Going back to channel 0 means the "open" event after reconnecting makes
				// SetAutoJoin send a name-only join.
				if (IsStatOn(STAT_REAUTOJOIN))
				{
					_userInfo.currChannel = 0;
					StartCoroutine(ConnectSocketAfterDisconnect());
					RemoveStat(STAT_REAUTOJOIN);
				}
				else if (IsStatOn(STAT_CHAT_ENABLE))
				{
					// Enable and disable requests from the event handlers are carried out here
					// during Update, through whichever UI handlers are attached at this point.
					EnableChatDlg(true);
					EnableMiniChat(true);
					RemoveStat(STAT_CHAT_ENABLE);
				}
				else if (IsStatOn(STAT_CHAT_DISABLE))
				{
					EnableChatDlg(false);
					EnableMiniChat(false);
					RemoveStat(STAT_CHAT_DISABLE);
				}
				else if (IsStatOn(STAT_CHAT_CLEAR_MINICHAT))
				{
					if (MiniChatHandler != null)
					{
						// An empty notice item blanks the mini bar's text, in the same way as
						// ClearMiniChat.
						NoticeChatItem ci = new NoticeChatItem(ChatItem.ChatItemType.NoticeChatItem, string.Empty);
						MiniChatHandler(ChatMiniBar.MiniChatMassageHandlerType.SetText, (ChatItem)ci);
					}
					RemoveStat(STAT_CHAT_CLEAR_MINICHAT);
				}
				else if (IsStatOn(STAT_POP_INVALID))
				{
					if (MiniChatHandler != null)
					{
						MiniChatHandler(ChatMiniBar.MiniChatMassageHandlerType.PopupInvalidChannel);
					}
					RemoveStat(STAT_POP_INVALID);
				}
				else if (IsStatOn(STAT_POP_RANGEERR))
				{
					if (MiniChatHandler != null)
					{
						MiniChatHandler(ChatMiniBar.MiniChatMassageHandlerType.PopupFailedJoin);
					}
					RemoveStat(STAT_POP_RANGEERR);
				}
				else if (IsStatOn(STAT_RETRY_SEND))
				{
					// 재전송 시도
					lock(_msgQueueLock)
					{
						foreach (JSONObject elem in _msgQueue)
						{
							_ssChatComp.Emit("chat", elem);
						}
					}
					RemoveStat(STAT_RETRY_SEND);
				}
			}

		}

		/// <summary>
		/// Returns true only when a dialog handler was attached and was called.
		/// </summary>
		private bool EnableChatDlg(bool bEnable)
		{
			// Pull-Type
			if (ChatDlgHandler != null)
			{
				ChatDlgHandler(bEnable ? ChatDialog.ChatDlgMassageHandlerType.EnableChat : ChatDialog.ChatDlgMassageHandlerType.DisableChat);
				return true;
			}
			return false;
		}

		private bool EnableMiniChat(bool bEnable)
		{
			// Pull-Type
			if (MiniChatHandler != null)
			{
				MiniChatHandler(bEnable ? ChatMiniBar.MiniChatMassageHandlerType.SetJoin : ChatMiniBar.MiniChatMassageHandlerType.DisableOpenChat);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes the same delegate instances that Start registered, then lets the component tear
		/// itself down.
		/// </summary>
		void OnDestroy()
		{
			// Unregists recv handler
			UnRegistRecvHandler("open", _handlerOnConn);
			UnRegistRecvHandler("close", _handlerOnConn);
			UnRegistRecvHandler("error", _handlerOnConn);
			UnRegistRecvHandler("echoRecv", _handlerOnChat);
			UnRegistRecvHandler("chat", _handlerOnChat);
			UnRegistRecvHandler("join", _handlerOnRoom);
			UnRegistRecvHandler("left", _handlerOnRoom);
			UnRegistRecvHandler("members", _handlerOnRoom);

			_ssChatComp.OnDestroy();
		}

		/// <summary>
		/// Calls the base class's quit handling first, then closes the socket.
		/// </summary>
		public void OnApplicationQuit()
		{
			base.OnApplicationQuit();
			_ssChatComp.Close();
		}

		/// <summary>
		/// Suspends the component's thread while the app is paused and resumes it on return.
		/// </summary>
		public void OnApplicationPause(bool paused)
		{
			if (paused)
			{
				_ssChatComp.SuspendThread();
			}
			else
			{
				_ssChatComp.ResumeThread();
			}
		}

		// By profile update
		public void UpdateUserName(string userName)
		{
			// Does not reconnect: the new name and the zeroed identifier only go out with the next
			// join message.
			if (_userInfo != null)
			{
				_userInfo.userName = userName;
				_userInfo.userId = 0; // 갱신을 한번 하도록
			}
		}
		
		/// <summary>
		/// Closes the session, clears the local chat history and the dialog, then reconnects after
		/// a delay on channel 0 so the new name is registered.
		/// </summary>
		public void ResetUserName(string userName)
		{
			// StartCoroutine runs ConnectSocketAfterDisconnect up to its first yield right away,
			// so the flag is already set if this is called again in the same frame.
			if (IsStatOn(JJChatManager.STAT_RESET_USERNAME))
			{
				return;
			}

			if (_userInfo != null)
			{
				_userInfo.userName = userName;
				_userInfo.userId = 0;
			}
			if (_ssChatComp != null)
			{
				_ssChatComp.Close();
				_chatList.Clear();
				if (ChatDlgHandler != null)
				{
					ChatDlgHandler(ChatDialog.ChatDlgMassageHandlerType.Clear);	// 초기화시 chatList도 초기화 할 수 있도록 flag
				}
				StartCoroutine(ConnectSocketAfterDisconnect());
				_userInfo.currChannel = 0;
			}
		}

		/// <summary>
		/// Waits while the socket still reports connected, for at most 3 seconds, then connects.
		/// Example: the socket drops after 0.5 s, so the connect happens then; if it still shows
		/// connected at 3 s, the connect happens anyway.
		/// </summary>
		private IEnumerator ConnectSocketAfterDisconnect()
		{
			const float deadwaterSec = 3.0f;

			AddStat(JJChatManager.STAT_RESET_USERNAME);

			var fs = System.DateTime.Now;
			while (IsAlive && (System.DateTime.Now.Subtract(fs).TotalSeconds < deadwaterSec))
			{
				yield return null;
			}

			_ssChatComp.Connect();

			RemoveStat(JJChatManager.STAT_RESET_USERNAME);

			yield break;
		}

		/// <summary>
		/// Connected with no channel gives a close and disabled chat. Fully disconnected gives a
		/// connect, and the requested channel is stored so the auto-join on "open" joins it with
		/// RECONNECT set. In any other case the component checks the link itself.
		/// </summary>
		public void VerifyingConnection(int channel = 0)
		{
			// 1. 연결은 되었지만 채널이 없어 채팅이 불가능할때 (connected=true, channel==0)
			if (IsAlive && (_userInfo.currChannel == 0)) 
			{
				_ssChatComp.Close();
				AddStat(JJChatManager.STAT_CHAT_DISABLE);
			}
				// 2. 연결이 안되었다면 (bool이건 실제 연결이건 아무튼 '연결이 아니라면') (connected=false)
			else if (!_ssChatComp.IsConnected && !_ssChatComp.socket.IsConnected)
			{
				_ssChatComp.Connect();
				SetChannel(channel);
			}
			// 3. 그 외의 경우 => verify connection
			else
			{
				_ssChatComp.VerifyingConnection();
			}

		}

		/// <summary>
		/// IsConnect reads the component's own flag, while IsAlive reads the socket's;
		/// VerifyingConnection treats the link as down only when both are false.
		/// </summary>
		public bool IsConnect
		{
			get
			{
				if (_ssChatComp != null)
				{
					return _ssChatComp.IsConnected;
				}
				return false;
			}
		}

		public bool IsAlive
		{
			get
			{
				if (_ssChatComp != null)
				{
					return _ssChatComp.socket.IsConnected;
				}
				return false;
			}
		}

		/// <summary>
		/// Detaches the UI handlers before closing, so flags that the close raises later find no
		/// listener in Update.
		/// </summary>
		public void Disconnect()
		{
			DetachUIDelegate();

			if (_ssChatComp != null)
			{
				_ssChatComp.Close();
			}
		}

		public void Connect()
		{
			if (_ssChatComp != null)
			{
				_ssChatComp.Connect();
			}
		}

		// chatdialog의 delegate를 제거해서 참조하는 곳을 끊어버림.
		public void DetachUIDelegate()
		{
			if (ChatDlgHandler != null)
			{
				ChatDlgHandler(ChatDialog.ChatDlgMassageHandlerType.Clear);
			}
			MiniChatHandler = null;
			ChatDlgHandler = null;
		}

		/// <summary>
		/// Promotes a pending re-auto-join request into an active one for Update; the request bit
		/// is cleared whether or not it was set.
		/// </summary>
		public void ReserveReAutoJoin()
		{
			if (IsStatOn(STAT_REQ_REAUTOJOIN))
			{
				if (!IsStatOn(STAT_REAUTOJOIN))
				{
					AddStat(STAT_REAUTOJOIN);
				}
			}
			RemoveStat(STAT_REQ_REAUTOJOIN);
		}

		/// <summary>
		/// Drops characters outside the whitelist and skips empty or all-space text. It masks slang
		/// word by word with '*', wraps the text with a random msgId in JSON, sends it and keeps it
		/// queued for its echo.
		/// </summary>
		public void SendInstantMessage(string msg)
		{
			string strFiltered;
			OnFilterByWhiteList(msg, out strFiltered);
			if (strFiltered.Length > 0 && !StringHelper.IsAllWhiteSpace(strFiltered))
			{
				// slang check
				int i;
				int j;
				int idx;
				int nFind;
				string msgSlangFiltered = string.Empty;
				string[] words = strFiltered.Split(_delim);
				if (_slangList != null && _posSlangs != null)
				{
					for (i = 0; i < words.Length; i++)
					{
						nFind = 0;
						// Each word whose slang check succeeds is rebuilt with a leading space, so
						// the result always starts with a space; "hi there" becomes " hi there",
						// and double spaces survive as empty words.
						if (_slangList.FindSlang(words[i], ref _posSlangs, ref nFind))
						{
							msgSlangFiltered += ' ';
							idx = 0;
							bool foundFlag = true;
							for (j = 0; j < words[i].Length; j++)
							{
								// Moves to the next range once j reaches the current range's end,
								// so ranges must be in ascending order. Example: "abcdef" with
								// ranges (0,2) and (4,5) becomes "**cd*f".
								if (foundFlag && (j >= _posSlangs[idx].Second))
								{
									if ((idx + 1) < nFind)
									{
										idx++;
									}
									else
									{
										foundFlag = false;
									}
								}
								if (foundFlag && (j >= _posSlangs[idx].First) && j < _posSlangs[idx].Second)
								{
									msgSlangFiltered += '*';
								}
								else
								{
									msgSlangFiltered += words[i][j];
								}
							}
						}
						else
						{
							msgSlangFiltered += " " + words[i];
						}
					}
				}
				else
				{
					// Without slang data the filtered text is sent unmasked and without the
					// leading space.
					msgSlangFiltered = strFiltered; // no changes. error on slang load.
				}

				JSONObject emitMessage = new JSONObject();
				JSONObject meta = new JSONObject();
				// Random.Next excludes its upper bound, so int.MaxValue is never used; OnWSChat
				// compares this id with the echo's msgId.
				int randMsgId = _rand.Next(int.MinValue, int.MaxValue);
				meta.AddField("userGrade", _userInfo.userGrade.ToString());
				meta.AddField("msgType", "user");
				meta.AddField("msgId", randMsgId.ToString());
				meta.AddField("avatar", UserDataManager.instance.SelectedAvatar.ToString());

				emitMessage.AddField("msg", msgSlangFiltered);
				emitMessage.AddField("metadata", meta);

				// _msgQueue clean
				if (_msgQueue.Count > 0)
				{
					lock(_msgQueueLock)
					{
						while (_msgQueue.Count > 0)
						{
							_msgQueue.Dequeue();
						}
					}
				}
				_ssChatComp.Emit("chat", emitMessage);
				lock (_msgQueueLock)
				{
					_msgQueue.Enqueue(emitMessage);
				}
			}
		}

		/// <summary>
		/// Verifies the connection first, then sends the text unfiltered with msgType "system" and
		/// msgId "0"; system messages are not queued for resend.
		/// </summary>
		public void SendSystemMessage(string msg)
		{
			VerifyingConnection();
			if (msg.Length > 0)
			{
				JSONObject emitMessage = new JSONObject();
				JSONObject meta = new JSONObject();
				meta.AddField("userGrade", _userInfo.userGrade.ToString());
				meta.AddField("msgType", "system");
				meta.AddField("msgId", "0");
				emitMessage.AddField("msg", msg);
				emitMessage.AddField("metadata", meta);
				_ssChatComp.Emit("chat", emitMessage);
			}
		}

		/// <summary>
		/// Skipped while another join is pending; the channel is zero-padded to four digits, so 7
		/// is sent as "0007", and the server's "join" reply is checked against MaxChannel in
		/// OnWSRoom.
		/// </summary>
		public void MoveRoom(int channel)
		{
			VerifyingConnection(channel);
			if (!IsStatOn(STAT_JOINING))
			{
				JSONObject joinMessage = new JSONObject();
				string chan = string.Format("{0:D4}", channel);
				joinMessage.AddField("room", chan);
				this._ssChatComp.Emit("moveRoom", joinMessage);
				AddStat(STAT_JOINING);
				_reqStart = System.DateTime.Now;
			}
		}

		/// <summary>
		/// True when the input contains any character in 0x3130 to 0x318F, the range
		/// OnFilterByBlackList removes; the filtered text is thrown away.
		/// </summary>
		public bool IsIncludedProhibitChar(string strInput)
		{
			string strFiltered;
			return OnFilterByBlackList(strInput, out strFiltered);
		}

		public void FilterProhibitChar(string strInput, out string strFiltered)
		{
			OnFilterByWhiteList(strInput, out strFiltered);
		}

		/// <summary>
		/// Event names are lower-cased for the table key, and handlers are combined with +=, so
		/// adding the same handler twice makes it run twice.
		/// </summary>
		public void RegistRecvHandler(string ev, RecvHandlerDelegate del)
		{
			RecvHandlerDelegate handlers = null;
			string tem = ev.ToLower();

			if (_eventDelegates.ContainsKey(tem))
			{
				handlers = _eventDelegates[tem];
			}
			handlers += del;
			_eventDelegates[tem] = handlers;
			_ssChatComp.On(ev, OnRecv);
		}

		/// <summary>
		/// Removes one instance of the handler for each matching entry in the chain, and calls Off
		/// on the socket for each one removed.
		/// </summary>
		public void UnRegistRecvHandler(string ev, RecvHandlerDelegate del)
		{
			string tem = ev.ToLower();
			if (!_eventDelegates.ContainsKey(tem))
			{
				return;
			}
			RecvHandlerDelegate handlers = _eventDelegates[tem];
			foreach (RecvHandlerDelegate d in handlers.GetInvocationList())
			{
				if (d == del)
				{
					_ssChatComp.Off(ev, OnRecv);
					_eventDelegates[tem] -= del;
				}
			}
		}

		// 위에 등록했던 모든 handler에 대한 dispatch는 다음 함수를 통해 모두 이루어집니다.
		// 수신하면 Dlgt에 딸려있는 함수 dispatch
		public void OnRecv(SocketIO.SocketIOEvent e)
		{
			// Handlers receive the lower-cased event name, so OnWSConn and OnWSRoom compare
			// against lower-case strings.
			ChatData data = new ChatData(e.data);
			string evtName = e.name.ToLower();
			if (!_eventDelegates.ContainsKey(evtName) || (_eventDelegates[evtName] == null))
			{
				return;
			}
			_eventDelegates[evtName](evtName, data);

		}

		/// <summary>
		/// "open" starts the auto-join and resets the error count, "close" queues disabling the
		/// chat, and "error" counts failed attempts.
		/// </summary>
		public void OnWSConn(string message, ChatData data)
		{
			// 해당 conn 이벤트는 SocketIO 자체의 기능이다.
			if (message.Equals("open"))
			{
				SetAutoJoin();
				_cntTryConn = 0;
			}
			else if (message.Equals("close"))
			{
				AddStat(JJChatManager.STAT_CHAT_DISABLE);
			}
			else if (message.Equals("error"))
			{
				// Example: the first five errors raise the count from 0 to 5; the sixth sees 5 >=
				// 5 and clears the mini chat, until an "open" resets the count.
				if (this._cntTryConn >= _numRetry)
				{
					AddStat(JJChatManager.STAT_CHAT_CLEAR_MINICHAT);
				}
				else
				{
					_cntTryConn++;
				}
			}
		}

		/// <summary>
		/// Incoming text passes the same whitelist filter; the item type comes from
		/// metadata.msgType, and any other type counts as a user message when IsChatOn is set.
		/// </summary>
		public void OnWSChat(string message, ChatData data)
		{
			{
				string strFiltered;
				OnFilterByWhiteList(data.Data.GetField("msg").str, out strFiltered);
				if (strFiltered.Length > 0 && !StringHelper.IsAllWhiteSpace(strFiltered))
				{
					string msgType = data.Data.GetField("metadata").GetField("msgType").str;
					string msgId = data.Data.GetField("metadata").GetField("msgId").str;

					ChatItem ci = null;
					if (msgType.Equals("system"))
					{
						SystemChatItem sci = new SystemChatItem();
						sci.Type = ChatItem.ChatItemType.SystemChatItem;
						sci.SetData(strFiltered);
						ci = sci;
					}
					else if (msgType.Equals("notice"))
					{
						NoticeChatItem nci = new NoticeChatItem();
						nci.Type = ChatItem.ChatItemType.NoticeChatItem;
						nci.SetData(strFiltered);
						ci = nci;
					}
					else if (IsChatOn)
					{
						// 사용자 메시지
						int parsedUserGrade = 0;
						uint parsedAvatar = 0u;
						var isRetvalue = false;
						// The avatar is optional and defaults to 0; if userGrade does not parse,
						// the item keeps its own default grade.
						if (data.Data.GetField("metadata").GetField("avatar") != null)
						{
							uint.TryParse(data.Data.GetField("metadata").GetField("avatar").str, out parsedAvatar);
						}
						UserChatItem uci = new UserChatItem(data.Data.GetField("identifier").str, data.Data.GetField("name").str, strFiltered, parsedAvatar);
						isRetvalue = int.TryParse(data.Data.GetField("metadata").GetField("userGrade").str, out parsedUserGrade);
						if (isRetvalue)
						{
							// 메타 정보로부터 획득
							uci.UserGrade = parsedUserGrade;
						}
						ci = uci;
					}

					////////////////////////////////////////////
					if (ci != null) // null값일 경우는 IsChatOn 상태가 false
					{
						_chatList.Add(ci);

						// 미니채팅
						if (MiniChatHandler != null)
						{
							MiniChatHandler(ChatMiniBar.MiniChatMassageHandlerType.SetText, ci);
						}

						if (ChatDlgHandler != null)
						{
							ChatDlgHandler(ChatDialog.ChatDlgMassageHandlerType.SetMessage, ci);
						}

						// 내가 보낸 메시지가 돌아오면 재전송 큐에서 제거
						if (_msgQueue.Count > 0 &&
							(ci.Type == ChatItem.ChatItemType.UserChatItem) &&
							(ci.UserName.Equals(_userInfo.userName)))
						{
							JSONObject orignalSendedJson = _msgQueue.Peek();
							string originalMsgId = orignalSendedJson.GetField("metadata").GetField("msgId").str;
							if (msgId.Equals(originalMsgId))
							{
								lock(_msgQueueLock)
								{
									_msgQueue.Dequeue();
								}
							}
						}

					}
				}
			}
		}

		/// <summary>
		/// A members reply completes a pending join. Example with MaxUser 100: 101 members refuse
		/// the channel, while 100 are accepted and the welcome is shown.
		/// </summary>
		public void OnWSRoom(string message, ChatData data)
		{
			if (message.Equals("members"))
			{
				List<JSONObject> elems = data.Data.GetField("members").list;
				if (IsStatOn(JJChatManager.STAT_JOINING))
				{
					if (IsStatOn(JJChatManager.STAT_AUTOJOIN))
					{
						_reqStart = System.DateTime.Now;
						// In an auto-join, a full room schedules a re-auto-join only when
						// rejoining a previous channel; in a manual join a full room always
						// schedules one.
						if (elems.Count > _numMaxUser)
						{
							if (IsStatOn(STAT_RECONNECT))
							{
								AddStat(STAT_REQ_REAUTOJOIN);
							}
							RemoveStat(JJChatManager.STAT_AUTOJOIN | JJChatManager.STAT_JOINING | JJChatManager.STAT_RECONNECT);
							_ssChatComp.Close();
							ResetChannel();
							AddStat(JJChatManager.STAT_POP_RANGEERR);
							AddStat(JJChatManager.STAT_CHAT_DISABLE);
						}
						else
						{
							if (IsStatOn(JJChatManager.STAT_JOINING))
							{
								SetWelcomeMessage();
							}
							AddStat(JJChatManager.STAT_CHAT_ENABLE);
							RemoveStat(JJChatManager.STAT_AUTOJOIN | JJChatManager.STAT_JOINING | JJChatManager.STAT_RECONNECT);
						}

					}
					else
					{
						_reqStart = System.DateTime.Now;
						if (elems.Count > _numMaxUser)
						{
							RemoveStat(JJChatManager.STAT_JOINING | JJChatManager.STAT_RECONNECT);
							_ssChatComp.Close();
							ResetChannel();
							AddStat(JJChatManager.STAT_POP_RANGEERR);
							AddStat(JJChatManager.STAT_CHAT_DISABLE);
							AddStat(JJChatManager.STAT_REQ_REAUTOJOIN);
						}
						else
						{
							if (IsStatOn(JJChatManager.STAT_JOINING))
							{
								SetWelcomeMessage();
							}
							AddStat(JJChatManager.STAT_CHAT_ENABLE);
							RemoveStat(JJChatManager.STAT_JOINING | JJChatManager.STAT_RECONNECT);
						}
					}
					// Resend happens only after the members reply for an auto-join, which is where
					// REQ_RESEND was set.
					if (IsStatOn(JJChatManager.STAT_REQ_RESEND))
					{
						RemoveStat(JJChatManager.STAT_REQ_RESEND);
						AddStat(JJChatManager.STAT_RETRY_SEND);
					}
				}
			}
			else if (message.Equals("join"))
			{
				// Only the last "::" segment of the room name is used as the channel: "x::0012"
				// gives 12.
				string[] split = data.Data.GetField("room").str.Split(new string[]{"::"}, System.StringSplitOptions.None);
				int len = split.Length;
				string channelStr = split[len-1];
				int channel = int.Parse(channelStr);
				if (channel > _cntChannels)
				{
					_ssChatComp.Close();
					ResetChannel();
					AddStat(JJChatManager.STAT_CHAT_DISABLE);
					AddStat(JJChatManager.STAT_POP_INVALID);
				}
				else
				{
					// The channel is stored only while a join is pending, so an unrequested join
					// reply does not change currChannel.
					if (IsStatOn(JJChatManager.STAT_JOINING))
					{
						SetChannel(channel);
					}
				}
			}
			else if (message.Equals("left"))
			{
				// nothing
			}

		}

		/// <summary>
		/// Returns the grade's hex color; "FFFFFF" is returned only when the table is missing.
		/// </summary>
		public string GetColoredChatByGrade(int grade)
		{
			string retval = "FFFFFF";
			if (_chatColor != null)
			{
				switch(grade)
				{
				case 1:
					retval = _chatColor[3].ToHexString();
					break;
				case 2:
					retval = _chatColor[4].ToHexString();
					break;
				case 3:
					retval = _chatColor[5].ToHexString();
					break;
				case 4:
					retval = _chatColor[6].ToHexString();
					break;
				case 5:
					retval = _chatColor[7].ToHexString();
					break;
				case 99:
					retval = _chatColor[0].ToHexString();
					break;
				default:
					retval = _chatColor[2].ToHexString();
					break;
				}
			}

			return retval;
		}

		/// <summary>
		/// Same grade mapping as GetColoredChatByGrade, but returns the color object itself, or
		/// null when the table is missing.
		/// </summary>
		public Clover.ColorRef GetColorByGrade(int grade)
		{
			if (_chatColor != null)
			{
				switch(grade)
				{
				case 1:
					return _chatColor[3];
				case 2:
					return _chatColor[4];
				case 3:
					return _chatColor[5];
				case 4:
					return _chatColor[6];
				case 5:
					return _chatColor[7];
				case 99:
					return _chatColor[0];
				default:
					return _chatColor[2];
				}
			}

			return null;
		}

		/// <summary>
		/// Keeps every character below 0x3000, plus 0x3000 to 0xD7AF and 0xF900 to 0xFFEF. Anything
		/// else above 0x3000, including UTF-16 surrogates and so any character outside the Basic
		/// Multilingual Plane, is dropped; returns true when something was removed.
		/// </summary>
		private bool OnFilterByWhiteList(string input, out string filtered)
		{
			int len = input.Length;
			filtered = string.Empty;

			for (int i = 0; i < len; i++)
			{
				var ch = input[i];
				if (ch >= (char)0x3000) // 여기서부터 멀티바이트 언어들의 대역(한글, 중국어, 일본어 등등)
				{
					if ((ch >= (char)0x3000) && (ch <= (char)0xd7af)) // 한글 0x3130 to 0x318F 포함됨
					{
						filtered += ch;
					}
					else if ((ch >= (char)0xf900) && (ch <= (char)0xffef)) // 호환용 한자 및 전각/반각 문자
					{
						filtered += ch;
					}
				}
				else
				{
					filtered += ch;
				}
			}

			if (filtered.Length != input.Length)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes only characters in 0x3130 to 0x318F and keeps everything else; returns true when
		/// something was removed.
		/// </summary>
		private bool OnFilterByBlackList(string input, out string filtered)
		{
			int len = input.Length;
			filtered = string.Empty;

			for (int i = 0; i < len; i++)
			{
				var ch = input[i];
				if (ch >= (char)0x3000) // 여기서부터 멀티바이트 언어들의 대역(한글, 중국어, 일본어 등등)
				{
					if ((ch >= (char)0x3130) && (ch <= (char)0x318F)) // 한글 0x3130 to 0x318F 포함됨
					{
						continue;
					}
					filtered += ch;
				}
				else
				{
					filtered += ch;
				}
			}

			if (filtered.Length != input.Length)
			{
				return true;
			}
			return false;
		}

		// 아무 세팅도 없이 채널로 접속하려는 상황(접속까지만 하는 경우)
		private void JoinChannel(string joinChannel)
		{
			int join_channel = int.Parse(joinChannel);
			JoinChannel(join_channel);
		}

		// 아무 세팅도 없이 채널로 접속하려는 상황(접속까지만 하는 경우)
		private void JoinChannel(int joinChannel)
		{
			if (joinChannel > _cntChannels)
			{
				AddStat(JJChatManager.STAT_POP_INVALID);
				return;
			}
			string id = _userInfo.userId.ToString();
			string name = _userInfo.userName;

			JSONObject joinMessage = new JSONObject();
			if (joinChannel == 0) //create Username
			{
				joinMessage.AddField("appName", AppName);
				joinMessage.AddField("domain", DomainName);
				joinMessage.AddField("identifier", id);
				joinMessage.AddField("name", name);
			}
			else
			{
				string chan = string.Format("{0:D4}", joinChannel);
				joinMessage.AddField("appName", AppName);
				joinMessage.AddField("domain", DomainName);
				joinMessage.AddField("room", chan);
				joinMessage.AddField("identifier", id);
				joinMessage.AddField("name", name);
			}
			_ssChatComp.Emit("join", joinMessage);

			// The caller, SetAutoJoin, starts the timeout clock right after this returns.
			AddStat(JJChatManager.STAT_JOINING);
		}

		/// <summary>
		/// Runs only when the component reports connected and no auto-join is in progress. It also
		/// asks for a resend, and marks a reconnect when a previous channel is being rejoined.
		/// </summary>
		private void SetAutoJoin()
		{
			if (_ssChatComp.IsConnected && !IsStatOn(STAT_AUTOJOIN))
			{
				AddStat(STAT_REQ_RESEND | STAT_AUTOJOIN);
				if (_userInfo.currChannel != 0)
				{
					AddStat(JJChatManager.STAT_RECONNECT);
				}

				JoinChannel(_userInfo.currChannel);
				_reqStart = System.DateTime.Now;
			}

		}

		private void SetChannel(int channel)
		{
			_userInfo.currChannel = channel;
		}

		/// <summary>
		/// Resetting to channel 0 also blanks the mini chat.
		/// </summary>
		private void ResetChannel()
		{
			_userInfo.currChannel = 0;
			ClearMiniChat();
		}

		private bool ClearMiniChat()
		{
			// bannerMiniChat
			if (MiniChatHandler != null)
			{
				NoticeChatItem ci = new NoticeChatItem(ChatItem.ChatItemType.NoticeChatItem, string.Empty);
				MiniChatHandler(ChatMiniBar.MiniChatMassageHandlerType.SetText, ci);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Skipped on reconnect, so rejoining the same channel adds no second welcome; a
		/// translation is treated as missing when StringTable.Get returns its key unchanged.
		/// </summary>
		private void SetWelcomeMessage()
		{
			// 1. Connected to channel 0001  [채널 번호 표현 방식]
			if (!IsStatOn(STAT_RECONNECT))
			{
				// 1-2. Create JoinChatItem
				JoinChatItem jci = new JoinChatItem();
				jci.Type = ChatItem.ChatItemType.JoinChatItem;

				string strChan = string.Format("{0:D4}", _userInfo.currChannel);
				ChatMember cm = new ChatMember();
				cm.SetData(_userInfo.userName, 1, _userInfo.userId.ToString());
				bool bEqual = StringTable.Get("str.chat.msg.channel.welcome").Equals("str.chat.msg.channel.welcome");
				jci.SetData(_userInfo.userId.ToString(),
				            cm,
				            bEqual ? string.Format("Connected to channel {0}", strChan) : string.Format(StringTable.Get("str.chat.msg.channel.welcome"), strChan),
				            strChan);

				// 1-3. Add chatList
				_chatList.Add(jci);

				// 1-4. Call Handler
				if (ChatDlgHandler != null)
				{
					ChatDlgHandler(ChatDialog.ChatDlgMassageHandlerType.SetMessage, jci);
				}

				// 3. 명예의 전당 등록 인사말
				// 3-0. 자기 자신의 랭킹이 설정된 상위 순위 이내인 경우에만 출력 되도록...
				if ((MonoBehaviourSingleton<RankingManager>.Instance.IsEvaluatedMyRank)
					&& (MonoBehaviourSingleton<RankingManager>.Instance.MyRank.rank > 0)
					&& (MonoBehaviourSingleton<RankingManager>.Instance.MyRank.score > 1))
				{
					Protocol.MsgSetting msgSetting = GameDataManager.GetSetting("top_ranker_message");
					int topRank = (msgSetting != null) ? msgSetting.v_int : 0;
					if (topRank > 0 // 값이 0인 경우는 비활성화라고보고 아무것도 생성하지 않음.
						&& (MonoBehaviourSingleton<RankingManager>.Instance.MyRank.rank <= topRank))
					{
						string appendText;

						#region 언어팩
						string joinMessage = StringTable.ExistString("str.msg.chat.ranker.join") ? StringTable.Get("str.msg.chat.ranker.join") : "{0}({1}th) Come up here!";

						// English ordinals for ranks 1 to 3 outside Korean: for rank 2 the
						// template "{0}({1}th) Come up here!" becomes "{0}({1}nd) ...", giving
						// "Name(2nd) Come up here!"; this works only if the template contains
						// "{1}th" literally.
						if(MonoBehaviourSingleton<RankingManager>.Instance.MyRank.rank < 4 && Application.systemLanguage != SystemLanguage.Korean)
						{
							switch (MonoBehaviourSingleton<RankingManager>.Instance.MyRank.rank)
							{
							case 1:
								joinMessage = joinMessage.Replace("{1}th", "{1}st");
								break;
							case 2:
								joinMessage = joinMessage.Replace("{1}th", "{1}nd");
								break;
							case 3:
								joinMessage = joinMessage.Replace("{1}th", "{1}rd");
								break;
							}
						}
						appendText = string.Format(joinMessage, _userInfo.userName, MonoBehaviourSingleton<RankingManager>.Instance.MyRank.rank);
						#endregion

						// Sent as a system chat message, so it reaches the room and comes back
						// through OnWSChat like any other system message.
						SendSystemMessage(appendText);
					}
				}
			}
		}
#region INT Status
		/// <summary>
		/// STAT_ALL &lt;&lt; 16 is 0xFFFF0000, so this clears the low 16 bits, where every defined
		/// flag lives; for example 0x1024 becomes 0.
		/// </summary>
		public void ResetStat()
		{
			_status &= STAT_ALL << 16;
		}

		public void AddStat(uint add)
		{
			_status |= add;
		}

		public void RemoveStat(uint del)
		{
			_status &= ~del;
		}

		/// <summary>
		/// True when any bit of the mask is set: IsStatOn(STAT_JOINING | STAT_AUTOJOIN) is true if
		/// either of the two is on.
		/// </summary>
		public bool IsStatOn(uint checkStat)
		{
			return ((_status & checkStat) != 0) ? true : false;
		}
#endregion 
	}
}

#pragma warning restore 108 // base class, warning.
