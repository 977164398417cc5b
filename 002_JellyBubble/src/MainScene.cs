/*
 * Runs one in-game session in Unity. The player object (Jellyking), the map and the in-game UI are
 * wired together through action-callback lambdas, and each action is sent to a handler in this
 * class. Awake finds scene objects and loads game and user data. Start checks for the tutorial,
 * runs Reset, subscribes to touches, then installs the three delegates. Tilt or touch sets the
 * horizontal step, scrolls move the client rectangle with the camera on its center, and pickups
 * drive combo, bonus and reward animations. A game over opens a result dialog whose dismissal
 * resurrects, plays an advertisement or resets, with shared state kept in the _status bit flags,
 * the scratch vectors and the user data singleton.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using JellyBubble;
using Protocol;

/// <summary>
/// iTween onupdate/oncomplete callbacks, Invoke and StartCoroutine name many methods of this class
/// by string, so renaming one of them breaks its callback without any compile error.
/// </summary>
public class MainScene : BaseScene
{
	/// <summary>
	/// Values written to the start letters' Animator integer parameter "status"; GameStart writes
	/// only Disappear.
	/// </summary>
	enum AnimationGamestart
	{
		None = 0,
		Reserved,
		Disappear
	}

	/// <summary>
	/// Bit flags combined in _status. IsStatOn, AddStat and RemoveStat test and change them, and
	/// ResetStat keeps only ShowTutorial.
	/// </summary>
	protected enum SceneStat
	{
		None				= 0x0,
		ShakeMainCam		= 0x1,
		ShowTutorial		= 0x10,
		Tutorial1			= 0x20,
		Tutorial2			= 0x40,
		ShowAdvertisement	= 0x80,
		ReserveContinue		= 0x100,
	}

	protected const float	_timeGameOverAni = 1.0f;
	/// <summary>
	/// Count of background sprites Bg/bg_1 to bg_6 that ChangedStage cycles through by stage;
	/// SetStage applies the same modulus as the literal 6.
	/// </summary>
	protected const uint	_NUM_BG_IMAGE = 6;
	/// <summary>
	/// Slide and fade time of the stage number, and the camera shake duration used when no
	/// Constants component was found.
	/// </summary>
	protected const float	_popDuration = 0.4f;	// pop
	/// <summary>
	/// Time of the combo/perfect pop scale-in and each half of its flip, and the wait after the
	/// start letters land; the stage number holds for three times this long, and it is also the
	/// fallback shake intensity.
	/// </summary>
	protected const float	_pauseDuration = 0.2f;	// in-game pause
	/// <summary>
	/// Slide and fade time of the start letters and of the floating score, and the wait before a
	/// popped combo/perfect object starts to flip.
	/// </summary>
	protected const float	_noticeDispDuration = 0.5f;	// notice dialog pop

	// also objects in scene
	protected Jellyking		_jellyking;
	protected Camera		_mainCam;
	protected Camera		_uiCam;
	protected GameObject	_mainSound;

	/// <summary>
	/// Dimming overlay behind the result dialog; it is recreated on every game over and destroyed
	/// when the dialog is dismissed.
	/// </summary>
	protected GameObject	_bgFadeout;
	protected GameObject	_stageNumber;
	protected UILabel		_stageIndex;
	protected MapManager	_map;
	protected MainSceneUI	_ui;
	protected Constants		_commonDef;
	protected FPSMonitor	_fpsMonitor;
	protected SceneBgMotion _bgTheme;
	protected Tooltip		_tooltip;

	/// <summary>
	/// Parent that the start-letter root is returned to whenever it is not animating.
	/// </summary>
	protected GameObject	_objPool;
	/// <summary>
	/// Index 0 is the start-letter root and indices 1 to 5 are the letters that GameStart animates
	/// one after another.
	/// </summary>
	protected GameObject[]	_gamestart;
	/// <summary>
	/// Index 0 is the visible background and index 1 is the layer that BackgroundFadeInOut fades in
	/// over it.
	/// </summary>
	protected GameObject[]	_bgImages;

	/// <summary>
	/// Holds only the most recently popped floating score; each PopFloatingScore call overwrites
	/// it.
	/// </summary>
	protected GameObject		_floatingScore;
	protected GameObject	_uiClient;

	protected SpriteRenderer _tutorial;

	// variables
	protected BetterList<GameObject>	_warnings;
	/// <summary>
	/// Reusable list that ForceReturnUIObjs fills with dictionary keys before releasing them.
	/// </summary>
	protected BetterList<BaseObject>	_tmpRepos;
	/// <summary>
	/// Maps a popped combo or perfect UI object to the reward object revealed after its flip. An
	/// entry lives from the pop until OnFinishGainAni or ForceReturnUIObjs removes it, and
	/// ContainsKey checks stop the same object from popping twice.
	/// </summary>
	protected Dictionary<UIObject, UIObject>	_assocObj2UIObj;
	protected int			_prevStage;
	protected int			_nextStage;
	protected int			_achievementChecksPassed;
	/// <summary>
	/// Flowers needed before a combo reward pops, from the "cirt_combo" setting (default 3); zero
	/// or less turns combo rewards off.
	/// </summary>
	protected int			_critCombo;		// prop of combo
	/// <summary>
	/// Flowers gained since the player last hit the ground; OnHitGround and Reset set it back to 0.
	/// </summary>
	protected int			_comboCount;
	protected SceneStat		_status;
	/// <summary>
	/// Tilt sensitivity multiplier from the "tilt" setting, default 2.4.
	/// </summary>
	protected float			_gyroUnitValue;
	/// <summary>
	/// Scroll distance between achievement checks: the setting divided by 10, default 100.
	/// </summary>
	protected float			_distanceAchievement;
	/// <summary>
	/// Counts down once per game over and back up on resurrection. At zero or below, the result
	/// dialog is offered the share reward and the count is refilled.
	/// </summary>
	protected int			_numRegame;
	/// <summary>
	/// Accumulated play-time, score and game-over count thresholds that trigger an advertisement
	/// after a game over; a threshold of zero or less disables the time and score checks.
	/// </summary>
	protected int			_condAccPlayTimeAds;
	protected int			_condScoreAds;
	protected int			_condCountAds;
	/// <summary>
	/// Play time summed over game overs toward _condAccPlayTimeAds; zeroed when a completed
	/// advertisement refills the counter.
	/// </summary>
	protected float			_currAccTime;

	/// <summary>
	/// World rectangle seen by the main camera. Scrolls and recalls translate it, and SyncMainCam
	/// keeps the camera on its center.
	/// </summary>
	protected Rectanglef	_rectClient;
	protected Rectanglef	_tmpRect;
	/// <summary>
	/// Camera position that a running shake jitters around and returns to at its end.
	/// </summary>
	protected Vector3f		_posCamOrig;
	/// <summary>
	/// Five scratch vectors shared by many methods. GameStart hands each one to a letter's
	/// DisappearStart coroutine, so a value left in any of them can be overwritten by the next
	/// call.
	/// </summary>
	protected Vector3f[]	_tmpVec;
	/// <summary>
	/// Semi-transparent white tint applied to the player while the camera shakes.
	/// </summary>
	protected Color			_paralyzeClr;
	/// <summary>
	/// Down flags for fingers 0 and 1, so a held finger triggers OnTouchDown's shuriken and
	/// tutorial actions only once until OnTouchUp.
	/// </summary>
	protected bool[]		_bTouched;
	/// <summary>
	/// Reused hit info that OnResurrection feeds into OnGainItem for its granted items.
	/// </summary>
	protected HitObjectInfo _tmpHoi;

	// for result dialog
	protected DialogResult	_resultDlg;

	/// <summary>
	/// Allocates scratch data and finds scene objects by fixed hierarchy paths. Game data is loaded
	/// from the local store only when not yet loaded, and user data is initialised only when not
	/// yet marked Loaded.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Keeps the screen from dimming during play.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		// alloc variables
		_rectClient = new Rectanglef();
		_tmpRect = new Rectanglef();
		_posCamOrig = new Vector3f();
		_tmpVec = new Vector3f[] {new Vector3f(), new Vector3f(), new Vector3f(), new Vector3f(), new Vector3f()};
		_paralyzeClr = new Color(1.0f, 1.0f, 1.0f, 0.6f);
		_bTouched = new bool[2];
		_tmpHoi = new HitObjectInfo();

		_gamestart = new GameObject[6];
		_bgImages = new GameObject[2];
		_warnings = new BetterList<GameObject>();
		_tmpRepos = new BetterList<BaseObject>();
		_assocObj2UIObj = new Dictionary<UIObject, UIObject>();

		_resultDlg = null;

		// load assets
		_jellyking = GameObject.Find("Root/Jellyking").GetComponent<Jellyking>();
		_mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
		_map = GameObject.Find("Root/Map").GetComponent<MapManager>();
		_ui = GameObject.Find("UI Root").GetComponent<MainSceneUI>();
		_uiCam = GameObject.Find("UI Root/Camera").GetComponent<Camera>();
		_commonDef = GameObject.Find("MainGameObject").GetComponent<Constants>();
		_fpsMonitor = GameObject.Find("MainGameObject").GetComponent<FPSMonitor>();
		_bgTheme = GameObject.Find("Root/Theme").GetComponent<SceneBgMotion>();
		_tooltip = GameObject.Find("UI Root").transform.Find("Tooltip").gameObject.GetComponent<Tooltip>();

		_tutorial = GameObject.Find("Root").transform.Find("Tutorial").gameObject.GetComponent<SpriteRenderer>();

		_mainSound = GameObject.Find("SoundManager");

		_gamestart[0] = GameObject.Find("Root/Objects Pool/GameStart");
		_gamestart[1] = GameObject.Find("Root/Objects Pool/GameStart/s");
		_gamestart[2] = GameObject.Find("Root/Objects Pool/GameStart/t");
		_gamestart[3] = GameObject.Find("Root/Objects Pool/GameStart/a");
		_gamestart[4] = GameObject.Find("Root/Objects Pool/GameStart/r");
		_gamestart[5] = GameObject.Find("Root/Objects Pool/GameStart/t2");

		_objPool = GameObject.Find("Root/Objects Pool");

		_bgImages[0] = GameObject.Find("Root/Background/bg");
		_bgImages[1] = GameObject.Find("Root/Background/bg-fadein");

		_uiClient = GameObject.Find("UI Root/ClientArea");
		_stageNumber = GameObject.Find("UI Root/ClientArea/StageNumber");
		_stageIndex = GameObject.Find("UI Root/ClientArea/StageNumber/Number").GetComponent<UILabel>();

		// Load gamedata from local DB
		if (!GameDataManager.instance.IsLoadGameData())
		{
			// SyncSectionData runs only on the call that loads game data; it fills empty section
			// lists from Constants.
			GameDataManager.instance.LoadGameData();

			SyncSectionData();
		}


		// init user data
		if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.Loaded))
		{
			// The local push reward check and refresh run only together with this first
			// initialisation.
			UserDataManager.instance.Init();
			GameDataManager.instance.CheckLocalPushReward();
			GameDataManager.instance.RefreshLocalPush(true);
		}
		
		if (MonoBehaviourSingleton<LoginManager>.Instance.BannerView != null)
			MonoBehaviourSingleton<LoginManager>.Instance.BannerView.Hide();
		
		UserDataManager.instance.ResetDialogStack();
		
		// Hands the shared dimming background to the user data manager and starts it hidden.
		GameObject darkerBgObj = GameObject.Find("UI Root/Dialog Root/DarkerBg");
		if (darkerBgObj != null)
		{
			UserDataManager.instance.DarkerBg = darkerBgObj;
			darkerBgObj.SetActive(false);
		}
	}

	protected override void Start()
	{
		base.Start();

		// Fails fast when an object that Reset and the handlers dereference without checks was not
		// found.
		if (_jellyking == null || _mainCam == null || _mainSound == null || _map == null || _ui == null)
			throw (new InvalidProgramException("Can't get primitive objects"));

		Application.targetFrameRate = (int)Constants.AppSetting._targetFps;

		// With the gyroscope flag on, Update steers from tilt every frame and OnTouchDown skips
		// touch steering.
		if (_commonDef != null)
			_commonDef.charConfig._enGyroscope = true;


		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Screen.fullScreen = true;

		// Must run before Reset. It sets ShowTutorial, which ResetStat keeps and which stops Reset
		// from starting GameStart.
		CheckToStartTutorial();

		Reset();
		ResetRegameCount();
		ResetAdsCondition();
		ResetAchivementCheckDistance();
		
		// Unsubscribed in OnDestroy; EasyTouch's events are static, so leaving them subscribed
		// would call into a destroyed scene.
		EasyTouch.On_TouchDown += OnTouchDown;
		EasyTouch.On_TouchUp += OnTouchUp;
		
		// setup object pool
		GameDataManager.instance.PrepareObjectPool();
		GameDataManager.instance.CachingObjects();
		
		// The delegates are installed after the first Reset, so actions the player, map and UI
		// raise from then on reach the handlers below.
		SetJellykingDelegate();
		SetMapDelegate();
		SetUIDelegate();
	}


	// Update is called once per frame
	private void Update()
	{
		// Without a Constants component the gyroscope counts as off.
		bool gyro = _commonDef ? _commonDef.charConfig._enGyroscope : false;
		
		if (gyro)
		{
			OnAccelerlometer();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		EasyTouch.On_TouchDown -= OnTouchDown;
		EasyTouch.On_TouchUp -= OnTouchUp;
	}


	// called on exit app
	protected void OnApplicationQuit()
	{
		// Saves the user and refreshes local pushes on quit.
		GameDataManager.instance.RefreshLocalPush(false);
		UserDataManager.instance.SaveUser();
	}

	// called on app pause/resume
	protected void OnApplicationPause(bool paused)
	{
		// Going to the background schedules local pushes, marks the user for a server save and
		// saves. It then pauses through the UI unless an advertisement, a pause or a dialog is
		// already showing. Coming back only re-checks the push reward and refreshes pushes.
		if (paused)
		{
			GameDataManager.instance.RefreshLocalPush(false);
			
			
			UserDataManager.instance.AddStat(UserDataManager.UserStat.NeedToSaveServer);
			UserDataManager.instance.SaveUser();

			if (!IsStatOn(SceneStat.ShowAdvertisement) && !UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseGame) && !UserDataManager.instance.IsShowDialog())
				_ui.OnPuaseGame();
		}
		else
		{
			GameDataManager.instance.CheckLocalPushReward();
			GameDataManager.instance.RefreshLocalPush(true);
		}
	}

	/// <summary>
	/// Puts the session back to its start state. Start and OnGameReset call it, and the order
	/// matters: camera and rectangle first, then the subsystems, then the links between them.
	/// </summary>
	protected void Reset()
	{
		MsgSetting tiltSenstivity = GameDataManager.GetSetting("tilt");
		_gyroUnitValue = (tiltSenstivity != null) ? tiltSenstivity.v_float : 2.4f;

		// update-able object will update its own data.
		// not object will update on next calling draw_frame
		ResetMainCam();

		// The camera is first placed at the origin so the rectangle is measured from that view;
		// SyncMainCam then moves the camera to the rectangle's center.
		Util.EvaluateWorldBoundBox(_mainCam, ref _rectClient);
		SyncMainCam();

		_bgTheme.Reset(_rectClient);
		_jellyking.Reset();
		_map.Reset();
		_ui.Reset();

		// Clears every scene flag except ShowTutorial, including ReserveContinue and
		// ShowAdvertisement.
		ResetStat();

		_achievementChecksPassed = 0;

		_tmpVec[0].Set(0.0f, 0.0f, 0.0f);
		// The map needs the rectangle and the player's rendered size before OnRecallInit, which is
		// given a zero offset here.
		_map.RectClient = _rectClient;
		_map.SetJellykingSize(_jellyking.GetComponent<Renderer>().bounds.size);
		_map.OnRecallInit(_tmpVec[0]);

		_jellyking.RectClient = _rectClient;
		// The player reads terrain links and map properties from the map, so this follows
		// _map.Reset.
		_jellyking.Terrains = _map.AssocFloor2Terrain;
		_jellyking.MapProp = _map.MapProp;

		_comboCount = 0;
		_assocObj2UIObj.Clear();

		MsgSetting critCombo = GameDataManager.GetSetting("cirt_combo");
		_critCombo = (critCombo != null) ? critCombo.v_int : 3;

		// ResetStat has already cleared ReserveContinue, so this only refills the ad counter and
		// zeroes accumulated time when the counter has run out.
		EndAdvertisement();
		UserDataManager.instance.WeightPayGem = 0;
		
		// reset warning
		OnMapWarning(0);

		_stageNumber.SetActive(false);

		// reset background
		iTween.Stop(gameObject);
		// iTween.Stop above cancels background fades still running on this object. SetStage(0)
		// then shows bg_1 at full alpha and hides the fade-in layer.
		SetStage(0);
		
		_prevStage = _nextStage = 0;

		// reserve-start
		if (_gamestart[0] != null && _gamestart[0].gameObject.activeSelf)
		{
			// Returns a start-letter root left active by an interrupted GameStart to the pool.
			_gamestart[0].gameObject.SetActive(false);
			_gamestart[0].transform.parent = _objPool.transform;
		}

		// Restores time scale 1 and clears the PauseGame user stat.
		OnResumeGame();

		// false applies the stage's jump and magnet settings to the player without fading the
		// background.
		ChangedStage(false);

		if (SoundManager.instance != null)
			SoundManager.instance.PlayBG(BG.BGM_1);

		if (!IsStatOn(SceneStat.ShowTutorial))
		{
			// During the tutorial, StopTutorial starts GameStart instead.
			StartCoroutine("GameStart");
		}
	}

	protected void StartPlaying()
	{
		// Called when the last start letter has fallen away. PlayTime holds the start time until
		// OnGameOver turns it into elapsed time.
		_jellyking.SetPlaying();
		_map.StartPopBubble();
		
		UserDataManager.instance.PlayTime = Time.time;
	}

	protected void SetJellykingDelegate()
	{
		// Each action's payload is cast to the info type that action carries; actions not listed
		// here are ignored.
		_jellyking.OnJellykingActionCommand = (refData) =>
		{
			if (refData.act == Jellyking.Action.ForwardJellyking)
			{
				OnForwardJellyking((ScrollInfo)refData);
			}
			else if (refData.act == Jellyking.Action.ScrollMap)
			{
				OnScrollMap((ScrollInfo)refData);
			}
			else if (refData.act == Jellyking.Action.TurnOver)
			{
				OnTurnOver();
			}
			else if (refData.act == Jellyking.Action.Hittest)
			{
				Hittest((HittestInfo)refData);
			}
			else if (refData.act == Jellyking.Action.HittestSingle)
			{
				Hittest((HittestSingleInfo)refData);
			}
			else if (refData.act == Jellyking.Action.HittestForMagnet)
			{
				HittestForMagnet((HittestMagnetInfo)refData);
			}
			else if (refData.act == Jellyking.Action.HitGround)
			{
				OnHitGround((HitObjectInfo)refData);
			}
			else if (refData.act == Jellyking.Action.GainItem)
			{
				OnGainItem((HitObjectInfo)refData);
			}
			else if (refData.act == Jellyking.Action.OnDamage)
			{
				OnDamage((ScrollInfo)refData);
			}
			else if (refData.act == Jellyking.Action.OnFever)
			{
				OnFever();
			}
			else if(refData.act == Jellyking.Action.RecallInit)
			{
				OnRecallInit();
			}
			else if (refData.act == Jellyking.Action.OnGameOver)
			{
				OnGameOver();
			}
			else if (refData.act == Jellyking.Action.OnNinja)
			{
				StartTooltip();
			}
			else if (refData.act == Jellyking.Action.OffNinja)
			{
				StopTooltip();
			}
		};
	}

	protected void SetMapDelegate()
	{
		// arg1 and arg2 are numbers whose meaning depends on the action; for ChangeWarning, arg1
		// is the column bitmask.
		_map.OnMapManagerActionCommand = (act, arg1, arg2) =>
		{
			if (act == MapManager.Action.ChangeWarning)
			{
				OnMapWarning((int)arg1);
			}
			else if (act == MapManager.Action.InsertCritLine)
			{
				OnInsertCritLine(arg1, arg2);
			}
			else if (act == MapManager.Action.InsertRecordLine)
			{
				OnInsertRecordLine(arg1, arg2);
			}
			else if (act == MapManager.Action.MoveRunningLine)
			{
				OnMoveRunningLine(arg1);
			}
			else if (act == MapManager.Action.JellykingStart)
			{
				OnJellykingStart(arg1);
			}
			else if (act == MapManager.Action.RecallInit)
			{
				ReserveRecallInit();
			}
			else if (act == MapManager.Action.ChangedStage)
			{
				ChangedStage();
			}
			else if (act == MapManager.Action.PopFloatingScore)
			{
				PopFloatingScore(arg1);
			}
		};
	}

	protected void SetUIDelegate()
	{
		// obj is only used by FinishGainAni, where it is the UI object whose gain animation ended.
		_ui.OnMainSceneUIActionCommand = (act, obj) =>
		{
			if (act == MainSceneUI.Action.ResetGame)
			{
				OnGameReset();
			}
			else if (act == MainSceneUI.Action.PauseGame)
			{
				OnPauseGame();
			}
			else if (act == MainSceneUI.Action.ResumeGame)
			{
				OnResumeGame();
			}
			else if (act == MainSceneUI.Action.ExitGame)
			{
				OnExitGame();
			}
			else if (act == MainSceneUI.Action.FinishGainAni)
			{
				OnFinishGainAni(obj);
			}
		};
	}

	protected void OnGameReset()
	{
		// Refreshes currency labels and saves, reactivates the player if it was hidden, then runs
		// the full Reset.
		_ui.UpdateGold();
		_ui.UpdateGem();

		UserDataManager.instance.SaveUser();
		if (_jellyking != null && !_jellyking.gameObject.activeSelf)
		{
			_jellyking.gameObject.SetActive(true);
		}
		
		Reset();
	}

	protected void OnPauseGame()
	{
		// Time scale 0 freezes Invoke timers, default iTween tweens and the deltaTime-driven
		// coroutines here until OnResumeGame.
		Time.timeScale = 0;
		
		UserDataManager.instance.AddStat(UserDataManager.UserStat.PauseGame);
		UserDataManager.instance.SaveUser();
	}

	protected void OnExitGame()
	{
		// Time.timeScale is global and survives the scene switch, so it is restored before
		// leaving.
		Time.timeScale = 1;

		UserDataManager.instance.UpdateDeservedAvatar();
		UserDataManager.instance.StartItem = null;
		
		SceneManager.SwitchScene("LobbyScene");
	}

	protected void OnResumeGame()
	{
		Time.timeScale = 1;
		
		UserDataManager.instance.RemoveStat(UserDataManager.UserStat.PauseGame);
	}

	protected void ResetMainCam()
	{
		// Puts camera and sound object at (0, 0, -10), the same z that SyncMainCam uses.
		_tmpVec[0].Set(0.0f, 0.0f, -10.0f);
		
		_mainCam.transform.position = _tmpVec[0].Vec;
		_mainSound.transform.position = _tmpVec[0].Vec;
		
		// During a shake the shake origin follows the move, so the shake ends at the new position
		// instead of jumping back.
		if (IsStatOn(SceneStat.ShakeMainCam))
		{
			_posCamOrig.Set(_mainCam.transform.position);
		}
	}

	protected void SyncMainCam()
	{
		// Centers camera and sound object on the client rectangle at z -10; the shake origin is
		// updated as in ResetMainCam.
		_tmpVec[0].Set(_rectClient.Center());
		_tmpVec[0].z = -10.0f;
		
		_mainCam.transform.position = _tmpVec[0].Vec;
		_mainSound.transform.position = _tmpVec[0].Vec;
		
		if (IsStatOn(SceneStat.ShakeMainCam))
		{
			_posCamOrig.Set(_mainCam.transform.position);
		}
	}

	protected void OnTouchDown(Gesture gesture)
	{
		bool gyro = _commonDef ? _commonDef.charConfig._enGyroscope : false;
		
		// Touch steering runs only while the gyroscope flag is off and the player is playing.
		if (!gyro && _jellyking.IsPlaying())
		{
			const float halfCriteria = 0.5f;
			float criteria, jumpAmount, targetEachFrame;
			float targetFps = Constants.AppSetting._targetFps;
			float jumpDuration = _jellyking.JumpDuration * 2.0f;
			float jumpDistance = _jellyking.JumpDistance;
			
			// Per-frame step = width × JumpDistance / (fps × 2 × JumpDuration); for example, width
			// 10, distance 1, 60 fps and duration 0.5 give 10 / 60 ≈ 0.167 world units per frame.
			criteria = _rectClient.Width() * jumpDistance;
			jumpAmount = targetFps * jumpDuration;
			targetEachFrame = criteria / jumpAmount;
			
			// A touch on the left half of the screen steers left, anything else steers right.
			if (gesture.NormalizedPosition().x < halfCriteria)
			{
				if (_jellyking != null)
					_jellyking.OnLeft(targetEachFrame);
			}
			else
			{
				if (_jellyking != null)
					_jellyking.OnRight(targetEachFrame);
			}
		}

		// Steering above runs for every finger. The rest only runs for fingers 0 and 1, and only
		// on the first down of each until OnTouchUp clears it.
		if (gesture.fingerIndex > 1 || (_bTouched != null && _bTouched[gesture.fingerIndex]))
		{
			return;
		}
		_bTouched[gesture.fingerIndex] = true;

		if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.GameOver) && UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnNinja))
		{
			// The shuriken starts at the player's x and half its rendered height above its
			// position, aimed at the touch's normalized screen point.
			_tmpVec[0].Set(_jellyking.transform.position.x, _jellyking.transform.position.y + _jellyking.GetComponent<Renderer>().bounds.size.y / 2, 0);
			_map.OnCreateShuriken(gesture.NormalizedPosition(), _tmpVec[0].Vec);
			if (SoundManager.instance != null)
				SoundManager.instance.PlayFx(FX.ShootShuriken);
		}

		// During a tutorial step a touch moves on to the next step. With ShowTutorial set but no
		// step begun yet, a touch ends the tutorial at once.
		if (IsStatOn(SceneStat.ShowTutorial))
		{
			if (IsStatOn(SceneStat.Tutorial1))
			{
				NextTutorial();
			}
			else if (IsStatOn(SceneStat.Tutorial2))
			{
				NextTutorial();
			}
			else
			{
				StopTutorial();
			}
		}
	}

	protected void OnTouchUp(Gesture gesture)
	{
		// clear
		if (gesture.fingerIndex < _bTouched.Length)
		{
			_bTouched[gesture.fingerIndex] = false;
		}
	}

	/// <summary>
	/// Turns sideways tilt into a signed per-frame step. The scaled tilt is clamped just inside ±90
	/// so its tangent stays finite, the tangent is clamped to ±1.35, and the touch step size is
	/// multiplied by it.
	/// </summary>
	protected float GetAccelerometer()
	{
		float		dist, targetEachFrame, jumpAmount;
		float		targetFps = Constants.AppSetting._targetFps;
		float		jumpDuration = _jellyking.JumpDuration * 2.0f;
		float		jumpDistance = _jellyking.JumpDistance;
		float		acc = Input.acceleration.x * 53.471146f;
		float		degree;
		float		epsilon = 0.00001f;
		
		// A larger _gyroUnitValue reaches the clamps with less physical tilt.
		acc *= _gyroUnitValue;
		
		if(acc >= 90.0f)
		{
			// Tan at exactly ±90 degrees is unbounded, so the angle is kept one epsilon inside.
			acc = 90.0f - epsilon;
		}
		else if(acc <= -90.0f)
		{
			acc = -90.0f + epsilon;
		}
		
		// 45 degrees gives a factor of 1.0 and 0 degrees gives 0.
		degree = Mathf.Tan(acc * Constants.GeneralConstants._DEG2RAD);
		_tmpVec[0].Set(0.0f, 0.0f, 0.0f);
		_tmpVec[0].x = degree;
		
		if(_tmpVec[0].x > 1.35f)
		{
			_tmpVec[0].x = 1.35f;
		}
		else if(_tmpVec[0].x < -1.35f)
		{
			_tmpVec[0].x = -1.35f;
		}
		
		dist = _rectClient.Width() * jumpDistance;
		jumpAmount = targetFps * jumpDuration;
		
		// A zero jump amount or zero tilt returns 0 before dividing, and also leaves the FPS
		// monitor's value unchanged.
		if(jumpAmount == 0 || _tmpVec[0].x == 0)
			return 0f;
		
		_fpsMonitor.AccelX = _tmpVec[0].x;

		// Example: a base step of 0.167 and a factor of -0.5 give -0.083, a step in the opposite
		// direction.
		targetEachFrame = dist / jumpAmount * _tmpVec[0].x;
		return targetEachFrame;
	}

	protected void OnAccelerlometer()
	{
		if (_jellyking.IsPlaying())
		{
			float targetEachFrame = GetAccelerometer();

			// The signed step goes to OnRight whatever its sign; tilting the other way gives a
			// negative value.
			_jellyking.OnRight(targetEachFrame);
		}
	}

	protected void Hittest(HittestInfo hi)
	{
		// Writes the map's hit result and hit list back into the info object the player passed,
		// which the player reads after raising the action.
		hi.result = _map.Hittest(hi.layerMask, hi.queryBBox, ref hi.hitObjsEx);
	}

	protected void Hittest(HittestSingleInfo hi)
	{
	}

	protected void HittestForMagnet(HittestMagnetInfo hi)
	{
		// Same pattern as Hittest, using the magnet radius for the query.
		hi.result = _map.HittestForMagnet(hi.radius, hi.queryBBox, ref hi.hitObjs);
	}

	protected void OnForwardJellyking(ScrollInfo scroll)
	{
		// Moves the running-line indicator and refreshes the score label on each forward step.
		_map.UpdateRunningLine(scroll.scrollVal);
		_ui.UpdateScore();

		// Achievements are checked once every _distanceAchievement of scroll;
		// _achievementChecksPassed counts the thresholds already passed.
		float _distance = _distanceAchievement * _achievementChecksPassed;

		// Example: _distanceAchievement 100 with 2 checks passed gives 200; scrollVal 250 leaves
		// 50 and no check, scrollVal 301 leaves 101 and checks once. Only one threshold is counted
		// per call.
		if (scroll.scrollVal - _distance > _distanceAchievement)
		{
			LoginManager.CheckAchievement(UserDataManager.instance.Score);
			_achievementChecksPassed++;
		}
	}

	protected void ReserveRecallInit()
	{
		// Forwards the map's recall request to the player.
		_jellyking.ReserveRecallInit();
	}

	protected void OnRecallInit()
	{
		// Shifts the rectangle so its center lands on the origin, moves the camera with it, and
		// gives player and map the same offset; a center at (0, 250) gives an offset of (0, -250).
		// The stage number is shown afterwards.
		_tmpVec[0].Set(0.0f, 0.0f, 0.0f);
		_tmpVec[1].Set(	_tmpVec[0].Vec.x - _rectClient.Center().x,
		                _tmpVec[0].Vec.y - _rectClient.Center().y,
		                0.0f);
		
		_rectClient.Translate(_tmpVec[1].Vec);
		SyncMainCam();
		
		_jellyking.OnRecallInit(_tmpVec[1]);
		_map.OnRecallInit(_tmpVec[1]);
		StageNumberFadein(UserDataManager.instance.CurrentStage);
	}

	// bChangeBg == false==> called at reset
	protected void ChangedStage(bool bChangeBg = true)
	{
		MsgSetting jump_1 = GameDataManager.GetSetting("jump_length_normal");
		MsgSetting jump_distance = GameDataManager.GetSetting("jump_distance");
		MsgSetting magnetRadius = GameDataManager.GetSetting("magnet_radius");


		// player config
		_jellyking.JumpDuration = UserDataManager.instance.GetCurrentStageJumpDuration();
		_jellyking.JumpLength = (jump_1 != null) ? jump_1.v_float : 4.0f;
		_jellyking.JumpDistance = (jump_distance != null) ? jump_distance.v_float : 1.0f;
		// magnet_radius is stored in tenths, so 25 becomes 2.5.
		_jellyking.MagnetRadius = (magnetRadius != null) ? magnetRadius.v_int * 0.1f : 2.0f;
		_jellyking.ChangedStage();

		if (bChangeBg)
		{
			// Cycles backgrounds by stage: stages 1 to 6 use bg_1 to bg_6, and stage 7 wraps to
			// bg_1.
			uint _bgIndex = ((UserDataManager.instance.CurrentStage - 1) % _NUM_BG_IMAGE) + 1;

			string _bgName = string.Format("Bg/bg_{0}", _bgIndex);
			BackgroundFadeInOut(_bgName);
		}
	}

	protected void StageNumberFadein(uint stageNumber)
	{
		// Slides the number down from y 40 to 0 while fading it in over _popDuration.
		// OnCompleteFadein then starts the hold and fade-out.
		_stageNumber.SetActive(true);

		_stageIndex.text = string.Format("{0}", stageNumber);

		Vector3 pos1, pos2;
		float tmp = 0.0f;
		// The label shifts left as the digit count grows: 6, -1, -10 and -17 for one to four
		// digits, and 0 for any other length.
		switch (_stageIndex.text.Length)
		{
			case 1:
				tmp = 6.0f;
				break;
			case 2:
				tmp = -1.0f;
				break;
			case 3:
				tmp = -10.0f;
				break;
			case 4:
				tmp = -17.0f;
				break;
		}

		_tmpVec[0].Set(tmp, 40.0f, 0.0f);
		pos1 = _tmpVec[0].Vec;
		_tmpVec[0].Set(tmp, 0.0f, 0.0f);
		pos2 = _tmpVec[0].Vec;
		
		_stageNumber.transform.localPosition = pos1;		
		iTween.MoveTo(_stageNumber, iTween.Hash( 
		                                        "position", pos2, 
		                                        "isLocal", true,
		                                        "time", _popDuration,
		                                        "easetype", iTween.EaseType.easeOutCubic,
		                                        "onComplete", "OnCompleteFadein",
		                                        "oncompletetarget", gameObject
		                                        ));
		
		iTween.ValueTo(_stageNumber, iTween.Hash(	"from", 0.0f,
		                                         	"to", 1.0f,
		                                        	"time", _popDuration,
		                                         	"looptype", iTween.LoopType.none,
		                                         	"easetype", iTween.EaseType.linear,
		                                        	"onupdate", "OnUpdateStageFontAlpha",
		                                        	"onupdatetarget", gameObject
		                                        	));
	}

	protected IEnumerator StageNumberFadeout()
	{
		// Holds the number for three times _pauseDuration of scaled time (0.6 s), then slides it
		// to y -40 and fades it out; OnCompleteFadeout hides it.
		float delta = 0.0f;
		while (delta < _pauseDuration * 3)
		{
			delta += Time.deltaTime;
			yield return null;
		}
		
		float tmp = 0.0f;
		switch (_stageIndex.text.Length)
		{
			case 1:
				tmp = 6.0f;
				break;
			case 2:
				tmp = -1.0f;
				break;
			case 3:
				tmp = -10.0f;
				break;
			case 4:
				tmp = -17.0f;
				break;
		}

		_tmpVec[0].Set(tmp, -40.0f, 0.0f);
		Vector3 posEnd = _tmpVec[0].Vec;
		
		iTween.MoveTo(_stageNumber, iTween.Hash(	"position", posEnd, 
		                                         	"isLocal", true,
		                                         	"time", _popDuration,
		                                         	"easetype", iTween.EaseType.easeOutCubic,
		                                         	"onComplete", "OnCompleteFadeout",
		                                        	"oncompletetarget", gameObject
		                                         	));
		
		iTween.ValueTo(_stageNumber, iTween.Hash(	"from", 1.0f,
		                                         	"to", 0.0f,
		                                         	"time", _popDuration,
		                                         	"looptype", iTween.LoopType.none,
		                                         	"easetype", iTween.EaseType.linear,
		                                         	"onupdate", "OnUpdateStageFontAlpha",
		                                         	"onupdatetarget", gameObject
		                                         	));
		yield break;
	}

	protected void OnUpdateStageFontAlpha(float value)
	{
		// Applies the tweened alpha to the first label and sprite under the stage number object.
		UILabel _label = _stageNumber.GetComponentInChildren<UILabel>();
		UISprite _sprite =  _stageNumber.GetComponentInChildren<UISprite>();

		if (_sprite != null)
			_sprite.alpha = value;
		if (_label != null)
			_label.alpha = value;
	}

	protected void OnCompleteFadein()
	{
		StartCoroutine(StageNumberFadeout());
	}

	protected void OnCompleteFadeout()
	{
		_stageNumber.SetActive(false);
	}

	protected void PopFloatingScore(float dist)
	{
		Vector3 pos;
		// Example: with a multiplier of 10, a distance of 12.34 gives (int)(123.9) = 123; the +0.5
		// rounds to the nearest integer for positive values.
		float runningmult = Constants.GeneralConstants._RUNNING_MULT;

		int	score = (int)(dist * runningmult + 0.5f);

		GameObject prefab = GameDataManager.instance.GetGameObject(BaseObject.ObjectType.FloatingScore);
		// Nothing is shown without a prefab or when the rounded score is zero or less.
		if (prefab == null || score <= 0)
			return;

		_floatingScore = Instantiate(prefab) as GameObject;
		if (_floatingScore != null)
		{
			UILabel scoreLabel = _floatingScore.GetComponentInChildren<UILabel>();
			scoreLabel.text = string.Format("{0}", score);

			// Starts at local y -120 in the client area, then slides up to -80 while fading in;
			// after a one-second hold it slides to -40 while fading out.
			_tmpVec[0].Set(0.0f, -120.0f, 0.0f);
			_floatingScore.transform.parent = _uiClient.transform;
			_floatingScore.transform.localPosition = _tmpVec[0].Vec;
			_floatingScore.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

			_tmpVec[0].Set(0.0f, -80.0f, 0.0f);
			pos = _tmpVec[0].Vec;
			
			iTween.MoveTo(_floatingScore, iTween.Hash(
			                                          "position", pos,
			                                          "isLocal", true,
			                                          "time", _noticeDispDuration,
			                                          "easetype", iTween.EaseType.easeOutCubic,
			                                          "onComplete", "OnCompletePopFloatingScore",
			                                          "oncompleteparams", _floatingScore,
			                                          "oncompletetarget", gameObject
			                                          ));
			
			iTween.ValueTo(_floatingScore,iTween.Hash(
			                                          "from", 0.0f,
			                                          "to", 1.0f,
			                                          "time", _noticeDispDuration,
			                                          "looptype", iTween.LoopType.none,
			                                          "easetype", iTween.EaseType.linear,
			                                          "onupdate", "OnUpdateFloatingFontAlpha",
			                                          "onupdatetarget", gameObject
			                                          ));
		}
	}

	protected void OnCompletePopFloatingScore()
	{
		// CancelInvoke restarts the one-second hold whenever another score finishes popping.
		CancelInvoke("DepopFloatingScore");
		Invoke("DepopFloatingScore", 1.0f);
	}

	protected void DepopFloatingScore()
	{
		if (_floatingScore != null)
		{
			_tmpVec[1].Set(0.0f, -40.0f, 0.0f);
			
			iTween.MoveTo(_floatingScore, iTween.Hash(
			                                          "position", _tmpVec[1].Vec,
			                                          "isLocal", true,
			                                          "time", _noticeDispDuration,
			                                          "easetype", iTween.EaseType.linear,
			                                          "onComplete", "OnCompleteDepopFloatingScore",
			                                          "oncompletetarget", gameObject
			                                          ));
			
			iTween.ValueTo(_floatingScore, iTween.Hash(
			                                           "from", 1.0f,
			                                           "to", 0.0f,
			                                           "time", _noticeDispDuration,
			                                           "looptype", iTween.LoopType.none,
			                                           "easetype", iTween.EaseType.linear,
			                                           "onupdate", "OnUpdateFloatingFontAlpha",
			                                           "onupdatetarget", gameObject
			                                           ));
		}
	}

	protected void OnUpdateFloatingFontAlpha(float value)
	{
		UILabel _label = _floatingScore.GetComponentInChildren<UILabel>();
		UISprite _sprite =  _floatingScore.GetComponentInChildren<UISprite>();
		
		if (_label != null)
			_label.alpha = value;
		if (_sprite != null)
			_sprite.alpha = value;
	}

	protected void OnCompleteDepopFloatingScore()
	{
		// Stops remaining tweens, destroys the label, then tells the map the score display is
		// gone.
		iTween.Stop(_floatingScore);
		Destroy(_floatingScore);
		_floatingScore = null;
		
		_map.OnDepopFloatingScore();
	}

	protected void OnScrollMap(ScrollInfo scroll)
	{
		// A positive scroll moves up and a negative one moves down; values within the pico epsilon
		// of zero are ignored.
		bool isDown = (scroll.scrollVal < 0) ? true : false;

		if (Mathf.Abs(scroll.scrollVal) < Constants.GeneralConstants._singleFloatEpsilonPico)
			return;
		
		if (!isDown)
		{
			// Only upward scrolls check for a change of direction, and a change forces the player
			// to fall; upward scrolls also drive the falling clouds.
			if (_map.CheckChangeDirection(isDown))
			{
				_jellyking.StartForceToFall();
			}
			
			_bgTheme.FallClouds(scroll.scrollVal);
		}

		// scroll background/terrains/items/obstacles
		_map.OnScrollMap(scroll.scrollVal, scroll.moveVal, isDown, UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnFever), _jellyking.IsResurrection());

		OnUIScroll(scroll);

		// sync coordinate of main camera
		_tmpVec[0].Set(0.0f, -scroll.scrollVal, 0.0f);
		_rectClient.Translate(_tmpVec[0].Vec);
		
		SyncMainCam();
	}

	protected void OnUIScroll(ScrollInfo scroll)
	{
		// CritLine
		_tmpVec[0].Set(0.0f, 0.0f, 0.5f);
		// Projects world y 0 and world y scrollVal through the main camera's viewport into UI
		// local space; the difference in y is how far the crit line moves on screen.
		Vector3 _viewport = _mainCam.WorldToViewportPoint(_tmpVec[0].Vec);
		Vector3 _ray = _uiCam.ViewportToWorldPoint(_viewport);

		Vector3 posCrit = _ui.transform.worldToLocalMatrix.MultiplyPoint(_ray);
		posCrit.z = 0.0f;
		
		_tmpVec[0].Set(0.0f, scroll.scrollVal, 0.5f);
		_viewport = _mainCam.WorldToViewportPoint(_tmpVec[0].Vec);
		_ray = _uiCam.ViewportToWorldPoint(_viewport);

		Vector3 posSync = _ui.transform.worldToLocalMatrix.MultiplyPoint(_ray);
		posSync.z = 0.0f;

		_tmpVec[0].Set(posSync - posCrit);
		
		_ui.OnScrollCritLine(_tmpVec[0].y);
	}

	protected void OnTurnOver()
	{
		// A turn-over always reports a downward direction change to the map.
		_map.CheckChangeDirection(true);
	}

	protected void OnHitGround(HitObjectInfo hoi)
	{
		if(hoi.bo != null)
		{
			// A ground hit with no object attached changes nothing; otherwise it also breaks the
			// flower combo.
			_map.OnHitGround(hoi.bo);
			_comboCount = 0;
		}
	}
	
	protected void OnGainItem(HitObjectInfo hoi)
	{
		// A null object casts to null and is skipped.
		MapItem	item = (MapItem)hoi.bo;
		if(item != null)
		{
			switch(hoi.bo.Type)
			{
			case BaseObject.ObjectType.Gold:
				// Gold always leaves the map; sound and label update only when the player accepts
				// it.
				OnGainBonusItem(item);
				_map.OnGainItem(hoi.bo);
				if (_jellyking.OnGainGold(item))
				{
					_ui.UpdateGold();
					if (SoundManager.instance != null)
						SoundManager.instance.PlayFx(FX.Coin);
				}
				break;
			case BaseObject.ObjectType.PotionSmall:
				OnGainBonusItem(item);
				// An accepted potion flies to the UI, and the depop and HP update wait for its
				// EndGainEffect. A refused potion is removed from the map right away.
				if(_jellyking.OnGainPotion(item))
				{
					item.OnItemAIActionCommand = (act, _item) =>
					{
						if (act == MapItem.Action.EndGainEffect)
						{
							_item.DePopItem();
							_ui.UpdateHP();
						}
					};
					OnGainAnimation(item);
				}
				else
				{
					_map.OnGainItem(hoi.bo);
					_ui.UpdateHP();
				}
				break;
			case BaseObject.ObjectType.Bubble_J:
			case BaseObject.ObjectType.Bubble_E:
			case BaseObject.ObjectType.Bubble_LL:
			case BaseObject.ObjectType.Bubble_LR:
			case BaseObject.ObjectType.Bubble_Y:
				OnGainBonusItem(item);
				// Bubbles follow the same accept-or-remove pattern as potions, refreshing the
				// bubble display instead of HP.
				if(_jellyking.OnGainBubble(item))
				{
					item.OnItemAIActionCommand = (act, _item) =>
					{
						if (act == MapItem.Action.EndGainEffect)
						{
							_item.DePopItem();
							_ui.UpdateBubbles();
						}
					};
					OnGainAnimation(item);
					if (SoundManager.instance != null)
						SoundManager.instance.PlayFx(FX.TakeAlphabet);
				}
				else
				{
					_map.OnGainItem(hoi.bo);
					_ui.UpdateBubbles();
				}
				break;
			case BaseObject.ObjectType.Flower:
				// Flowers only feed the combo; they are not removed from the map or counted for
				// the terrain's perfect bonus here.
				OnComboItem();
				break;
			case BaseObject.ObjectType.Boost:
				// Power-ups remove the item from the map first, then apply it to the player and
				// play their sound; only boost also counts toward the perfect bonus.
				OnGainBonusItem(item);
				_map.OnGainItem(hoi.bo);
				_jellyking.OnGainBoost(item);
				if (SoundManager.instance != null)
					SoundManager.instance.PlayFx(FX.TakeBerry);
				break;
			case BaseObject.ObjectType.Ninja:
				_map.OnGainItem(hoi.bo);
				_jellyking.OnGainNinja(item);
				if (SoundManager.instance != null)
					SoundManager.instance.PlayFx(FX.TakeNinja);
				break;
			case BaseObject.ObjectType.Overwhelming:
				_map.OnGainItem(hoi.bo);
				_jellyking.OnGainOverwhelming(item);
				if (SoundManager.instance != null)
					SoundManager.instance.PlayFx(FX.TakeOverwhelming);
				break;
			case BaseObject.ObjectType.Jetpack:
				_map.OnGainItem(hoi.bo);
				_jellyking.OnGainJetpack(item);
				if (SoundManager.instance != null)
					SoundManager.instance.PlayFx(FX.TakeRocket);
				break;
			case BaseObject.ObjectType.Giant:
				_map.OnGainItem(hoi.bo);
				_jellyking.OnGainGiant(item);
				if (SoundManager.instance != null)
					SoundManager.instance.PlayFx(FX.TakeGiant);
				break;
			case BaseObject.ObjectType.Magnet:
				_map.OnGainItem(hoi.bo);
				_jellyking.OnGainMagnet(item);
				if (SoundManager.instance != null)
					SoundManager.instance.PlayFx(FX.TakeMagnet);
				break;
			case BaseObject.ObjectType.Bubble_Pet1:
			case BaseObject.ObjectType.Bubble_Pet2:
			case BaseObject.ObjectType.Bubble_Pet3:
			case BaseObject.ObjectType.Bubble_Pet4:
			case BaseObject.ObjectType.Bubble_Pet5:
			case BaseObject.ObjectType.Bubble_Pet6:
			case BaseObject.ObjectType.Bubble_Pet7:
			case BaseObject.ObjectType.Bubble_Pet8:
			case BaseObject.ObjectType.Bubble_Pet9:
			case BaseObject.ObjectType.Bubble_Pet10:
				// Any of the ten pet bubbles leaves the map and is added to the player as a pet.
				_map.OnGainItem(hoi.bo);
				_jellyking.AddPet(item);
				if (SoundManager.instance != null)
					SoundManager.instance.PlayFx(FX.TakePet);
				break;
			}
		}
	}

	protected void OnGainBonusItem(MapItem mi)
	{
		// Only items whose parent is exactly a MapTerrain, not a subclass, with countable items
		// turned on take part in the perfect bonus.
		if (mi != null && mi.Parent != null
			&& mi.Parent.GetType() == typeof(MapTerrain) && mi.Parent.IsObjectStatOn((BaseObject.ObjectStat)MapTerrain.TerrainStat.SetCountableItem)
			)
		{
			MapTerrain mt = (MapTerrain)mi.Parent;
			mt.DecreaseCountableItem();

			// When the terrain's last countable item is taken, a Perfect object pops and its
			// reward, from "reward_perfect" with a default of 5000, waits hidden until revealed.
			if (mt.IsEmptyCountableItem())
			{
				MsgSetting perfect = GameDataManager.GetSetting("reward_perfect");
				int perfectReward = (perfect != null) ? perfect.v_int : 5000;
				
				UIObject perfectObj = (UIObject)GameDataManager.instance.FetchObject(BaseObject.ObjectType.UIPerfect);
				UIObject rewardObj = (UIObject)GameDataManager.instance.FetchObject(BaseObject.ObjectType.UIReward);
				// Pooled objects that are missing or already popping are skipped, and in that case
				// the terrain's count is not reset.
				if (perfectObj != null && rewardObj != null && !_assocObj2UIObj.ContainsKey(perfectObj))
				{
					_assocObj2UIObj.Add(perfectObj, rewardObj);
					
					// The reward stays hidden at 0.3 scale until OnDelayPopObject reveals it.
					_tmpVec[1].Set(0.3f, 0.3f, 1.0f);
					rewardObj.Object.transform.localScale = _tmpVec[1].Vec;
					
					rewardObj.Set(BaseObject.ObjectType.UIReward, (uint)perfectReward);
					rewardObj.Object.SetActive(false);
					
					perfectObj.Set(BaseObject.ObjectType.UIPerfect, 0);
					PopObject(perfectObj, 1);
					
					mt.ResetCountableItem();
				}
			}
		}
	}

	protected void OnComboItem()
	{
		_comboCount++;

		// Example: with _critCombo 3 and a reward of 100, the third flower pops 300 and a fifth
		// pops 500, as long as the fetched combo object is not already popping.
		if (_critCombo > 0 && _comboCount >= _critCombo)
		{
			MsgSetting combo = GameDataManager.GetSetting("reward_combo");
			int	comboReward = (combo != null) ? combo.v_int : 100;
			UIObject comboObj = (UIObject)GameDataManager.instance.FetchObject(BaseObject.ObjectType.UICombo);
			UIObject rewardObj = (UIObject)GameDataManager.instance.FetchObject(BaseObject.ObjectType.UIReward);
			if (comboObj != null && rewardObj != null && !_assocObj2UIObj.ContainsKey(comboObj))
			{
				_assocObj2UIObj.Add(comboObj, rewardObj);
				
				UILabel comboCount = comboObj.Object.transform.Find("comboCount").GetComponent<UILabel>();
				comboCount.text = _comboCount.ToString();
				
				comboObj.Set(BaseObject.ObjectType.UICombo, 0);
				rewardObj.Set(BaseObject.ObjectType.UIReward, (uint)(_comboCount * comboReward));
				
				_tmpVec[1].Set(0.3f, 0.3f, 1.0f);
				rewardObj.Object.SetActive(false);
				rewardObj.Object.transform.localScale = _tmpVec[1].Vec;
				
				// The digit count of the combo number shifts the pop position.
				PopObject(comboObj, comboCount.text.Length);
			}
		}
	}

	protected void PopObject(UIObject obj, int length = 1)
	{
		// Starts at x = (length - 1) × 5 (5 for two digits) and y 15 at 0.8 scale, then eases to
		// the origin at full scale over _pauseDuration before DelayPopObject runs.
		float tmp = (length - 1) * 5;
		_tmpVec[0].Set(tmp, 15.0f, 0.0f);
		_tmpVec[1].Set(0.8f, 0.8f, 1.0f);
		_tmpVec[2].Set(0.0f, 0.0f, 0.0f);
		
		obj.Object.SetActive(true);
		obj.Object.transform.localPosition = _tmpVec[0].Vec;
		obj.Object.transform.localScale = _tmpVec[1].Vec;
		obj.Object.transform.localRotation = Quaternion.Euler(_tmpVec[2].Vec);
		_tmpVec[0].Set(0.0f, 0.0f, 0.0f);
		_tmpVec[1].Set(1.0f, 1.0f, 1.0f);
		
		Vector3 tmpPos = _tmpVec[0].Vec;
		Vector3 tmpScale = _tmpVec[1].Vec;
		
		iTween.ScaleTo(obj.Object, iTween.Hash(
		                                       "scale", tmpScale,
		                                       "isLocal", true,
		                                       "time", _pauseDuration, 
		                                       "easetype", iTween.EaseType.linear
		                                       ));
		
		iTween.MoveTo(obj.Object, iTween.Hash(
		                                      "position", tmpPos,
		                                      "isLocal", true,
		                                      "time", _pauseDuration, 
		                                      "easetype", iTween.EaseType.easeInCubic,
		                                      "onComplete", "DelayPopObject",
		                                      "oncompletetarget", gameObject,
		                                      "oncompleteparams", obj
		                                      ));
	}

	protected void DelayPopObject(UIObject obj)
	{
		// Turns iTween's completion message into a coroutine, passing the popped object through
		// oncompleteparams.
		StartCoroutine(OnDelayPopObject(obj));
	}

	protected IEnumerator OnDelayPopObject(UIObject obj)
	{
		yield return new WaitForSeconds(_noticeDispDuration);
		
		float delta = 0;
		float halfDuration = _pauseDuration;
		// The step is spread over the frames expected in _pauseDuration; at 60 fps that is 12
		// frames of 7.5 degrees. The loop itself ends on elapsed scaled time, and the angle is
		// clamped at 90.
		float cntFrame = Constants.AppSetting._targetFps * halfDuration;
		float inc = 90.0f / cntFrame;
		while(delta < halfDuration)
		{
			_tmpVec[3].Set(obj.Object.transform.localRotation.eulerAngles);
			_tmpVec[3].x += inc;
			if(_tmpVec[3].x >= 90.0f)
			{
				_tmpVec[3].x = 90.0f;
			}
			obj.Object.transform.localRotation = Quaternion.Euler(_tmpVec[3].Vec);
			
			delta += Time.deltaTime;
			yield return null;
		}
		// The popped object is hidden once it has turned edge-on, and its reward is shown in its
		// place.
		obj.Object.SetActive(false);

		UIObject rewardObj = null;
		if (_assocObj2UIObj.TryGetValue(obj, out rewardObj))
		{
			_tmpVec[2].Set(0.0f, 0.0f, 0.0f);
			
			rewardObj.Object.SetActive(true);
			rewardObj.Object.transform.localPosition = _tmpVec[2].Vec;
			
			delta = 0.0f;
			
			// The reward starts at -90 degrees about x; each frame adds the step to the read-back
			// x angle and clamps anything above 0 to 0.
			_tmpVec[3].Set(-90.0f, 0.0f, 0.0f);
			rewardObj.Object.transform.localRotation = Quaternion.Euler(_tmpVec[3].Vec);
			
			yield return null;
			
			while(delta < halfDuration)
			{
				_tmpVec[3].Set(rewardObj.Object.transform.localRotation.eulerAngles);
				_tmpVec[3].x += inc;
				if(_tmpVec[3].x > 0.0f)
				{
					_tmpVec[3].x = 0.0f;
				}
				rewardObj.Object.transform.localRotation = Quaternion.Euler(_tmpVec[3].Vec);
				
				delta += Time.deltaTime;
				yield return null;
			}
			yield return null;

			// Hands both objects to the UI, whose FinishGainAni action comes back into
			// OnFinishGainAni.
			_ui.OnGainItemAnimation(obj, rewardObj);
		}
		yield break;
	}

	protected void OnFinishGainAni(BaseObject bo)
	{
		// bo is a key of _assocObj2UIObj, a popped combo or perfect object of exactly type
		// UIObject. The value found for it is the reward object.
		if(bo != null && bo.GetType() == typeof(UIObject))
		{
			UIObject _obj = (UIObject)bo;
			UIObject _perfect = null;
			if (_assocObj2UIObj.TryGetValue(_obj, out _perfect))
			{
				uint reward = 0;
				// Gold is granted and both objects are returned to the pool only while the reward
				// object is active; in every case the dictionary entry is dropped.
				if (_perfect != null && _perfect.Object.activeSelf)
				{
					if (_perfect.GetReward(ref reward))
					{
						UserDataManager.instance.GainGold(reward);
						_ui.UpdateGold();
					}

					_perfect.Object.SetActive(false);
					GameDataManager.instance.ReturnObject(_perfect);
					GameDataManager.instance.ReturnObject(_obj);
				}
				_assocObj2UIObj.Remove(_obj);
			}
		}
	}

	protected void ForceReturnUIObjs()
	{
		// Keys are copied out first because OnFinishGainAni removes entries, and changing a
		// Dictionary while enumerating it throws.
		foreach (KeyValuePair<UIObject, UIObject> pair in _assocObj2UIObj)
		{
			_tmpRepos.Add(pair.Key);
		}
		
		for(int i=0; i<_tmpRepos.size; i++)
		{
			OnFinishGainAni(_tmpRepos[i]);
		}
		_tmpRepos.Clear();
	}

	protected void OnGainAnimation(MapItem mi)
	{
		// Converts the item's world position to a viewport point so the UI can start the gain
		// animation from the same spot on screen.
		if(mi.Object != null)
		{
			_tmpVec[0].Set(mi.Object.transform.position);
			Vector3 _viewport = _mainCam.WorldToViewportPoint(_tmpVec[0].Vec);
			
			_ui.OnGainItemAnimation(mi, _viewport);
		}
	}

	protected void OnDamage(ScrollInfo value)
	{
		OnDamage(value.scrollVal);
	}

	protected void OnDamage(float damage)
	{
		// Players with the ImmuneDamage stat take no damage. Each accepted hit restarts the damage
		// emotion and immunity, and only a damage above the pico epsilon shakes the camera.
		if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.ImmuneDamage))
		{
			float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

			_jellyking.OnDamage(damage);
			_jellyking.StartDamageEmotion();
			_jellyking.StartImmuneDamage();

			_ui.UpdateHP();

			if (damage > epsilon)
			{
				StartCoroutine(ShakeMainCam());
			}
		}
	}

	protected void OnFever()
	{
		MsgSetting fever_duration = GameDataManager.GetSetting("fever_duration");
		float durationFever = (fever_duration != null) ? fever_duration.v_float : 5.0f;

		// A new fever restarts the timer, so repeated fevers extend it; the duration comes from
		// "fever_duration", default 5 seconds.
		CancelInvoke("StopFever");

		_jellyking.OnFever();
        _map.SetJellykingFever();
		Invoke("StopFever", durationFever);
	}

	protected void StopFever()
	{
		_jellyking.StopFever();
        _map.ResetJellykingFever();
		_ui.UpdateBubbles();
	}

	protected void OnGameOver()
	{

		// Turns the start time into elapsed play time: starting at 10 and dying at 40 leaves 30.
		UserDataManager.instance.PlayTime = Time.time - UserDataManager.instance.PlayTime;
		UserDataManager.instance.HP = 0.0f;
		_ui.UpdateHP();
		// Counts toward the share reward; OnResurrection gives it back.
		_numRegame--;

		UserDataManager.instance.AddStat(UserDataManager.UserStat.NeedToSaveServer);
		UserDataManager.instance.SaveUser();

		// Pending combo/perfect pops are settled before the dialog opens, granting rewards whose
		// objects are already visible.
		ForceReturnUIObjs();

		OpenGameoverDialog();
	}

	protected void OnResurrection()
	{
		_jellyking.OnResurrection();
		_bgTheme.Reset(null);

		// Turns elapsed time back into a shifted start time: 30 elapsed and resuming at 45 gives
		// 15, so a game over at 70 reports 55 in total.
		UserDataManager.instance.PlayTime = Time.time - UserDataManager.instance.PlayTime;

		MapTerrain mt = _map.GetCurrentTerrainLower();

		// A small potion and a jetpack are fetched, placed at the origin on the current lower
		// terrain, and run through OnGainItem as if picked up.
		_tmpHoi.act = Jellyking.Action.GainItem;

		// small potion
		_tmpVec[0].Set(0.0f, 0.0f, 0.0f);
		MapItem smallPotion = (MapItem)GameDataManager.instance.FetchObject(BaseObject.ObjectType.PotionSmall);
		if (smallPotion != null)
		{
			smallPotion.Set(BaseObject.ObjectType.PotionSmall, _tmpVec[0], 1.0f, mt);
			smallPotion.SetReward(1.0f);

			_tmpHoi.bo = smallPotion;
			OnGainItem(_tmpHoi);
		}

		MsgSetting jetpackGauge = GameDataManager.GetSetting("jepack_meter_on_resurrection");
		// Jetpack gauge on resurrection: the setting divided by _RUNNING_MULT, default 100.
		float jetpackGaugeOnRes = (jetpackGauge != null) ? jetpackGauge.v_int / Constants.GeneralConstants._RUNNING_MULT : 100.0f;

		// jetpack
		MapItem jetpack = (MapItem)GameDataManager.instance.FetchObject(BaseObject.ObjectType.Jetpack);
		if (jetpack != null)
		{
			jetpack.Set(BaseObject.ObjectType.Jetpack, _tmpVec[0], 1.0f, mt);
			jetpack.SetReward(jetpackGaugeOnRes);

			_tmpHoi.bo = jetpack;
			OnGainItem(_tmpHoi);
		}

		// Undoes OnGameOver's decrement and the save and game-over stats, since the run continues.
		_numRegame++;

		UserDataManager.instance.RemoveStat(UserDataManager.UserStat.NeedToSaveServer);
		UserDataManager.instance.RemoveStat(UserDataManager.UserStat.GameOver);
		UserDataManager.instance.SaveUser();
	}

	protected void StartTooltip()
	{
		// Shown only while the user data allows the ninja hint; each showing increments its count.
		if (UserDataManager.instance.IsProperToShowTutorialNinja())
		{
			string	tooltip = (StringTable.ExistString("str.msg.tooltip.ninja")) ? StringTable.Get("str.msg.tooltip.ninja") : "Touch!";
			_tooltip.Set(tooltip, _jellyking.transform);

			UserDataManager.instance.IncShowNinjaToturialCnt();
		}
	}

	protected void StopTooltip()
	{
		_tooltip.Reset();
	}

	protected void SetStage(int idxStage)
	{
		// Shows layer 0 at full alpha, hides and clears every other layer, and loads bg_((idx % 6)
		// + 1) into layer 0.
		_bgImages[0].SetActive(true);
		SetBgAlpha(0, 1.0f);
		
		for (int i = 1; i < _bgImages.Length; i++)
		{
			_bgImages[i].SetActive(false);
			SetBgAlpha(i, 0.0f);
		}

		SpriteRenderer _sp = _bgImages[0].GetComponent<SpriteRenderer>();
		if (_sp != null)
		{
			string _bgName = string.Format("Bg/bg_{0}", (idxStage % 6) + 1);
			_sp.sprite = Resources.Load(_bgName, typeof(Sprite)) as Sprite;
		}
	}

	protected void ChangingStage()
	{
		// Tells map and player the stage is changing and fades to the rainbow background.
		_map.OnStageChanging();
		_jellyking.OnStageChanging();

		string _bgName = string.Format("Bg/bg_rainbow");
		BackgroundFadeInOut(_bgName);
	}

	protected void BackgroundFadeInOut(string strBg)
	{
		// Loads the new sprite into layer 1, then cross-fades over one second: layer 0 from alpha
		// 1 to 0 and layer 1 from 0 to 1. OnCompleteFadeOut then copies the sprite into layer 0
		// and hides layer 1.
		_bgImages[1].SetActive(true);
		SpriteRenderer _sp = _bgImages[1].GetComponent<SpriteRenderer>();
		if (_sp != null)
		{
			_sp.sprite = Resources.Load(strBg, typeof(Sprite)) as Sprite;
		}
		
		// Fixed indices for the fade callbacks: OnUpdateFadeOut drives layer 0 and OnUpdateFadeIn
		// drives layer 1.
		_prevStage = 0;
		_nextStage = 1;

		iTween.ValueTo(gameObject, iTween.Hash(	"from", 1.0f,
		                                      	"to", 0.0f,
		                                      	"time", 1.0f,
		                                      	"looptype", iTween.LoopType.none,
		                                      	"easetype", iTween.EaseType.linear,
		                                      	"onupdate", "OnUpdateFadeOut",
		                                       	"onComplete", "OnCompleteFadeOut",
		                                       "onCompleteParams", _bgImages[_prevStage],
		                                       	"onupdatetarget", gameObject
		                                      ));
		
		iTween.ValueTo(gameObject, iTween.Hash(	"from", 0.0f,
		                                      	"to", 1.0f,
		                                      	"time", 1.0f,
		                                      	"looptype", iTween.LoopType.none,
		                                      	"easetype", iTween.EaseType.linear,
		                                      	"onupdate", "OnUpdateFadeIn",
		                                      	"onupdatetarget", gameObject
		                                       	));
	}

	protected void OnUpdateGameOver(float val)
	{
		if (_bgFadeout != null)
		{
			SetUISpriteAlpha(_bgFadeout, val);
		}
	}

	protected void OnUpdateFadeIn(float val)
	{
		SetBgAlpha(_nextStage, val);
	}

	protected void OnUpdateFadeOut(float val)
	{
		SetBgAlpha(_prevStage, val);
	}

	protected void OnCompleteFadeOut(GameObject bg)
	{
		// bg is layer 0. It takes the faded-in sprite and full alpha so the display looks the same
		// after layer 1 is hidden.
		SpriteRenderer _sp = bg.GetComponent<SpriteRenderer>();
		if (_sp != null)
		{
			_sp.sprite = _bgImages[1].GetComponent<SpriteRenderer>().sprite;
		}
		SetBgAlpha(0, 1.0f);
		
		if (_bgImages[1] != null && _bgImages[1].activeSelf)
			_bgImages[1].SetActive(false);
	}

	protected void SetBgAlpha(int idx, float val)
	{
		// Out-of-range indices and missing objects are ignored.
		if (idx >= 0 && idx < _bgImages.Length && _bgImages[idx] != null)
		{
			SetObjectAlpha(_bgImages[idx], val);
		}
	}

	protected void SetObjectAlpha(GameObject obj, float val)
	{
		if (obj != null)
		{
			SpriteRenderer _sp = obj.GetComponent<SpriteRenderer>();
			if (_sp != null)
			{
				Color c = _sp.color;
				c.a = val;
				_sp.color = c;
			}
		}
	}

	protected void SetUISpriteAlpha(GameObject obj, float val)
	{
		if (obj != null)
		{
			UISprite _sp = obj.GetComponent<UISprite>();
			if (_sp != null)
			{
				_sp.alpha = val;
			}
		}
	}

	protected void OpenGameoverDialog()
	{
		// Replaces any overlay left from an earlier game over.
		if (_bgFadeout != null)
		{
			Destroy(_bgFadeout);
		}
		
		_bgFadeout = Util.ShowDialog("UI/Bg_fadeout");

		
		
		GameObject dialog = Util.ShowDialog("UI/Dialog_result");
		_resultDlg = dialog.GetComponent<DialogResult>();

		if (_resultDlg != null)
		{
			bool isRecord = false;
			bool isReward = false;

			// A score above the stored maximum becomes the new maximum and marks the dialog as a
			// record.
			if (UserDataManager.instance.MaxScore < UserDataManager.instance.Score)
			{
				isRecord = true;
				UserDataManager.instance.MaxScore = UserDataManager.instance.Score;
			}
			
			// Evaluated after _numRegame was decremented in OnGameOver; a true result also refills
			// the count.
			isReward = CheckEligibilityForShareToReward(isRecord);


			int paidGem = 0;
			bool availableResurrection = _jellyking.IsAvailableToContinue();

			MsgSetting payGemWeight = GameDataManager.GetSetting("pay_gem_weight");
			MsgSetting payMaxgem = GameDataManager.GetSetting("pay_max_gem");
			MsgSetting payGemStart = GameDataManager.GetSetting("pay_gem_start");

			// Gem price per continue grows within one run. With start 10, weight 2 and max 50,
			// successive game overs cost 10, 20, 40, 50, 50. Reset sets the weight back to 0 for
			// the next run.
			if (payGemWeight != null && payMaxgem != null)
			{
				float weight = payGemWeight.v_float;
				float max = payMaxgem.v_float;

				if (UserDataManager.instance.WeightPayGem <= 0)
				{
					UserDataManager.instance.WeightPayGem = (payGemStart != null) ? payGemStart.v_float : 1;
				}
				else
				{
					UserDataManager.instance.WeightPayGem = UserDataManager.instance.WeightPayGem * weight;
					
					if (UserDataManager.instance.WeightPayGem > max)
					{
						UserDataManager.instance.WeightPayGem = max;
					}
				}

				// Truncates the weight to whole gems; without both settings the price stays 0.
				paidGem = (int)UserDataManager.instance.WeightPayGem;
				// When gems are priced, availableResurrection holds whether they can be paid; the
				// dialog is given true, offers every continue and refuses one the gems don't cover.
				if (paidGem > 0)
					availableResurrection = UserDataManager.instance.IsGemPayable((uint)paidGem);
				else
					paidGem = 0;
			}
			
			_resultDlg.SetResult(UserDataManager.instance.Score, UserDataManager.instance.PlayTime, 
			                     UserDataManager.instance.GainedGold, _jellyking.Object.Children, paidGem, 
			                     true, isRecord, isReward);
			// Dismissal callback: onResurrection asks to continue and _paidGem is the gem price
			// the dialog settled on.
			_resultDlg.OnDisMiss = (isBestRecord, onResurrection, _paidGem) =>
			{
				// relesae fadeout background
				if (_bgFadeout != null)
				{
					iTween.Stop(_bgFadeout);
					Destroy(_bgFadeout);
				}
				
				bool bGameOverProcess = true;
				if(onResurrection)
				{
					// start resurrection
					if (_paidGem > 0)
					{
						_ui.UpdateGem();
						
						OnResurrection();
						bGameOverProcess = false;
					}
					else if(UnityAdManager.instance.IsAdvertisementReady())
					{
						// Without gems, a ready advertisement is played with ReserveContinue set,
						// so its completion resurrects and a skip resets the game in
						// EndAdvertisement.
						if (OnAdvertisement())
						{
							// execution of advertisement succed
							// deal with state by what advertisement result is
							AddStat(SceneStat.ReserveContinue);
							bGameOverProcess = false;
						}
					}
					else
					{
						// No advertisement available: a notice pauses time until dismissed, and
						// the game-over path below still resets the game.
						string message = (StringTable.ExistString("str.msg.not.available.adv")) ? StringTable.Get("str.msg.not.available.adv") : "The video is not available now.";
						GameObject dlgNotice = Util.ShowDialog("UI/Dialog_notice", message);
						if (dlgNotice != null)
						{
							Time.timeScale = 0;
							Dialog dlg = dlgNotice.GetComponent<Dialog>();

							UserDataManager.instance.PushDialog(dlgNotice);
							if (dlg != null)
							{
								dlg.OnDisMiss = (confirm) =>
								{
									UserDataManager.instance.PopDialog();
									Time.timeScale = 1;
								};
							}
						}
					}
				}

				if (bGameOverProcess)
				{	
					// increase count to show advertisement next time
					MsgSetting enableAds = GameDataManager.GetSetting("advertisement_condition_enable");
					// Advertisement counting is on unless "advertisement_condition_enable" is 0.
					int		val_enableAds = (enableAds != null) ? enableAds.v_int : 1;
					
					if (val_enableAds != 0)
					{
						_currAccTime += UserDataManager.instance.PlayTime;
						UserDataManager.instance.NextAdCount--;
						// An advertisement triggers when the game-over counter runs out, or the
						// accumulated time or the score reaches its threshold. If the player can't
						// continue, the counter decrement is undone instead.
						if(UserDataManager.instance.NextAdCount <= 0 ||
						   (_condAccPlayTimeAds > 0 && (int)_currAccTime >= _condAccPlayTimeAds) ||
						   (_condScoreAds > 0 && UserDataManager.instance.Score >= _condScoreAds) )
						{
							if(_jellyking.IsAvailableToContinue())
								OnAdvertisement();
							else
								UserDataManager.instance.NextAdCount++;
						}
					}
					
					// announce best record on chat
					if (isBestRecord)
					{
						string userName = string.Empty;
						int chatLevel = 0;
						
						// A best record is announced in chat only when a chat name is available
						// and the score reaches "chat_announce_crit_record", default 70000.
						if (UserDataManager.instance.GetUserNameToChat(out userName, out chatLevel))
						{
							MsgSetting boundCrit = GameDataManager.GetSetting("chat_announce_crit_record");
							int criterion = (boundCrit != null) ? boundCrit.v_int : 70000;
							
							if (UserDataManager.instance.Score >= criterion)
							{
								string message1 = (StringTable.ExistString("str.msg.announce.record")) ? StringTable.Get("str.msg.announce.record") : "New High Record! {1:#,###}m by {0}";
								string message = string.Format(message1, userName, UserDataManager.instance.Score);
								
								MonoBehaviourSingleton<JJChatManager>.Instance.SendSystemMessage(message);
							}
						}
					}

					// A game that did not continue starts over from Reset.
					OnGameReset();
				}
				
				// Cleared so rank and comment callbacks arriving later skip the share dialog.
				_resultDlg = null;
			};

			_resultDlg.OnFinishResult = () =>
			{
				_ui.UpdateGold();
			};

			_resultDlg.OnSetRank = (userName, gainScore) =>
			{
				// The rank callback either opens the comment dialog first or goes straight to the
				// share dialog.
				IRankData newRank = new IRankData(userName, gainScore, false, (_bNeedComment, _nickName, _gainScore) =>
				{
					if (_bNeedComment)
					{
						GameObject dlgComment = Util.ShowCommentDialog(MonoBehaviourSingleton<RankingManager>.Instance.MyRank.comment);
						if (dlgComment != null)
						{
							UserDataManager.instance.PushDialog(dlgComment);
							
							DialogComment dlg = dlgComment.GetComponent<DialogComment>();
							if (dlg != null)
							{
								dlg.Set(userName, _gainScore);
								dlg.OnDisMiss = (name, score, comment) =>
								{
									// The comment dialog's result is submitted as the player's
									// score with comment, then the share dialog opens if the
									// result dialog is still up.
									IRankData me = new IRankData(name, score, false, null);

									MonoBehaviourSingleton<LoginManager>.Instance.SetMyScore(me, comment);

									if (_resultDlg != null)						
										_resultDlg.PopShareDialog();
								};
							}
							else
							{
								// A comment dialog without a DialogComment component is popped
								// from the dialog stack straight away.
								UserDataManager.instance.PopDialog();		// exception
							}
						}
					}
					else
					{
						if (_resultDlg != null)
							_resultDlg.PopShareDialog();
					}
				});
				MonoBehaviourSingleton<LoginManager>.Instance.SetRank(newRank);
			};

			// The overlay dims from alpha 0 to 0.5 over one second through OnUpdateGameOver.
			SetUISpriteAlpha(_bgFadeout, 0.0f);

			iTween.ValueTo(_bgFadeout, iTween.Hash(	"from", 0.0f,
			                                       	"to", 0.5f,
			                                       	"time", 1.0f,
			                                       	"looptype", iTween.LoopType.none,
			                                       	"easetype", iTween.EaseType.linear,
			                                       	"onupdate", "OnUpdateGameOver",
			                                       	"onupdatetarget", gameObject
			                                       ));

			// The dialog slides from the point at y Top() + Height() of the client rectangle to
			// the camera's center, both projected into UI local space.
			_tmpVec[0].Set(0.0f, (_rectClient.Top() + _rectClient.Height()), 0.5f);
			Vector3 _viewport = _mainCam.WorldToViewportPoint(_tmpVec[0].Vec);
			Vector3 _ray = _uiCam.ViewportToWorldPoint(_viewport);
			Vector3 posPopup = _ui.transform.worldToLocalMatrix.MultiplyPoint(_ray);
			posPopup.z = 0;
			
			
			_tmpVec[0].Set(_mainCam.transform.position);
			_viewport = _mainCam.WorldToViewportPoint(_tmpVec[0].Vec);
			_ray = _uiCam.ViewportToWorldPoint(_viewport);
			
			Vector3 posMain = _ui.transform.worldToLocalMatrix.MultiplyPoint(_ray);
			posMain.z = 0;

			_resultDlg.StartFadein(posPopup, posMain);
		}
	}

	protected void OnCompleteGameOverAni()
	{

	}

	protected void OnMapWarning(int warning)
	{
		// warning is a bitmask with one bit per column across the view; zero hides all markers.
		if (warning != 0)
		{
			int i, bit, groupWarning, beginWarning;
			float unit = Constants.GeneralConstants._GRID_DIVIDER;
			float objSize = _jellyking.GetComponent<Renderer>().bounds.size.x / unit;
			// Columns are a grid of the player's width divided by _GRID_DIVIDER. Example: a cell
			// size of 1.2 on width 10 gives 8 columns, then widened to 1.25 so they fill the width
			// exactly.
			int numColumns = (int)(_rectClient.Width() / objSize);
			
			objSize = _rectClient.Width() / numColumns;
			groupWarning = 0;
			beginWarning = 0;
			
			float centerX;
			// Markers sit at three quarters of the rectangle's Top().
			float deltaY = _rectClient.Top() * 3.0f / 4.0f;
			_tmpRect.Reset();
			
			for (i = 0; i < numColumns; i++)
			{
				// Example: bits 0, 1 and 3 pair columns 0 and 1 into one marker at the midpoint of
				// their centers; bit 3 has no partner and shows nothing.
				bit = (1 << i);
				if ((warning & bit) != 0)
				{
					groupWarning++;
					centerX = _rectClient.Left() + (objSize * i + objSize / 2);
					_tmpRect.Expand(centerX, deltaY);
				}
				
				// Every two set bits, adjacent or not, produce one marker at the center of their
				// span. Existing markers are reused in order and new ones are asked from the map.
				if (groupWarning >= 2)
				{
					if (beginWarning >= _warnings.size)
					{
						GameObject go = _map.CreateNewWarning();
						_warnings.Add(go);
					}
					else if (!_warnings[beginWarning].activeSelf)
					{
						_warnings[beginWarning].SetActive(true);
					}
					
					_warnings[beginWarning].transform.localPosition = _tmpRect.Center();
					
					beginWarning++;
					groupWarning = 0;
					_tmpRect.Reset();
				}
			}
		}
		else
		{
			// Hides every marker without destroying it, so later warnings can reuse it.
			for (int i = 0; i < _warnings.size; i++)
			{
				if (_warnings[i] != null && _warnings[i].activeSelf)
				{
					_warnings[i].SetActive(false);
				}
			}
		}
	}

	protected void OnInsertCritLine(float localY, float worldY)
	{
		// Converts the line's local y to a viewport point; the UI places a crit-line prefab for
		// it, keyed by the world y.
		_tmpVec[0].Set(0.0f, localY, 0.5f);
		Vector3 _viewport = _mainCam.WorldToViewportPoint(_tmpVec[0].Vec);
		_ui.InsertCritLine(worldY, _viewport, GameDataManager.instance.GetGameObject(BaseObject.ObjectType.CritLine));
	}

	protected void OnInsertRecordLine(float localY, float worldY)
	{
		// Same as OnInsertCritLine but with the record-line prefab.
		_tmpVec[0].Set(0.0f, localY, 0.5f);
		Vector3 _viewport = _mainCam.WorldToViewportPoint(_tmpVec[0].Vec);
		_ui.InsertCritLine(worldY, _viewport, GameDataManager.instance.GetGameObject(BaseObject.ObjectType.RecordLine));

	}

	protected void OnMoveRunningLine(float normDistance)
	{
		// The value is capped at 1. At the end, with a semi-boss present and no stage change under
		// way, the background switches to rainbow.
		if (normDistance >= 1.0f)
		{
			normDistance = 1.0f;
			
			if (_map.IsStatOn(MapManager.MapStatus.PopSemiBoss) && !_map.IsStatOn(MapManager.MapStatus.StageChanging))		// semi-boss exist
			{
				ChangingStage();
			}
		}
		
		_ui.OnMoveRunningLine(normDistance);
	}

	protected IEnumerator DelayFreeze()
	{
		// Waits one second of scaled time, then stops the player from jumping.
		float elapsed = 0.0f;
		while (elapsed < 1.0f)
		{
			elapsed += Time.deltaTime;
			yield return null;
		}
		
		_jellyking.SetJellykingNoJump();
	}

	protected void OnJellykingStart(float posY)
	{
		// Places the player at x 0 and the given y.
		_tmpVec[0].Set(0.0f, posY, 0.0f);
		_jellyking.Reposition(_tmpVec[0]);
	}

	protected IEnumerator ShakeMainCam()
	{
		// Duration and intensity come from Constants, with _popDuration and _pauseDuration as
		// fallbacks. Setting the ShakeMainCam flag lets camera moves during the shake update the
		// origin.
		if (_mainCam != null && _jellyking != null)
		{
			float duration = (_commonDef != null) ? _commonDef.mapConfig._camShakeDuration : _popDuration;
			float intensity = (_commonDef != null) ? _commonDef.mapConfig._camShakeIntensity : _pauseDuration;
			float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
			AddStat(SceneStat.ShakeMainCam);

			_posCamOrig.Set(_mainCam.transform.localPosition);
			_jellyking.GetComponent<Renderer>().material.color = _paralyzeClr;
			
			while (duration > epsilon)
			{
				// Time only counts down on frames with non-zero deltaTime, so a pause (time scale
				// 0) holds the shake.
				if (Time.deltaTime > epsilon)
				{
					// Each frame offsets the camera by a random point within a sphere of radius
					// intensity around the origin, and the sound object follows.
					_mainCam.transform.localPosition = _posCamOrig.Vec + UnityEngine.Random.insideUnitSphere * intensity;
					_mainSound.transform.localPosition = _mainCam.transform.localPosition;
					duration -= Time.deltaTime;
				}
					
				yield return null;
			}

			_mainCam.transform.localPosition = _posCamOrig.Vec;
			_mainSound.transform.localPosition = _mainCam.transform.localPosition;
			_jellyking.RevertColorNormal();
			RemoveStat(SceneStat.ShakeMainCam);
		}
		yield break;
	}

	protected IEnumerator GameStart()
	{
		// Reserved(s-t-a-r-t) letters in rain-form
		if (_gamestart != null)
		{
			// The root is parented to the map at its origin. The five letters start two units
			// below the view and rise one after another, 0.1 s apart, to local x -2, -1, 0, 1, 2.
			float initLeft = -2;
			
			_tmpVec[0].Set(0.0f, 0.0f, 0.0f);
			_gamestart[0].transform.parent = _map.gameObject.transform;
			_gamestart[0].transform.localPosition = _tmpVec[0].Vec;
			
			for (int i = 1; i < _gamestart.Length; i++)
			{
				_tmpVec[0].Set(0.0f, _rectClient.Bottom() - 2, 0.0f);
				_gamestart[i].transform.position = _tmpVec[0].Vec;
			}
			_gamestart[0].SetActive(true);
			
			for (int i = 1; i < _gamestart.Length; i++)
			{
				_tmpVec[1].Set(0.0f, 0.0f, 0.0f);
				_tmpVec[1].x = initLeft + (i - 1);
				
				iTween.MoveTo(_gamestart[i],
				              iTween.Hash(
				"position", _tmpVec[1].Vec, 
				"isLocal", true, 
				"time", _noticeDispDuration, 
				"easetype", iTween.EaseType.easeOutCubic,
				            "oncompletetarget", gameObject
				));
				
				float delta = 0.0f;
				while (delta < 0.1f)
				{
					delta += Time.deltaTime;
					yield return null;
				}
			}
			
			float begindelta = 0.0f;
			// Letters rest for _pauseDuration before disappearing.
			while (begindelta < _pauseDuration)
			{
				begindelta += Time.deltaTime;
				yield return null;
			}
			
			for (int i = 1; i < _gamestart.Length; i++)
			{
				Animator ani = _gamestart[i].GetComponentInChildren<Animator>();
				ani.SetInteger("status", (int)AnimationGamestart.Disappear);
				
				// Each letter gets its own scratch vector, _tmpVec[0] to [4], so their coroutines
				// don't overwrite each other; they start 0.05 s apart.
				StartCoroutine(DisappearStart(_gamestart[i], ani, _tmpVec[i - 1]));
				
				float delta = 0.0f;
				while (delta < 0.05f)
				{
					delta += Time.deltaTime;
					yield return null;
				}
			}
			
			int aniStat = 0;
			// Bits 0 to 4 mark letters 1 to 5 that are below the view's bottom; 31 means all five,
			// and only then does play start.
			while (aniStat != 31)
			{
				for (int i = 1; i < _gamestart.Length; i++)
				{
					int bit = 1 << (i - 1);
					if ((aniStat & bit) != bit)
					{
						if (_gamestart[i].transform.position.y < _rectClient.Bottom())
						{
							aniStat = (aniStat | bit);
						}
					}
				}
				
				yield return null;
			}
			
			// Play begins, then the root returns to the pool at its origin.
			StartPlaying();
			_gamestart[0].SetActive(false);
			_gamestart[0].transform.parent = _objPool.transform;
			_tmpVec[0].Set(0.0f, 0.0f, 0.0f);
			_gamestart[0].transform.localPosition = _tmpVec[0].Vec;
		}
		
		yield break;
	}

	protected IEnumerator DisappearStart(GameObject objTarget, Animator ani, Vector3f tmpVec)
	{
		// Polls until the animator enters "<letter name>_disappear", takes that clip's length, and
		// waits until the time since the coroutine began reaches it. The letter is then moved two
		// units below the view, which GameStart's bitmask loop waits for.
		float clipLength = float.MaxValue;
		bool bSet = false;
		float delta = 0;
		
		do
		{
			if (!bSet)
			{
				AnimatorStateInfo asi = ani.GetCurrentAnimatorStateInfo(0);
				string name = string.Format("Base Layer.{0}_disappear", objTarget.name);
				
				if (asi.IsName(name))
				{
					clipLength = asi.length;
					bSet = true;
				}
			}

			delta += Time.deltaTime;
			yield return null;
		} while (delta < clipLength);
		
		tmpVec.Set(objTarget.transform.position);
		tmpVec.y = _rectClient.Bottom() - 2;
		
		objTarget.transform.position = tmpVec.Vec;
	}

	protected void ResetRegameCount()
	{
		MsgSetting regame = GameDataManager.GetSetting("share_reward_pop_condition_regame");
		// Game overs before the share reward is offered, from "share_reward_pop_condition_regame",
		// default 3.
		_numRegame = (regame != null) ? regame.v_int : 3;
	}

	protected void ResetAdsCondition()
	{
		MsgSetting condAccPlayTimeAds = GameDataManager.GetSetting("time_condition_advertise_pop");
		MsgSetting condScoreAds = GameDataManager.GetSetting("score_condition_advertise_pop");
		MsgSetting condCountAds = GameDataManager.GetSetting("count_condition_advertise_pop");

		// Defaults: 180 seconds of play, a score of 12000, or 3 game overs.
		_condAccPlayTimeAds = (condAccPlayTimeAds != null) ? condAccPlayTimeAds.v_int : 180;
		_condScoreAds = (condScoreAds != null) ? condScoreAds.v_int : 12000;
		_condCountAds = (condCountAds != null) ? condCountAds.v_int : 3;
	}

	protected void ResetAchivementCheckDistance()
	{
		MsgSetting distAchievement = GameDataManager.GetSetting("distance_check_achievement");
		
		// The setting is in tenths: 1500 gives 150.
		_distanceAchievement = (distAchievement != null) ? distAchievement.v_int / 10.0f : 100.0f;
	}

	protected bool CheckEligibilityForShareToReward(bool isRecord)
	{
		uint _minimumScore;
		
		MsgSetting minScore = GameDataManager.GetSetting("share_reward_pop_condition_min");
		// Minimum score for the record case, default 4000.
		_minimumScore = (uint)((minScore != null) ? minScore.v_int : 4000);
		
		// && binds tighter than ||. The reward is offered when the game-over count has run out, or
		// when the score beats the minimum and is a record; e.g. the third game over with the
		// default 3 qualifies regardless of score.
		if (_numRegame <= 0 || (_minimumScore < UserDataManager.instance.Score) && isRecord)
		{
			ResetRegameCount();
			
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// tempory binding. section data
	/// </summary>
	protected void SyncSectionData()
	{
		// Only fills a list that comes back empty, and only when Constants is present.
		List<MsgSection> seclist_bound = GameDataManager.instance.GetRainbowSection();
		
		// bound semiboss
		if (seclist_bound.Count == 0 && _commonDef != null)
		{
			// One section per first index and one line per second; each line's typeInteger
			// concatenates the third-index values as text, so values 1, 0, 2 give "102".
			int		typelen_0 = _commonDef.mapConfig._typeSemiBoss.GetLength(0);
			int		typelen_1 = _commonDef.mapConfig._typeSemiBoss.GetLength(1);
			int		typelen_2 = _commonDef.mapConfig._typeSemiBoss.GetLength(2);
			
			for (int i = 0; i < typelen_0; i++)
			{
				seclist_bound.Add(new MsgSection());
				
				for (int j = 0; j < typelen_1; j++)
				{
					seclist_bound[i].section.Add(new MsgSectionLine());
					
					for (int k = 0; k < typelen_2; k++)
					{
						seclist_bound[i].section[j].typeInteger += _commonDef.mapConfig._typeSemiBoss[i, j, k].ToString();
					}
				}
			}
		}

		// Gold sections are filled from _typeItem the same way.
		List<MsgSection> seclist_gold = GameDataManager.instance.GetGoldSections();
		
		// bound item
		if (seclist_gold.Count == 0 && _commonDef != null)
		{
			int tmpLen_0 = _commonDef.mapConfig._typeItem.GetLength(0);
			int tmpLen_1 = _commonDef.mapConfig._typeItem.GetLength(1);
			int tmpLen_2 = _commonDef.mapConfig._typeItem.GetLength(2);
			
			for (int i = 0; i < tmpLen_0; i++)
			{
				seclist_gold.Add(new MsgSection());
				
				for (int j = 0; j < tmpLen_1; j++)
				{
					seclist_gold[i].section.Add(new MsgSectionLine());
					
					for (int k = 0; k < tmpLen_2; k++)
					{
						seclist_gold[i].section[j].typeInteger += _commonDef.mapConfig._typeItem[i, j, k].ToString();
					}
				}
			}
		}
	}

	/// <summary>
	/// tutorial
	/// </summary>
	protected void CheckToStartTutorial()
	{
		MsgSetting showTutorialCondition = GameDataManager.GetSetting("count_for_show_tutorial_ingame");
		// The tutorial shows on the first N game scenes, N from "count_for_show_tutorial_ingame",
		// default 3.
		int value = (showTutorialCondition != null) ? showTutorialCondition.v_int : 3;

		if (UserDataManager.instance.ShownTutorialCount < value)
		{
			UserDataManager.instance.ShownTutorialCount++;
			
			// The game is marked paused and NextTutorial runs after half a second; with no step
			// flag set, it sets up step 1.
			UserDataManager.instance.AddStat(UserDataManager.UserStat.PauseGame);
			AddStat(SceneStat.ShowTutorial);
			
			Invoke("NextTutorial", 0.5f);
		}
	}

	protected void NextTutorial()
	{
		if (IsStatOn(SceneStat.ShowTutorial))
		{
			if (IsStatOn(SceneStat.Tutorial1))
			{
				// Step 1 to 2: the pending timeout is cancelled, the second sprite and UI hint at
				// pos2 are shown, and a new timeout is armed from
				// "time_to_fadeout_tutotial_ingame", default 5 s.
				CancelInvoke("NextTutorial");

				_tutorial.sprite = Resources.Load("Tutorial/tutorial_2", typeof(Sprite)) as Sprite;
				GameObject obj = _tutorial.transform.Find("pos2").gameObject;
				Vector3 _viewport = _mainCam.WorldToViewportPoint(obj.transform.position);
				_ui.ShowTutorial(MainSceneUI.TutorialType.Tutorial_2, _viewport);
				RemoveStat(SceneStat.Tutorial1);
				AddStat(SceneStat.Tutorial2);

				MsgSetting fadeoutTime = GameDataManager.GetSetting("time_to_fadeout_tutotial_ingame");
				float duration = (fadeoutTime != null) ? fadeoutTime.v_float : 5.0f;
				Invoke("NextTutorial", duration);
			}
			else if (IsStatOn(SceneStat.Tutorial2))
			{
				// From step 2 the image fades out; FadeInoutObject then calls StopTutorial.
				StartCoroutine(FadeInoutObject(1.0f, 0.0f, 0.5f, _tutorial.gameObject));
			}
			else
			{
				// First call: sets up step 1 and fades it in; at the end of the fade,
				// FadeInoutObject calls StartTutorial.
				SetTutorial();
				StartCoroutine(FadeInoutObject(0.0f, 1.0f, 0.5f, _tutorial.gameObject));
			}
		}
	}

	protected void SetTutorial()
	{
		AddStat(SceneStat.Tutorial1);
		_tutorial.gameObject.SetActive(true);

		_tutorial.sprite = Resources.Load("Tutorial/tutorial_1", typeof(Sprite)) as Sprite;

		// Scales the tutorial sprite so its rendered bounds match the client rectangle.
		float scale_x = _rectClient.Width()  / _tutorial.gameObject.GetComponent<Renderer>().bounds.size.x;
		float scale_y = _rectClient.Height() / _tutorial.gameObject.GetComponent<Renderer>().bounds.size.y;
		_tmpVec[3].Set(scale_x, scale_y, 1.0f);
		_tutorial.gameObject.transform.localScale = _tmpVec[3].Vec;
	}

	protected void StartTutorial()
	{
		// Shows the step 1 UI hint at pos1's screen position and arms the timeout that moves on to
		// step 2.
		GameObject obj = _tutorial.transform.Find("pos1").gameObject;
		Vector3 _viewport = _mainCam.WorldToViewportPoint(obj.transform.position);
		_ui.ShowTutorial(MainSceneUI.TutorialType.Tutorial_1, _viewport);
	
		MsgSetting fadeoutTime = GameDataManager.GetSetting("time_to_fadeout_tutotial_ingame");
		float duration = (fadeoutTime != null) ? fadeoutTime.v_float : 5.0f;
		Invoke("NextTutorial", duration);
	}

	protected void StopTutorial()
	{
		// Clears the pause stat and every tutorial flag, hides the image and UI hint, then starts
		// the letters as Reset would have.
		UserDataManager.instance.RemoveStat(UserDataManager.UserStat.PauseGame);
		RemoveStat(SceneStat.Tutorial1);
		RemoveStat(SceneStat.Tutorial2);
		RemoveStat(SceneStat.ShowTutorial);
		
		_tutorial.gameObject.SetActive(false);
		
		_ui.HideTutorial();
		StartCoroutine("GameStart");
	}

	protected IEnumerator FadeInoutObject(float from, float to, float duration, GameObject obj)
	{
		SpriteRenderer sr = obj.GetComponent<SpriteRenderer>();
		// The step is per frame, not per second: fading 0 to 1 over 0.5 at 60 fps gives 1/30 a
		// frame, so it takes 30 frames whatever the real frame rate.
		float inc = (to - from) / (Constants.AppSetting._targetFps * duration);
		// Equal start and end values return at once without moving the tutorial on.
		if (inc == 0)
			yield break;

		while ((inc > 0 && from < to) || (inc < 0 && to < from))
		{
			from += inc;

			if ((inc > 0 && from >= to) || (inc < 0 && from <= to) )
			{
				from = to;
			}

			Color clr = sr.color;
			clr.a = from;
			sr.color = clr;

			yield return null;
		}

		// The tutorial step still set when the fade ends picks what follows: step 1 starts its
		// hint, step 2 ends the tutorial.
		if (IsStatOn(SceneStat.Tutorial1))
		{
			StartTutorial();
		}
		else if (IsStatOn(SceneStat.Tutorial2))
		{
			StopTutorial();
		}

		yield break;
	}

	protected bool OnAdvertisement()
	{
		if (UnityAdManager.instance.IsAdvertisementReady())
		{
			// The result callback is set before the ad is shown.
			UnityAdManager.instance.OnVideoResult = (finished) =>
			{
				if (finished)
				{
					// A completed video resurrects when it was played to continue; otherwise it
					// grants gold, "reward_advertisement_pop" defaulting to 20000, and shows a
					// notice that pauses time.
					if (IsStatOn(SceneStat.ReserveContinue))
					{
						OnResurrection();
					}
					else
					{
						// succ to display advertisement
						string str1;
						string message;
						
						MsgSetting rewardGold = GameDataManager.GetSetting("reward_advertisement_pop");
						uint rewardAdvertisement = (uint)((rewardGold != null) ? rewardGold.v_int : 20000);
						
						str1 = (StringTable.ExistString("str.msg.advertise.reward.gold.ingame")) ? StringTable.Get("str.msg.advertise.reward.gold.ingame") : "Reward! [ffc81f]{0:#,###}Golds[-]";
						message = string.Format(str1, rewardAdvertisement);
						
						GameObject dlgNotice = Util.ShowDialog("UI/Dialog_notice", message);

						if (dlgNotice != null)
						{
							Time.timeScale = 0;
							Dialog dlg = dlgNotice.GetComponent<Dialog>();

							UserDataManager.instance.PushDialog(dlgNotice);
							
							if (dlg != null)
							{
								dlg.OnDisMiss = (confirm) =>
								{
									UserDataManager.instance.PopDialog();
	
									Time.timeScale = 1;
									RemoveStat(SceneStat.ShowAdvertisement);
								};
							}
							
							UserDataManager.instance.GainGold(rewardAdvertisement);
							_ui.UpdateGold();
						}
					}

					EndAdvertisement();						// status should be ended before playtime is increased(accTime)
				}
				else
				{
					// A skipped video shows a notice that pauses time. EndAdvertisement(false)
					// then resets the game if the video was played to continue.
					string message = (StringTable.ExistString("str.msg.video.skipped")) ? StringTable.Get("str.msg.video.skipped") : "The video is not completed properly.";

					GameObject dlgNotice = Util.ShowDialog("UI/Dialog_notice", message);
					if (dlgNotice != null)
					{
						Time.timeScale = 0;
						Dialog dlg = dlgNotice.GetComponent<Dialog>();

						UserDataManager.instance.PushDialog(dlgNotice);
						
						if (dlg != null)
						{
							dlg.OnDisMiss = (confirm) =>
							{
								UserDataManager.instance.PopDialog();

								Time.timeScale = 1;
								RemoveStat(SceneStat.ShowAdvertisement);
							};
						}
					}

					EndAdvertisement(false);
				}
			};
			
			// ShowAdvertisement keeps OnApplicationPause from auto-pausing while the ad runs; the
			// notice dismissals clear it.
			AddStat(SceneStat.ShowAdvertisement);
			UnityAdManager.instance.ShowInterstitialAd();
			
			return true;
		}
		
		// No advertisments to display
		return false;
	}

	protected void EndAdvertisement(bool succ = true)
	{
		// After a continue attempt, only the flag is cleared on success, since OnResurrection ran;
		// on failure the game resets.
		if (IsStatOn(SceneStat.ReserveContinue))
		{
			RemoveStat(SceneStat.ReserveContinue);

			if(!succ)
				OnGameReset();
		}
		else if (succ && UserDataManager.instance.NextAdCount <= 0)
		{
			// After a successful ad with the counter run out, the counter is refilled and the
			// accumulated time zeroed.
			UserDataManager.instance.NextAdCount = _condCountAds;
			_currAccTime = 0f;
		}
	}

	protected bool IsStatOn(SceneStat checkStat)
	{
		// True only when every bit of checkStat is set.
		return ((_status & checkStat) == checkStat) ? true : false;
	}

	protected void AddStat(SceneStat _add)
	{
		_status |= (_add);
	}

	protected void RemoveStat(SceneStat _del)
	{
		_status &= ~(_del);
	}

	protected void ResetStat()
	{
		// ShowTutorial survives so a tutorial begun in Start outlives the following Reset.
		SceneStat _tmpStat = (_status & (SceneStat.ShowTutorial));
		_status = SceneStat.None;
		_status |= (_tmpStat);
	}
}
