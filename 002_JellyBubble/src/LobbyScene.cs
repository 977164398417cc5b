using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Protocol;
using GoogleMobileAds.Api;
using JellyBubble;
using SSUnityGameLib;

public class LobbyScene : BaseScene
{
    [System.Flags]
    enum LobbyStatus : int
    {
        None = 0,
        OnHitPig = 1 << 0,       // 폭탄에 부딪힘
        OnShakePig = 1 << 1,       // 돼지가 떨림
        OnAccomplishEvent = 1 << 2,       // 돼지 발전기 활성화
        NeedInvalidateUI = 1 << 4,       // UI 리프레쉬
        LoadingNow = 1 << 5,       // 게임 시작중
        ShowAdvertisement = 1 << 7,       // 광고 보여주는중 (시작시 한번만)
        SceneSwitch = 1 << 8,       // 화면 전환
        FadeIn = 1 << 9,       // 화면 페이드
        FadeOut = 1 << 10,      // 화면 페이드
        Fading = SceneSwitch | FadeIn | FadeOut,
    }
    const float _minJumpDuration = 0.075f;      // 최소 점프 듀레이션 (버튼 탭간 최소 시간)
    const float _coinPopDuration = 6f;          // 콩팝의 유지 시간 (넘으면 사라짐)
    const float _rotationSpeed = 1.5f;          // 회전 속도
    const float _accomplishEventDuration = 5f;  // 돼지 발전기 이벤트 시간
    const float _accomplishCoinPopPause = 0.025f;
    const float _moveCameraDuration     = 0.5f;
    const int   _coinPopRatePerAtk      = 2;    // 공격력 1당 팝되는 콩의 갯수
    const int   _COUNT_ITEM_ROCKET = 4;     // 로켓 갯수
    const float _autoSaveTime           = 60f;   // 데이터 자동 저장 시간 (초단위)
    const float FADE_DURATION           = 0.65f;

    // 비포선언 --------------------------------------------------------
    Jellyking _jellyking;                       // 젤리킹 객체
    GameObject _flyingPig;                      // 돼지
    Camera _mainCam;                            // 메인 카메라
    GameObject _mainSound;                      // 메인 사운드 재생 오디오
    LobbySceneUI _ui;                           // 메인 씬 UI
    Constants _commonDef;                       // 로비 제논
    SceneBgMotion _bgTheme;                     // 배경 테마
    GameObject _ground;                         // 땅
    GameObject _accomplishEffect;               // 돼지 발전기 이펙트
    GameObject _effectRotate;                   // 돼지 발전기 회전 이펙트
    GameObject[] _twinkleStars;                 // 별똥별 Pool
    GameObject[] _twinklePosition;              // 별똥별 위치 정보

    GameObject _lobby;
    GameObject _avatarShop;
    GameObject _goldShop;
    GameObject _quizGame;

    GameObject _posItem;                        // 로비 아이템 위치 정보
    Rectanglef _rectClient;                     // 실제 클라이언트 화면 크기
    LobbyStatus _status;                        // 로비 씬 상태 정보

    // Global Settings --------------------------------------------------
    float _tmLastTab;               // 마지막 탭 시간
    float _jumpDuration;            // 젤리킹 점프 주기
    float _jumpLength;              // 젤리킹 점프 거리
    int _attackPig;                 // 돼지 공격력
    int _minDropCoin;               // 최소 100코인
    int _maxDropCoin;               // 최대 500코인

    int _minAccomplishCoinPop;      // 최소 5코인
    int _maxAccomplishCoinPop;      // 최대 30코인
    uint _rewardRate;               // 골드 획득 계수
    uint _lastCostumeUid;           // 직전 아바타 UID
    int _twinkleOccupied;           // 별똥별 위치 점유 상황

    bool[] _bTouched;               // 첫번 째, 두번째 손가락의 화면 터치 여부
    float[] _rateItems;

    Rectanglef[] _tmpRect;          // 임시 렉트 구조체 (스텍 매모리, 반복 사용)
    Vector3f[] _tmpVec;             // 임시 벡터 구조체 (스텍 메모리, 반복 사용)
    Vector3f _posPigOrig;           // 돼지 최초 위치값
    Color _shakePigClr;             // 돼지가 부딪혔을 때 변화되는 색

    BetterList<BaseObject> _listObjects;        // 충돌 체크를 위한 그래픽 객체 리스트
    CircularQueue<MapItem> _coinQueue;           // 활성화(독립)된 콩 객체 리스트
    CircularQueue<MapItem> _itemQueue;           // 활성화(독립)된 로비 아이템 객체 리스트
    object _eventQueueLock;          // 상호 배제를 위한 Lock
    // ------------------------------------------------------------------

    TrajectoryPos _posMove;          // 카메라 상태 변화
    Texture2D _fadeObj;
    Color _fadeClr;
    Rect _fadeRect;

    protected override void Awake()
    {
        base.Awake();
        Screen.sleepTimeout = SleepTimeout.SystemSetting;

        _bTouched = new bool[2];
        _tmLastTab = 0f;
        _rectClient = new Rectanglef();
        _tmpRect = new Rectanglef[(int)Constants.EBBox.MaxCount] {
                                            new Rectanglef(),           // 0
                                            new Rectanglef(),
                                        };
        _tmpVec = new Vector3f[(int)Constants.EBBox.MaxCount] {
                                            new Vector3f(),             // 0
                                            new Vector3f(),
                                        };
        _posPigOrig = new Vector3f();
        _shakePigClr = new Color(1.0f, 1.0f, 1.0f, 0.6f);
        _listObjects = new BetterList<BaseObject>();
        _coinQueue = new CircularQueue<MapItem>();
        _itemQueue = new CircularQueue<MapItem>();
        _eventQueueLock = new object();

        _twinkleStars = new GameObject[5];
        _twinklePosition = new GameObject[(int)Constants.EStar.MaxStarCount];
        _rateItems = new float[8];

        _posMove = new TrajectoryPos();

        _jellyking = GameObject.Find("Root/Jellyking").GetComponent<Jellyking>();

        _flyingPig = GameObject.Find("Root/Lobby/FlyingPig");
        _ground = GameObject.Find("Root/LobbyGround");
        _mainSound = GameObject.Find("SoundManager");
        _mainCam = GameObject.Find("Main Camera").GetComponent<Camera>();
        _commonDef = GameObject.Find("MainGameObject").GetComponent<Constants>();
        _ui = GameObject.Find("UI Root").GetComponent<LobbySceneUI>();
        _bgTheme = GameObject.Find("Root/Theme").GetComponent<SceneBgMotion>();
        _accomplishEffect = GameObject.Find("Root/Lobby/FlyingPig/AccomplishEffect");
        _effectRotate = GameObject.Find("Root/Lobby/FlyingPig/AccomplishEffect/RotateEffect");
        _posItem = GameObject.Find("UI Root/BottomBar/Lobby/PosItem");
        _lobby = GameObject.Find("Root").transform.Find("Lobby").gameObject;
        _avatarShop = GameObject.Find("Root").transform.Find("AvatarShop").gameObject;
        _goldShop = GameObject.Find("Root").transform.Find("GoldShop").gameObject;
		_quizGame = GameObject.Find("Root").transform.Find("QuizScene").gameObject;

        for (int i = 0; i < _twinklePosition.Length; i++)
        {
            string strPath = string.Format("Root/Lobby/FlyingPig/AccomplishEffect/TwinkleEffect/pos{0}", (i + 1));
            _twinklePosition[i] = GameObject.Find(strPath);
        }
        CreateTwinkleStars();

		if(!GameDataManager.instance.IsLoadGameData ())
			GameDataManager.instance.LoadGameData ();

        // 사용자 데이터
        if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.Loaded))
        {
            UserDataManager.instance.Init();
            GameDataManager.instance.CheckLocalPushReward();
            GameDataManager.instance.RefreshLocalPush(true);    // 로컬 푸쉬 노티
        }

        // Dialog를 위한 Stack 처리 
        UserDataManager.instance.ResetDialogStack();
        GameObject objDarkerBg = GameObject.Find("UI Root/Dialog Root/DarkerBg");

        if (null != objDarkerBg)
        {
            UserDataManager.instance.DarkerBg = objDarkerBg;
            objDarkerBg.SetActive(false);
        }

        GetItemsPopRate();
    }

    private void RequestAudienceNetworkAd()
    {
    }
    
    private void RequestBannerAd()
    {
#if UNITY_EDITOR
        return;
#endif
        AdSize adSize = AdSize.SmartBanner;
        if (Screen.width > 1080 || Screen.dpi > 388f)
            adSize = AdSize.Banner;

        string idAds = GameDataManager.GetSetting("admob_banner_id_aos").v_string;
        if (!string.IsNullOrEmpty(idAds))
        {
            if (LoginManager.Instance.BannerView == null)
            {
                AdRequest request = new AdRequest.Builder().Build();
                LoginManager.Instance.BannerView = new BannerView(idAds, adSize, AdPosition.Top);
                LoginManager.Instance.BannerView.LoadAd(request);
            }
            else
            {
                LoginManager.Instance.BannerView.Show();
            }
        }
    }

    protected override void Start()
    {
        base.Start();

        if (null == _jellyking || null == _ui || null == _mainSound)
        {
            throw new System.InvalidProgramException("Can't get primitive objects");
        }

        Application.targetFrameRate = (int)Constants.AppSetting._targetFps;     // FPS 사용 아마존 fire os5.0 60FPS 터치 레이턴시너무 심함 
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        Screen.fullScreen = true;

        // 초기화
        Reset();
        UpdateRanking();

        ///////////////
        EasyTouch.On_TouchDown += OnTouchDown;
        EasyTouch.On_TouchUp += OnTouchUp;
        EasyTouch.On_SwipeStart += OnSwipeStart;
        EasyTouch.On_Swipe += OnSwipe;
        EasyTouch.On_SwipeEnd += OnSwipeEnd;

        ///////////////
        CollectObjects();               // 객체 수집

        // 함수 포인터 지정
        SetJellykingDelegate();
        SetUIDelegate();

        _ui.UpdateChat();
        GameDataManager.instance.PrepareObjectPool();
        GameDataManager.instance.CachingLobbyItems();

        // 플레이 시작
        StartPlayAuto();
        RequestBannerAd();
        StartCoroutine(AutoSave());     // 데이터 자동 저장

        CheckLocalPushRewardItem();
        CheckEvent();
    }

    #region OnAwake_OnStart

    /// <summary>
    /// 유니티 프레임 업데이트 
    /// </summary>
    void Update()
    {
        if (IsStatOn(LobbyStatus.NeedInvalidateUI))
        {
            InvalidateUI();
            SetJellykingValues();
            RemoveStat(LobbyStatus.NeedInvalidateUI);
        }

        OnUpdateJellykingValue();
        CheckItemPopTime();
    }

    void OnGUI()
    {
        if (IsStatOn(LobbyStatus.Fading))
        {
            if (null != _fadeObj)
            {
                if (IsStatOn(LobbyStatus.FadeOut))
                {
                    _fadeClr.a += (Time.deltaTime / FADE_DURATION);
                    if (1.0f <= _fadeClr.a)
                    {
                        _fadeClr.a = 1.0f;
                        RemoveStat(LobbyStatus.FadeOut);
                    }
                }
                else if (IsStatOn(LobbyStatus.FadeIn))
                {
                    _fadeClr.a -= (Time.deltaTime / FADE_DURATION);
                    if (0.0f >= _fadeClr.a)
                    {
                        _fadeClr.a = 0.0f;
                        RemoveStat(LobbyStatus.FadeIn);
                    }
                }

                GUI.color = _fadeClr;
                GUI.depth = 0;
                GUI.DrawTexture(_fadeRect, _fadeObj);    
            }
            else
            {
                RemoveStat(LobbyStatus.Fading);    
            }
        }
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();
        EasyTouch.On_TouchDown -= OnTouchDown;
        EasyTouch.On_TouchUp -= OnTouchUp;
        EasyTouch.On_SwipeStart -= OnSwipeStart;
        EasyTouch.On_Swipe -= OnSwipe;
        EasyTouch.On_SwipeEnd -= OnSwipeEnd;
    }

    protected void OnApplicationQuit()
    {
        GameDataManager.instance.RefreshLocalPush(false);		// cancel local push noti
        UserDataManager.instance.IncExitCnt();
        UserDataManager.instance.SaveUser();
    }

    protected void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            GameDataManager.instance.RefreshLocalPush(false);   //  cancel local push noti

            UserDataManager.instance.AddStat(UserDataManager.UserStat.NeedToSaveServer);
            UserDataManager.instance.SaveUser();
        }
        else
        {
            GameDataManager.instance.CheckLocalPushReward();
            GameDataManager.instance.RefreshLocalPush(true);

            CheckLocalPushRewardItem();

            if (_ui != null && !_ui.IsShowAdvertisement())
            {
                _ui.CheckAdvAvailable();
            }

			RefreshQuizCategories();
        }
    }

    #endregion

    #region BEGIN_CONFIGURE

    /// <summary>
    /// 값의 초기화
    /// </summary>
    void Reset()
    {
        Time.timeScale = 1f;
        _jellyking.Reset();
        _ui.Reset();

        _coinQueue.Initialize(512);
        _itemQueue.Initialize(16);

        JellyBubble.Util.EvaluateWorldBoundBox(_mainCam, ref _rectClient);
        _bgTheme.Reset(_rectClient);
        _ui.RectClient = _rectClient;

        _attackPig = (int)Constants.EDefaultValue.DefaultAttackPig;
        _minDropCoin = (int)Constants.EDefaultValue.MinDropCoin;
        _maxDropCoin = 1;
        _minAccomplishCoinPop = (int)Constants.EDefaultValue.MinAccomplishDrop;
        _maxAccomplishCoinPop = 1;
        _rewardRate = 1;
        _lastCostumeUid = 0;

        ResetStat();
        _accomplishEffect.SetActive(false);

        _tmpVec[(int)Constants.EGeometry.TempPos].Set(0, 0, -10);
        _mainSound.transform.position = _tmpVec[(int)Constants.EGeometry.TempPos].Vec;
        
        if (null != SoundManager.instance)
        {
            SoundManager.instance.PlayBG(BG.BGM_2);
        }

        AddStat(LobbyStatus.NeedInvalidateUI);
    }

    /// <summary>
    /// 점프 키의 계산
    /// </summary>
    private void SetJellykingValues()
    {
        Bounds bgroundBox;
        Bounds gravBox;
        Bounds jellykingBox;

        MsgSetting settingJumpDuraPause = GameDataManager.GetSetting("jump_duration_lobby");
        MsgSetting settingDropMinGold = GameDataManager.GetSetting("gold_pig_drop_min");
        MsgSetting settingDropMaxGold = GameDataManager.GetSetting("gold_pig_drop_max");
        MsgSetting settingRateGoldConvert = GameDataManager.GetSetting("gold_pig_gold_exchange_rate");
        MsgSetting settingAcDropMinGold = GameDataManager.GetSetting("gold_pig_last_drop_min");
        MsgSetting settingAcDropMaxGold = GameDataManager.GetSetting("gold_pig_last_drop_max");

        bgroundBox = JellyBubble.Util.GetObjectBound(_ground);
        gravBox = JellyBubble.Util.GetObjectBound(_flyingPig);

        _tmpVec[(int)Constants.EGeometry.TempPos].Set(0.0f, bgroundBox.max.y, 0.0f);
        _jellyking.Reposition(_tmpVec[(int)Constants.EGeometry.TempPos]);

        jellykingBox = JellyBubble.Util.GetObjectBound(_jellyking.gameObject);
        _jumpLength = gravBox.min.y - jellykingBox.max.y + 0.2f;
        _jumpDuration = (settingJumpDuraPause != null) ? settingJumpDuraPause.v_float : 0.2f;
        _minDropCoin = (settingDropMinGold != null) ? settingDropMinGold.v_int : (int)Constants.EDefaultValue.MinDropCoin;
        _maxDropCoin = (settingDropMaxGold != null) ? settingDropMaxGold.v_int : (int)Constants.EDefaultValue.MaxDropCoin;
        _minAccomplishCoinPop = (settingAcDropMinGold != null) ? settingAcDropMinGold.v_int : (int)Constants.EDefaultValue.MinAccomplishDrop;
        _maxAccomplishCoinPop = (settingAcDropMaxGold != null) ? settingAcDropMaxGold.v_int : (int)Constants.EDefaultValue.MaxAccomplishDrop;
        _rewardRate = (uint)((settingRateGoldConvert != null) ? settingRateGoldConvert.v_int : (int)Constants.EDefaultValue.CoinConvertRate);
    }

    private void OnUpdateJellykingValue()
    {
        if (null != _commonDef)
        {
            if (_jellyking.JumpLength != _jumpLength)
            {
                _jellyking.JumpLength = _jumpLength;
            }

            if (_jellyking.JumpDuration != _jumpDuration)
            {
                _jellyking.JumpDuration = _jumpDuration;
            }
        }
    }

    private void OnUpdateJellykingJumpDurationNow()
    {
        float duration = GetDuration();
        if (_jellyking.JumpDuration != duration)
        {
            _jellyking.OnUpdateJumpDurationNow(duration);
        }
    }
    #endregion

    #region EVENT_HANDLER
    /// <summary>
    /// 화면 터치 발생 
    /// </summary>
    /// <param name="gesture">터치 정보</param>
    private void OnTouchDown(Gesture gesture)
    {
        if (gesture.fingerIndex > 1 ||
            (null != _bTouched && _bTouched[gesture.fingerIndex] == true) ||
            IsStatOn(LobbyStatus.LoadingNow) ||
            UserDataManager.instance.IsShowDialog())
        {
            return;
        }

        _bTouched[gesture.fingerIndex] = true;

        // A. 젤리킹의 점프
        if (_ui.IsActiveLobby())
        {
            MapItem mi;

            if (HittestLobbyItem(gesture.position, out mi))
            {
                mi.TagTime = 0;
                PickStartItem(mi);
            }
            else
            {
                if (IsStatOn(LobbyStatus.OnAccomplishEvent))
                {
                    // Do nothing
                }
                else
                {
                    OnUpdateJellykingJumpDurationNow();
                    _ui.OnHitPig(_attackPig);
                    CreateGold(_attackPig);
                }
            }
        }

        _tmLastTab = Time.time;
    }

    private void OnTouchUp(Gesture gesture)
    {
        if (gesture.fingerIndex < _bTouched.Length)
        {
            _bTouched[gesture.fingerIndex] = false;
        }
    }

    private void OnSwipeStart(Gesture gesture)
    {
        _ui.OnSwipeStart(gesture, _mainCam);
    }

    private void OnSwipe(Gesture gesture)
    {
        _ui.OnSwipe(gesture, _mainCam);
    }

    private void OnSwipeEnd(Gesture gesture)
    {
        _ui.OnSwipeEnd(gesture, _mainCam);
    }

    #endregion

    #region DELEGATE
    /// <summary>
    /// 젤리킹 관련 객체 초기화 및 구현
    /// </summary>
    private void SetJellykingDelegate()
    {
        // 구현
        _jellyking.OnJellykingActionCommand = (DelegateRef refData) =>
        {
            if (refData.act == Jellyking.Action.Hittest)
            {
                Hittest((HittestInfo)refData);
            }
            else if (refData.act == Jellyking.Action.HittestSingle)
            {
                Hittest((HittestSingleInfo)refData);
            }
            else if (refData.act == Jellyking.Action.HitGround)
            {
                OnHitGround((HitObjectInfo)refData);
            }
        };
    }

    private void SetUIDelegate()
    {
        _ui.OnLobbySceneUIActionCommand = (act) =>
        {
            if (act == LobbySceneUI.Action.LoadGame)
            {
                AddStat(LobbyStatus.LoadingNow);
                ClearUngainedGoldImmediately();
                SceneManager.SwitchScene("MainScene");
            }
            else if (act == LobbySceneUI.Action.Accomplish)
            {
                StartCoroutine(AccomplishDigging());
            }
            else if (act == LobbySceneUI.Action.ChangeAvatarShop)
            {
                ClearUngainedGoldImmediately();
                UserDataManager.instance.UpdateDeservedAvatar();
                StartCoroutine(ChangeAvatarShop());
            }
            else if (act == LobbySceneUI.Action.ChangeLobby)
            {
                StartCoroutine(ChangeLobby());
            }
            else if (act == LobbySceneUI.Action.ChangeGoldShop)
            {
                StartCoroutine(ChangeGoldShop());
            }
			else if(act == LobbySceneUI.Action.CheckQuizTime)
			{
				RefreshQuizCategories();
			}
			else if(act == LobbySceneUI.Action.ChangeLobbyToQuizMain)
			{
				QueryQuizSceneToRun((DateTime currTime) =>
				{
					uint maskQuizTodaySet;
					int numUnRightAnswerCategories;
					List<MsgQuizData> dataSetToday;
					MsgTodayQuizSet setDataToday;
					
					if (0 != (maskQuizTodaySet = GameDataManager.instance.EnumerateTodayQuiz(currTime, out setDataToday, out dataSetToday, out numUnRightAnswerCategories)))
					{
						_ui.ActiveQuizCate(setDataToday, maskQuizTodaySet);
					}
					else
					{
						_ui.ActiveQuizCate(setDataToday, 0);
					}
					
					ChangeLobbyToQuizMain ();
				});
			}
			else if(act == LobbySceneUI.Action.ChangeQuizMainToLobby)
			{
				RefreshQuizCategories();
				ChangeQuizMainToLobby ();
			}
			else if(act == LobbySceneUI.Action.ClickQuizStart)
			{
				QueryQuizSceneToRun((DateTime currTime) =>
				{
					uint maskQuizTodaySet;
					int numUnRightAnswerCategories;
					List<MsgQuizData> dataSetToday;
					MsgTodayQuizSet setDataToday;
					
					if (0 != (maskQuizTodaySet = GameDataManager.instance.EnumerateTodayQuiz(currTime, out setDataToday, out dataSetToday, out numUnRightAnswerCategories)))
					{
						_ui.OnClickQuizStart(maskQuizTodaySet, setDataToday, dataSetToday);
					}
				});
			}
			else if(act == LobbySceneUI.Action.ChangeQuizGame)
			{
				ChangeQuizMainToQuizGame ();
			}
			else if(act == LobbySceneUI.Action.ChangeQuizGameToQuizMain)
			{
				QueryQuizSceneToRun((DateTime currTime) =>
				{
					uint maskQuizTodaySet;
					int numUnRightAnswerCategories;
					List<MsgQuizData> dataSetToday;
					MsgTodayQuizSet setDataToday;
					
					if (0 != (maskQuizTodaySet = GameDataManager.instance.EnumerateTodayQuiz(currTime, out setDataToday, out dataSetToday, out numUnRightAnswerCategories)))
					{
						_ui.ActiveQuizCate(setDataToday, maskQuizTodaySet);
					}
					else
					{
						_ui.ActiveQuizCate(setDataToday, 0);
					}
					
					ChangeQuizGameToQuizMain ();
				});
			}
			else if(act == LobbySceneUI.Action.FadeInQuizGameResult)
			{
				ChangeQuizGameToResult();
			}
        };
    }

	void QueryQuizSceneToRun(FuncAct funcAct)
	{
		StartCoroutine(LoginManager.Instance.CheckServerTime(null, (bool ok, DateTime currTime, IRankData rankData) =>
		                                                     {             
			DateTime currServerTime;
			if (ok)
			{
				currServerTime = System.Convert.ToDateTime(currTime.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			}
			else
			{
				currServerTime = System.Convert.ToDateTime(DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			}

			if (null != funcAct)
				funcAct (currServerTime);
		}));
	}

    #endregion
    
    #region MOVE_OBJECT

	void ResetDailyQuiz(string currTime)
	{
		UserDataManager.instance.QuizCompleteStat = 0;
		UserDataManager.instance.QuizParticipateStat = 0;
		UserDataManager.instance.QuizLastDate = currTime;
	}
	
    /// <summary>
    /// 카메라 상태 전환
    /// </summary>
    /// <param name="tmStart"></param>
    /// <param name="xg"></param>
    /// <param name="yg"></param>
    /// <returns></returns>
    private bool PostTransition(float tmStart, float xg, float yg)
    {
        double ratio = Util.GetInterpRatio(tmStart, _moveCameraDuration, true);
        float increment = (float)((ratio <= -1) ? 1f : (double)1.0f + ratio);           // 0 ~ 1
        if (increment >= 1.0f)
        {
            tmStart += _moveCameraDuration;
            _mainCam.transform.position = _posMove.PosEnd.Vec;
            _tmpVec[(int)Constants.EGeometry.TempPos].Set(_posMove.PosEnd.x, _posMove.PosEnd.y, -10.0f);    // Because '2D' Object...
            _mainSound.transform.position = _tmpVec[(int)Constants.EGeometry.TempPos].Vec;

            return true;
        }

        float posCurX = _posMove.PosStart.x + xg * increment;
        float posCurY = _posMove.PosStart.y + yg * increment;
        _posMove.MoveRange.Set(posCurX, posCurY, _posMove.PosEnd.z);
        _mainCam.transform.position = _posMove.MoveRange.Vec;
        _tmpVec[(int)Constants.EGeometry.TempPos].Set(posCurX, posCurY, -10.0f);    // Because '2D' Object...
        _mainSound.transform.position = _tmpVec[(int)Constants.EGeometry.TempPos].Vec;
        return false;
    }

    private void SetTransition(float xg, float yg)
    {
        _posMove.PosEnd.Set(xg, yg, -10);   // Z축은 보정
        _mainCam.transform.position = _posMove.PosEnd.Vec;
        _mainSound.transform.position = _posMove.PosEnd.Vec;
    }

    /// <summary>
    /// 아바타샵으로 이동
    /// </summary>
    /// <returns></returns>
    private IEnumerator ChangeAvatarShop()
    {
        float tmStart = Time.time;

        UserDataManager.instance.AddStat(UserDataManager.UserStat.PauseJumping);

        if (null != _avatarShop)
        {
            if (false == _avatarShop.activeSelf)
                _avatarShop.SetActive(true);
        }

        _lastCostumeUid = UserDataManager.instance.SelectedAvatar;
        _ui.ShowShopAvatars();

        yield return null;
        _jellyking.gameObject.SetActive(false);

        _ui.HideShopItems();
        _ui.AvatarUpdateToScroll();

        _posMove.PosStart.Set(_mainCam.transform.position);
        _posMove.PosEnd.Set(_avatarShop.transform.position);
        _posMove.PosEnd.z = _mainCam.transform.position.z;
        float xg = _posMove.PosEnd.x - _posMove.PosStart.x;
        float yg = _posMove.PosEnd.y - _posMove.PosStart.y;

        while (tmStart < tmStart + _moveCameraDuration)
        {
            if (true == PostTransition(tmStart, xg, yg))
                break;

            yield return null;
        }

        _ui.ActiveAvatarShop();

        if (null != _lobby)
        {
            if (true == _lobby.activeSelf)
                _lobby.SetActive(false);
        }

        if (null != _goldShop)
        {
            if (true == _goldShop.activeSelf)
                _goldShop.SetActive(false);
        }
    }

    /// <summary>
    /// 로비로 이동
    /// </summary>
    private IEnumerator ChangeLobby()
    {
        float tmStart = Time.time;

        if (null != _lobby)
        {
            if (false == _lobby.activeSelf)
                _lobby.SetActive(true);
        }

        if (_lastCostumeUid != UserDataManager.instance.SelectedAvatar)
        {
            _jellyking.ChangeAvatarInCollected(UserDataManager.instance.SelectedAvatar);
        }
        _jellyking.gameObject.SetActive(true);
        _flyingPig.SetActive(true);

        yield return null;

        _ui.HideShopAvatars();

        _posMove.PosStart.Set(_mainCam.transform.position);
        _posMove.PosEnd.Set(_lobby.transform.position);
        _posMove.PosEnd.z = _mainCam.transform.position.z;
        float xg = _posMove.PosEnd.x - _posMove.PosStart.x;
        float yg = _posMove.PosEnd.y - _posMove.PosStart.y;

        while (tmStart < tmStart + _moveCameraDuration)
        {
            if (true == PostTransition(tmStart, xg, yg))
                break;

            yield return null;
        }

        _ui.ActiveLobby();
		RefreshQuizCategories();

        if (null != _avatarShop)
        {
            if (true == _avatarShop.activeSelf)
                _avatarShop.SetActive(false);
        }

        if (null != _goldShop)
        {
            if (true == _goldShop.activeSelf)
                _goldShop.SetActive(false);
        }

        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.PauseJumping);
        AddStat(LobbyStatus.NeedInvalidateUI);
    }

    /// <summary>
    /// 상점으로 이동
    /// </summary>
    private IEnumerator ChangeGoldShop()
    {
        float tmStart = Time.time;

        if (null != _goldShop)
        {
            if (false == _goldShop.activeSelf)
                _goldShop.SetActive(true);
        }

        _ui.ShowShopItems();
        yield return null;

        _ui.HideShopAvatars();
        _ui.ItemUpdateToScroll();

        _posMove.PosStart.Set(_mainCam.transform.position);
        _posMove.PosEnd.Set(_goldShop.transform.position);
        _posMove.PosEnd.z = _mainCam.transform.position.z;
        float xg = _posMove.PosEnd.x - _posMove.PosStart.x;
        float yg = _posMove.PosEnd.y - _posMove.PosStart.y;

        while (tmStart < tmStart + _moveCameraDuration)
        {
            if (true == PostTransition(tmStart, xg, yg))
                break;

            yield return null;
        }

        _ui.ActiveGoldShop();

        if (null != _lobby)
        {
            if (true == _lobby.activeSelf)
                _lobby.SetActive(false);
        }

        if (null != _avatarShop)
        {
            if (true == _avatarShop.activeSelf)
                _avatarShop.SetActive(false);
        }
    }

	void ChangeLobbyToQuizMain()
	{
		StartCoroutine(SwitchQuizMain(() =>
		{
			_flyingPig.SetActive(false);
			_jellyking.gameObject.SetActive(false);
			ClearUngainedGoldImmediately ();
		}, 
        () =>
		{
			SetTransition(_quizGame.transform.localPosition.x, _quizGame.transform.localPosition.y);
			
			_ui.DeactiveLobby();
			_ui.ActiveQuizMain ();
		}));
	}
	
	void ChangeQuizMainToLobby()
	{
		StartCoroutine(SwitchQuizMain (() =>
		{
			_flyingPig.SetActive(true);
			_jellyking.gameObject.SetActive(true);
			
			_ui.DeactiveQuizMain();
		},
        () =>
		{
			SetTransition(_lobby.transform.localPosition.x, _lobby.transform.localPosition.y);

			_ui.ActiveLobby();

            if (null != SoundManager.instance)
            {
                SoundManager.instance.PlayBG(BG.BGM_2);
            }
		}));
	}
	
	void ChangeQuizMainToQuizGame()
	{
		StartCoroutine(SwitchQuizMain (() => 
		{		
		}, 
        () =>
		{	
            _ui.ActiveQuizGame ();
			_ui.SetUIPosition (_mainCam);
			_ui.StartQuiz ();		
		}));
	}
	
	void ChangeQuizGameToQuizMain()
	{
		StartCoroutine(SwitchQuizMain(() =>
		{
			_ui.DeactiveQuizGame ();
		}, () =>
		{
			_ui.ActiveQuizMain ();
		}));
	}
	
	void ChangeQuizGameToResult()
	{
		StartCoroutine(SwitchQuizMain(() =>
		{
		}, () =>
		{
			_ui.OnQuizGameResult();
		}));
	}

	void RefreshQuizCategories()
	{
		QueryQuizSceneToRun((DateTime currTime) =>
		{
			if(string.IsNullOrEmpty(UserDataManager.instance.QuizLastDate))
			{
				ResetDailyQuiz(currTime.ToString());
			}
			else
			{
				try
				{
					var beforeTime = System.Convert.ToDateTime(UserDataManager.instance.QuizLastDate);
					if(beforeTime.Year != currTime.Year || beforeTime.Month != currTime.Month || beforeTime.Day != currTime.Day)
					{
						ResetDailyQuiz(currTime.ToString());
					}
				}
				catch{ }
			}
			
			_ui.ReserveQuizRefresh (currTime);
						
			uint maskQuizTodaySet;
			int numUnRightAnswerCategories;
			List<MsgQuizData> dataSetToday;
			MsgTodayQuizSet setDataToday;
			
			if (0 != (maskQuizTodaySet = GameDataManager.instance.EnumerateTodayQuiz(currTime, out setDataToday, out dataSetToday, out numUnRightAnswerCategories)))
			{
				_ui.SetQuizBadge(numUnRightAnswerCategories);
				_ui.ActiveQuizCate(setDataToday, maskQuizTodaySet);
			}
			else
			{
				_ui.SetQuizBadge(0);
			}
		});		
	}

	IEnumerator SwitchQuizMain(SwitchSceneFunc procPre, SwitchSceneFunc procPost)
	{
		_fadeObj = Resources.Load<Texture2D>("UI/black");
		_fadeClr = new Color(1.0f, 1.0f, 1.0f, 0.0f);
		_fadeRect = new Rect(0, 0, Screen.width, Screen.height);

		AddStat(LobbyStatus.SceneSwitch);		                
		if (null != _fadeObj)
		{
			AddStat(LobbyStatus.FadeOut);
            do
            {
            	yield return null;
			}
			while (IsStatOn(LobbyStatus.FadeOut));
			
			if (null != procPre)
				procPre ();
			
			yield return new WaitForSeconds(0.2f);
			
			if (null != procPost)
				procPost ();
			
			AddStat(LobbyStatus.FadeIn);
            do
            {
            	yield return null;
			}
			while (IsStatOn(LobbyStatus.FadeIn));
		}

		_fadeObj = null;
		RemoveStat(LobbyStatus.Fading);
	}
    #endregion

    #region FUNCTIONS

    /// <summary>
    /// 플레이 시작
    /// </summary>
    private void StartPlayAuto()
    {
        CancelInvoke("DelayPlaying");
        Invoke("DelayPlaying", 1f);
    }

    private void DelayPlaying()
    {
        _jellyking.JumpDuration = _jumpDuration;
        _jellyking.SetPlaying();
    }

    /// <summary>
    /// 객체 리스트 수집
    /// </summary>
    private void CollectObjects()
    {
        BaseObject mapGround = new BaseObject();
        BaseObject enemyPig = new BaseObject();

        mapGround.Object = _ground;
        mapGround.Layer = LayerMask.NameToLayer("Map");

        enemyPig.Object = _flyingPig;
        enemyPig.Layer = LayerMask.NameToLayer("Enemy");

        _listObjects.Add(mapGround);
        _listObjects.Add(enemyPig);
    }

    /// <summary>
    /// 젤리킹의 히트 테스트 구현
    /// </summary>
    /// <param name="hi">젤리킹이 쿼리한 객체의 위치</param>
    private void Hittest(HittestInfo hi)
    {
        BaseObject hitObj = null;
        int hitLayer = Hittest(hi.layerMask, hi.queryBBox, ref hitObj, ref _tmpVec[(int)Constants.EGeometry.TempPos]);

        if (hitLayer > 0)
        {
            int layerMap = LayerMask.NameToLayer("Map");
            int layerEnemy = LayerMask.NameToLayer("Enemy");

            if (hitLayer == layerMap)
            {
                _tmpVec[(int)Constants.EGeometry.TempPos1].Set(
                    _jellyking.transform.position.x,
                    _jellyking.transform.position.y + _tmpVec[(int)Constants.EGeometry.TempPos].y,
                    _jellyking.transform.position.z);
                _jellyking.transform.position = _tmpVec[(int)Constants.EGeometry.TempPos1].Vec;
                _jellyking.JellykingBounce();
            }
            else if (hitLayer == layerEnemy)
            {
                if (false == IsStatOn(LobbyStatus.OnHitPig) &&
                    false == IsStatOn(LobbyStatus.OnAccomplishEvent))
                    OnHitPig();
            }

            hi.result = false;
        }
        else
        {
            if (IsStatOn(LobbyStatus.OnHitPig))
            {
                RemoveStat(LobbyStatus.OnHitPig);
            }
        }
    }

    private void Hittest(HittestSingleInfo hi)
    {

    }

    // Candidate type : Static(Ground), Dynamic(Enemy)
    /// <summary>
    /// 충돌 체크
    /// </summary>
    /// <param name="layerMask">레이어 구분 마스킹</param>
    /// <param name="queryBBox">충돌 체크 할 유니티 바운더리</param>
    /// <param name="hitObj">충돌 객체</param>
    /// <param name="areaOverlap">겹치는 위치 Y</param>
    /// <returns>충돌 객체의 레이어</returns>
    private int Hittest(int layerMask, Bounds queryBBox, ref BaseObject hitObj, ref Vector3f areaOverlap)
    {
        if (null != _tmpRect)
        {
            int i, layer;
            BetterList<BaseObject> listObj = _listObjects;

            _tmpRect[(int)Constants.EBBox.Jellyking].Set(queryBBox.min, queryBBox.max);

            for (i = 0; i < listObj.size; i++)
            {
                BaseObject obj = listObj[i];

                if (false == obj.IsObjectStatOn(BaseObject.ObjectStat.Removed) &&
                    false == obj.IsObjectStatOn(BaseObject.ObjectStat.Invisible) &&
                    null != obj.Object)
                {
                    layer = 1 << obj.Layer;
                    _tmpRect[(int)Constants.EBBox.Source].Set(obj.Object.GetComponent<Collider2D>().bounds.min,
                                                              obj.Object.GetComponent<Collider2D>().bounds.max);

                    if (0 != (layer & layerMask) && true == _tmpRect[(int)Constants.EBBox.Jellyking].IsIntersect(_tmpRect[(int)Constants.EBBox.Source]))
                    {
                        areaOverlap.y =
                            Mathf.Min(Mathf.Abs(_tmpRect[(int)Constants.EBBox.Jellyking].Bottom() - _tmpRect[(int)Constants.EBBox.Source].Top()),
                                Mathf.Abs(_tmpRect[(int)Constants.EBBox.Jellyking].Top() - _tmpRect[(int)Constants.EBBox.Source].Bottom()));
                        areaOverlap.x =
                            Mathf.Min(Mathf.Abs(_tmpRect[(int)Constants.EBBox.Jellyking].Right() - _tmpRect[(int)Constants.EBBox.Source].Left()),
                                Mathf.Abs(_tmpRect[(int)Constants.EBBox.Jellyking].Left() - _tmpRect[(int)Constants.EBBox.Source].Right()));
                        hitObj = obj;
                        return hitObj.Layer;
                    }
                }
            }
        }
        return 0;
    }

    private bool HittestLobbyItem(Vector3 posClickViewport, out MapItem mi)
    {
        mi = _ui.HittestLobbyItem(_itemQueue, posClickViewport);
        
        if (null != mi)
            return true;

        return false;
    }

    /// <summary>
    /// 젤리킹 충돌 발생
    /// </summary>
    /// <param name="hitObj"></param>
    void OnHitGround(HitObjectInfo hoi)
    {

    }

    #endregion
    
    #region DIG_FEVER_EVENT

    /// <summary>
    /// 터치 시간 간격
    /// </summary>
    /// <returns></returns>
    float GetDuration()
    {
        float timeDuration = Time.time - _tmLastTab;
        float getDuration = _jumpDuration;

        if (timeDuration < _jumpDuration)
        {
            // 최소 주기 0.075 초 보장
            float delat = Math.Max(0, timeDuration - _minJumpDuration);
            getDuration = _minJumpDuration + delat;
        }

        return getDuration;
    }

    void OnHitPig()
    {
        float maxDuration = _jumpDuration;
        float durationRange = maxDuration - _minJumpDuration;

        if (false == IsStatOn(LobbyStatus.OnShakePig))
        {
            StartCoroutine(ShakeFlyingPig());
        }

        float pause = GetDuration();
        float ratio = 1.0f - (((pause - _minJumpDuration) + 1e-05f) / durationRange);
        int dec = 1 + (int)(ratio / 0.33f);

        float tmClick = Time.time;
        if (tmClick - _tmLastTab > _jumpDuration)
        {
            _ui.OnHitPig(_attackPig);
            CreateGold(dec);
        }

        AddStat(LobbyStatus.OnHitPig);
    }

    /// <summary>
    /// 떨어지는 코인 생성
    /// </summary>
    private void CreateGold(int dec)
    {
        int numGold = dec;

        for (int i = 0; i < numGold; ++i)
        {
            // A coin past the queue's room would overwrite a queued one, which then never pops.
            if (_coinQueue.Full())
                break;
            CreateGoldItem(BaseObject.ObjectType.Gold);

            if (null != SoundManager.instance)
            {
                SoundManager.instance.PlayFx(FX.Coin, true);
            }
        }
    }

    IEnumerator ShakeFlyingPig()
    {
        AddStat(LobbyStatus.OnShakePig);

        if (null != _flyingPig)
        {
            float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
            float halfJellyking = (_jellyking.GetComponent<Collider2D>().bounds.size.y) / 2.0f;
            float halfPig = (_flyingPig.GetComponent<Collider2D>().bounds.size.y) / 2.0f;
            float distNonX = halfJellyking + halfPig;
            Color orgColor = _flyingPig.GetComponent<Renderer>().material.color;

            _posPigOrig.Set(_flyingPig.transform.localPosition);
            _flyingPig.GetComponent<Renderer>().material.color = _shakePigClr;

            float distX;

            do
            {
                yield return null;

                distX = _posPigOrig.y - _jellyking.GetComponent<Collider2D>().bounds.center.y;
                _tmpVec[(int)Constants.EGeometry.TempPos].Set(_jellyking.transform.position);
                _tmpVec[(int)Constants.EGeometry.TempPos].y += halfPig + halfJellyking;
                _flyingPig.transform.position = _tmpVec[(int)Constants.EGeometry.TempPos].Vec;
            }
            while (distX - distNonX < epsilon);

            _flyingPig.transform.localPosition = _posPigOrig.Vec;
            _flyingPig.GetComponent<Renderer>().material.color = orgColor;
        }

        RemoveStat(LobbyStatus.OnShakePig);
    }

    /// <summary>
    /// 발전기 이벤트에 대한 구현
    /// </summary>
    IEnumerator AccomplishDigging()
    {
        AddStat(LobbyStatus.OnAccomplishEvent);

        SSUnityGameWebLog.Log("on_fever_lobby");

        if (false == _accomplishEffect.activeSelf)
            _accomplishEffect.SetActive(true);

        StartTwinkleEffect();

        _jellyking.JellykingEmotionYum();
        float timePopItem = UnityEngine.Random.Range(1f, 5f);
        float delta = 0f;
        float coinPopPause = _accomplishCoinPopPause + 1.0f;
        while (delta < _accomplishEventDuration)
        {
            _tmpVec[(int)Constants.EGeometry.TempPos].Set(_effectRotate.transform.localRotation.eulerAngles);
            _tmpVec[(int)Constants.EGeometry.TempPos].z += _rotationSpeed;
            _effectRotate.transform.localRotation = Quaternion.Euler(_tmpVec[(int)Constants.EGeometry.TempPos].Vec);

            if (coinPopPause >= _accomplishCoinPopPause)
            {
                int numPopCoin = UnityEngine.Random.Range(_minAccomplishCoinPop, _maxAccomplishCoinPop + 1);
                CreateGold(numPopCoin);    // 콩 생성
                coinPopPause = 0.0f;
            }

            if (timePopItem < delta)
            {
                BaseObject.ObjectType type;
                int subIndex;

                if (false == GetLobbyItem(out type, out subIndex))
                {
                    type = BaseObject.ObjectType.JetPackLobby;
                    subIndex = 0;
                }

                CreateLobbyItem(type, subIndex);
                timePopItem = float.MaxValue;
            }

            coinPopPause += Time.deltaTime;
            delta += Time.deltaTime;
            yield return null;
        }

        RemoveStat(LobbyStatus.OnAccomplishEvent);
        _jellyking.JellykingEmotionNormal();
        ResetDig();
    }

    /// <summary>
    /// 초기화
    /// </summary>
    void ResetDig()
    {
        MsgSetting settingHp = GameDataManager.GetSetting("gold_pig_hp");
        MsgSetting settingAtk = GameDataManager.GetSetting("gold_pig_attack");
        int hp = (settingHp != null) ? settingHp.v_int : 300;
        _attackPig = (settingAtk != null) ? settingAtk.v_int : (int)Constants.EDefaultValue.DefaultAttackPig;

        if(true == _accomplishEffect.activeSelf)
            _accomplishEffect.SetActive(false);

        _ui.ResetDig(hp);
    }

    void CheckItemPopTime()
    {
        lock (_eventQueueLock)
        {
            // A. 코인 이펙트 체크
            while (false == _coinQueue.Empty())
            {
                MapItem front = _coinQueue.Front();
                float delta = Time.time - front.TagTime;

                if (delta > _coinPopDuration)
                {
                    front.OnItemAIActionCommand = (MapItem.Action act, MapItem item) =>
                    {
                        if (MapItem.Action.EndDepop == act && null != item)
                        {
                            UserDataManager.instance.GainGold(_rewardRate);
                            _ui.UpdateGold();
                            GameDataManager.instance.ReturnObject(item);

                            CheckAvatarAvailable();
                        }
                    };
                    front.DePopItem();
                    _coinQueue.Pop();
                }
                else
                {
                    break;
                }
            }

            // B. 아이템(로비) 체크
            while (false == _itemQueue.Empty())
            {
                var front = _itemQueue.Front();

                if (false == front.IsObjectStatOn(BaseObject.ObjectStat.Removed) &&
                    false == front.IsObjectStatOn(BaseObject.ObjectStat.Invisible))
                {
                    float delta = Time.time - front.TagTime;

                    if (delta > _coinPopDuration)
                    {
                        front.OnItemAIActionCommand = (MapItem.Action act, MapItem item) =>
                        {
                            if (MapItem.Action.EndDepop == act && null != item && null != item.Object)
                            {
                                Destroy(item.Object);
                            }
                        };

                        if (null != UserDataManager.instance.StartItem &&
                            false == front.Equals(UserDataManager.instance.StartItem))
                            front.DePopItem();

                        if (null == UserDataManager.instance.StartItem)
                        {
                            PickStartItem(front);
                        }

                        _itemQueue.Pop();
                    }
                    else
                    {
                        break;
                    }
                }
                else
                {
                    _itemQueue.Pop();
                }
            }
        }
    }

    void PickStartItem(MapItem mi)
    {
        if (null != mi.Object)
        {
            if (null != UserDataManager.instance.StartItem)
            {
                var miPrev = UserDataManager.instance.StartItem;
                miPrev.DePopItem();
            }

            mi.Object.transform.parent = _posItem.transform;
            _tmpVec[(int)Constants.EGeometry.TempPos].Set(0.0f, 0.0f, 0.0f);
            mi.OnGain(_tmpVec[(int)Constants.EGeometry.TempPos].Vec);

            UserDataManager.instance.StartItem = mi;
        }
    }

    /// <summary>
    /// 로비씬에서 되돌아올 경우 대기 중(Queue)인 코인을 회수
    /// </summary>
    void ClearUngainedGoldImmediately()
    {
        lock (_eventQueueLock)
        {
            while (false == _coinQueue.Empty())
            {
                MapItem front = _coinQueue.Front();

                GameDataManager.instance.ReturnObject(front);
                front.RemoveItem(false);
                _coinQueue.Pop();
            }
        }
    }

    /// <summary>
    /// 로비씬 UI 활성화
    /// </summary>
    void InvalidateUI()
    {
        ResetDig();
        _ui.UpdateGold();
        _ui.UpdateGem();
        _ui.UpdateRecord();

        CheckAvatarAvailable();
    }
    #endregion

    #region TWINKLE_STAR_EFFECT
    void CreateTwinkleStars()
    {
        GameObject objTwinkle = Resources.Load("Effect/TwinkleStar") as GameObject;

        if (null != objTwinkle)
        {
            for (int i = 0; i < _twinkleStars.Length; i++)
            {
                _twinkleStars[i] = Instantiate(objTwinkle) as GameObject;
                _twinkleStars[i].transform.parent = _twinklePosition[i].transform;
                _twinkleStars[i].SetActive(false);
            }
        }
    }

    void StartTwinkleEffect()
    {
        _twinkleOccupied = 0;

        for (int i = 0; i < _twinkleStars.Length; i++)
        {
            StartCoroutine(SetTwinklePosition(i));
        }
    }

    /// <summary>
    /// 별똥별 이펙트 간 Delay 설정
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    IEnumerator SetTwinklePosition(int index)
    {
        while (IsStatOn(LobbyStatus.OnAccomplishEvent))
        {
            float delta = UnityEngine.Random.Range(0.0f, 0.5f);

            // 별똥별 간 Delay
            while (delta > 0.0f)
            {
                delta -= Time.deltaTime;
                yield return null;
            }

            // 등장 위치 랜덤 선택
            int pos = -1;
            int idxInit = UnityEngine.Random.Range(0, (int)Constants.EStar.MaxStarCount);
            for (int i = 0; i < _twinklePosition.Length; ++i)
            {
                int idx = (idxInit + i) % _twinklePosition.Length;
                int stat = 1 << idx;

                if ((_twinkleOccupied & stat) != stat)
                {
                    pos = idx;
                    break;
                }
            }

            // 별똥별 이펙트
            if (pos > -1 && pos < _twinklePosition.Length)
            {
                bool isInc = true;
                bool isComplete = false;
                float alpha = 0.0f;
                
                // 활성화
                if (false == _twinkleStars[index].activeSelf)
                    _twinkleStars[index].SetActive(true);

                _twinkleStars[index].transform.parent = _twinklePosition[pos].transform;
                _twinkleStars[index].transform.position = _twinklePosition[pos].transform.position;
                SetObjectAlpha(_twinkleStars[index], alpha);

                int stat = 1 << pos;
                _twinkleOccupied |= stat;
                do
                {
                    if (false == IsStatOn(LobbyStatus.OnAccomplishEvent))
                        break;

                    if (false == isInc)
                    {
                        alpha -= 0.05f;
                        if (alpha <= 0.0f)
                        {
                            alpha = 0.0f;
                            isComplete = true;
                        }
                    }
                    else
                    {
                        alpha += 0.05f;
                        if (alpha >= 1.0f)
                        {
                            alpha = 1.0f;
                            isInc = false;
                        }
                    }

                    SetObjectAlpha(_twinkleStars[index], alpha);
                    yield return null;
                } while (false == isComplete);                

                _twinkleOccupied &= ~stat;
            }
        }

        // 비활성화
        if (true == _twinkleStars[index].activeSelf)
            _twinkleStars[index].SetActive(false);
    }

    void SetObjectAlpha(GameObject objTarget, float val)
    {
        if (null != objTarget && null != objTarget.GetComponent<Renderer>())
        {
            Color color = objTarget.GetComponent<Renderer>().material.color;
            color.a = val;
            objTarget.GetComponent<Renderer>().material.color = color;
        }
    }

    #endregion

    #region AVATAR_RELATED
    void CheckAvatarAvailable()
    {
        UserDataManager.instance.UpdateDeservedAvatar();
        if (0 < UserDataManager.instance.NewAvatarCount)
        {
            _ui.SetAvatarBadge((int)UserDataManager.instance.NewAvatarCount);
        }
    }
    #endregion

    #region GOLD_PIG_AND_GOLD
    void GetItemsPopRate()
    {
        MsgGoldPig gpHeal = GameDataManager.GetGoldPig("addition_heart");
        MsgGoldPig gpMagnet = GameDataManager.GetGoldPig("magnet");
        MsgGoldPig gpShield = GameDataManager.GetGoldPig("shield");
        MsgGoldPig gpNinja = GameDataManager.GetGoldPig("ninja");
        MsgGoldPig gpRocket_500 = GameDataManager.GetGoldPig("rocket_500");
        MsgGoldPig gpRocket_1000 = GameDataManager.GetGoldPig("rocket_1000");
        MsgGoldPig gpRocket_3000 = GameDataManager.GetGoldPig("rocket_3000");
        MsgGoldPig gpRocket_5000 = GameDataManager.GetGoldPig("rocket_5000");

        _rateItems[0] = (gpHeal == null) ? 0.05f : gpHeal.ratePop;
        _rateItems[1] = (gpMagnet == null) ? 0.05f : gpMagnet.ratePop;
        _rateItems[2] = (gpShield == null) ? 0.05f : gpShield.ratePop;
        _rateItems[3] = (gpNinja == null) ? 0.05f : gpNinja.ratePop;
        _rateItems[4] = (gpRocket_500 == null) ? 0.1f : gpRocket_500.ratePop;
        _rateItems[5] = (gpRocket_1000 == null) ? 0.2f : gpRocket_1000.ratePop;
        _rateItems[6] = (gpRocket_3000 == null) ? 0.05f : gpRocket_3000.ratePop;
        _rateItems[7] = (gpRocket_5000 == null) ? 0.01f : gpRocket_5000.ratePop;
    }
    bool GetLobbyItem(out BaseObject.ObjectType typeItem, out int subIndex)
    {
        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
        typeItem = BaseObject.ObjectType.None;
        subIndex = -1;

        var randRate = UnityEngine.Random.Range(0f, 1f);
        for (int i = 0; i < _rateItems.Length; ++i)
        {
            if (_rateItems[i] > epsilon)
            {
                if (randRate < _rateItems[i])
                {
                    switch (i)
                    {
                        case 0: typeItem = BaseObject.ObjectType.LifeLobby; break;
                        case 1: typeItem = BaseObject.ObjectType.MagnetLobby; break;
                        case 2: typeItem = BaseObject.ObjectType.OverwhelmingLobby; break;
                        case 3: typeItem = BaseObject.ObjectType.NinjaLobby; break;
                        default: break;
                    }

                    subIndex = -1;
                    if (BaseObject.ObjectType.None == typeItem)
                    {
                        typeItem = BaseObject.ObjectType.JetPackLobby;
                        subIndex = i - _COUNT_ITEM_ROCKET;
                    }
                    break;
                }
                else
                {
                    randRate -= _rateItems[i];
                }
            }
        }

        if (BaseObject.ObjectType.None != typeItem)
        {
            return true;
        }
        return false;
    }

    void CreateGoldItem(BaseObject.ObjectType typeItem)
    {
        MapItem mi = (MapItem)GameDataManager.instance.FetchObject(typeItem);

        if (null != mi && null != _listObjects[(int)Constants.EBBox.Jellyking] &&
                          null != _listObjects[(int)Constants.EBBox.Source] &&
                          null != _listObjects[(int)Constants.EBBox.Jellyking].Object &&
                          null != _listObjects[(int)Constants.EBBox.Source].Object)
        {
            _tmpVec[(int)Constants.EGeometry.TempPos].Set(_listObjects[(int)Constants.EBBox.Source].Object.transform.position -
                                                          _listObjects[(int)Constants.EBBox.Jellyking].Object.transform.position);

            _tmpVec[(int)Constants.EGeometry.TempPos].y += (_listObjects[(int)Constants.EBBox.Source].Object.GetComponent<Renderer>().bounds.size.y / 2) + 0.2f;
            mi.Set(typeItem, _tmpVec[(int)Constants.EGeometry.TempPos], 1.0f, _listObjects[(int)Constants.EBBox.Jellyking]);
            mi.TagTime = Time.time;

            lock (_eventQueueLock)
            {
                _coinQueue.Push(mi);
            }

            mi.DropItem(_listObjects[(int)Constants.EBBox.Source], _listObjects[(int)Constants.EBBox.Jellyking]);
        }
    }

    void CreateLobbyItem(BaseObject.ObjectType typeItem, int subIndex = -1)
    {
        MapItem mi = new MapItem();

        if (null != mi && null != _listObjects[(int)Constants.EBBox.Jellyking] &&
                          null != _listObjects[(int)Constants.EBBox.Source] &&
                          null != _listObjects[(int)Constants.EBBox.Jellyking].Object &&
                          null != _listObjects[(int)Constants.EBBox.Source].Object)
        {
            _tmpVec[(int)Constants.EGeometry.TempPos].Set(_listObjects[(int)Constants.EBBox.Source].Object.transform.position);
            _tmpVec[(int)Constants.EGeometry.TempPos].y += (_listObjects[(int)Constants.EBBox.Source].Object.GetComponent<Renderer>().bounds.size.y / 2) + 0.2f;

            Vector3 posViewport;

            {
                Vector3 posWorld = _tmpVec[(int)Constants.EGeometry.TempPos].Vec;

                posViewport = _mainCam.WorldToViewportPoint(posWorld);
            }

            _ui.CreateLobbyItem(typeItem, mi, posViewport, subIndex);

            _tmpVec[(int)Constants.EGeometry.TempPos].Set(_listObjects[(int)Constants.EBBox.Jellyking].Object.transform.position);
            _tmpVec[(int)Constants.EGeometry.TempPos].y += _listObjects[(int)Constants.EBBox.Jellyking].Object.GetComponent<Renderer>().bounds.size.y / 2;

            Vector3 posViewport2;
            {
                Vector3 posWorld = _tmpVec[(int)Constants.EGeometry.TempPos].Vec;
                posViewport2 = _mainCam.WorldToViewportPoint(posWorld);
            }

            mi.OnItemAIActionCommand = (MapItem.Action act, MapItem item) =>
            {
                lock (_eventQueueLock)
                {
                    _itemQueue.Push(item);
                }
            };

            _ui.DropLobbyItem(mi, posViewport2);

        }
    }

    void CreateInventoryItem(MsgRewardItem mri, LobbySceneUI.deleCompleteCreateItem OnComplete)
    {
        MapItem item = new MapItem();

		if(null != item && null != _listObjects && 0 < _listObjects.size && null != _listObjects[0])
        {
			_tmpVec[(int)Constants.EGeometry.TempPos].Set(_listObjects[0].Object.transform.position);
			_tmpVec[(int)Constants.EGeometry.TempPos].x = 0.0f;
            _tmpVec[(int)Constants.EGeometry.TempPos].y += _listObjects[0].Object.GetComponent<Renderer>().bounds.size.y / 2;

            Vector3 posViewport;
            {
                Vector3 posWorld = _tmpVec[(int)Constants.EGeometry.TempPos].Vec;
                posViewport = _mainCam.WorldToViewportPoint(posWorld);
            }            

            _ui.CreateInventoryItem(item, mri, posViewport, OnComplete);
        }
    }
    #endregion

    #region DATA_SAVE
    IEnumerator AutoSave()
    {
        while (true)
        {
            yield return new WaitForSeconds(_autoSaveTime);

            if (_ui.IsActiveLobby())
            {
                UserDataManager.instance.SaveUser();
            }
        }
    }

    void UpdateRanking()
    {
        string userID = LoginManager.Instance.UserId;

        if (!string.IsNullOrEmpty(userID))
        {
            RankingManager.Instance.OnRefresh = (bool succ) =>
            {
                // 화면 업데이트
                if (succ && null != _ui)
                {
                    _ui.UpdateRecord();
                }
            };

            RankingManager.Instance.RefreshAll(userID);
        }
    }
    #endregion

    /// <summary>
    /// 서버에 요청한 로컬 푸쉬보상이 있을 경우, 인벤토리에 젤리 획득
    /// (정상적으로 젤리를 획득했을 경우에만 체크)
    /// </summary>
    private void CheckLocalPushRewardItem()
    {
        // 정상적으로 젤리를 획득했을 경우에만 체크
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.GotLocalPushRewardItem))
        {
            string strName;
            string strReward;
            string strMsg;
            
            strMsg = StringTable.ExistString("str.msg.localpush.reward") ? StringTable.Get("str.msg.localpush.reward") : "welcome back! you got {0}";
            
            if (0 < UserDataManager.instance.Inventory.Count)
            {	
                MsgRewardItem mri = UserDataManager.instance.Inventory[0];
                
                CreateInventoryItem(mri, (bool succ, MapItem mi) =>
                {
                    if (null != mi)
                    {
                        strName = mri.name;
                            
                        if (SystemLanguage.Korean == Application.systemLanguage)
                            strName = mri.nameKo;

                        strReward = string.Format(strMsg, strName);
                                                                        
                        // 팝업 연출
                        GameObject objDialog = Util.ShowDialog("UI/Dialog_notice", strReward);
						if(null != objDialog)
						{
							Dialog dialog = objDialog.GetComponent<Dialog>();
							if(null != dialog)
							{
								dialog.OnDisMiss = (bool confirmed) =>
								{
									PickStartItem(mi);
                                    UserDataManager.instance.Inventory.Clear();
								};
							}
						}
                    }
            	});
            }
        
            // 반환
            UserDataManager.instance.RemoveStat(UserDataManager.UserStat.GotLocalPushRewardItem);
        }
    }

    private void CheckEvent()
    {
        List<MsgShopCostume> costumes = GameDataManager.instance.Costumes;
        
        StartCoroutine(LoginManager.Instance.CheckServerTime(null, (bool ok, DateTime currTime, IRankData rankData) =>
        {
            DateTime currServerTime;
            if (ok)
            {
                currServerTime = System.Convert.ToDateTime(currTime.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            }
            else
            {
                currServerTime = System.Convert.ToDateTime(DateTime.Now.ToString("MM/dd/yyyy", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            }
            
            #if UNITY_EDITOR || UNITY_ANDROID
            foreach (var costume in costumes)
            {
                if (!string.IsNullOrEmpty(costume.dateOpen) && !string.IsNullOrEmpty(costume.dateClose))
                {
                    try
                    {
                        DateTime openTime = System.Convert.ToDateTime(costume.dateOpen);
                        DateTime closeTime = System.Convert.ToDateTime(costume.dateClose);

                        TimeSpan openSpan = currServerTime.Subtract(openTime);
                        TimeSpan closeSpan = currServerTime.Subtract(closeTime);

                        if (openSpan.TotalSeconds >= 0 && closeSpan.TotalSeconds <= 0)
                        {
                            costume.noad = false;
                        }
                        else
                        {
                            costume.noad = true;
                        }
                    }
                    catch
                    {
                    }
                }
                else
                {
                    costume.noad = false;
                }
            }
            #endif
           
            MsgSetting settingNewyearsStart = GameDataManager.GetSetting("start_date_newyears_event");
            MsgSetting settingNewyearsEnd = GameDataManager.GetSetting("end_date_newyears_event");
            if (null != settingNewyearsStart && null != settingNewyearsEnd)
            {
                try
                {
                    DateTime eventOpenTime = System.Convert.ToDateTime(settingNewyearsStart.v_string);
                    DateTime eventCloseTime = System.Convert.ToDateTime(settingNewyearsEnd.v_string);
                    
                    TimeSpan openSpan = currServerTime.Subtract(eventOpenTime);
                    TimeSpan closeSpan = currServerTime.Subtract(eventCloseTime);
                    
                    if (openSpan.TotalSeconds >= 0 && closeSpan.TotalSeconds <= 0)
                    {
                        GameObject obj = GameObject.Find("Root/Lobby/FlyingPig");
                        GameObject objEye = GameObject.Find("Root/Lobby/FlyingPig/Eye");
                        if (null != obj && null != objEye)
                        {
                            Animator aniBuble = obj.GetComponent<Animator>();
                            SpriteRenderer srBuble = obj.GetComponent<SpriteRenderer>();
                            BoxCollider2D colBuble = obj.GetComponent<BoxCollider2D>();
                            Renderer rendBuble = Util.GetObjectRenderer(obj);
                            
                            if (null != aniBuble && null != srBuble && null != rendBuble && null != colBuble)
                            {
                                // prefab 대체후 처리
                                aniBuble.enabled = false;
                                srBuble.sprite = Resources.Load("Bg/lucky", typeof(Sprite)) as Sprite;
                                obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                                _tmpVec[(int)Constants.EGeometry.TempPos].Set(rendBuble.bounds.size.x / _jellyking.gameObject.transform.localScale.x,
                                                                              rendBuble.bounds.size.y / _jellyking.gameObject.transform.localScale.y,
                                                                              0.0f);
                                colBuble.size = _tmpVec[(int)Constants.EGeometry.TempPos].Vec;
                                
                                if(true == objEye.activeSelf)
                                    objEye.SetActive(false);
                            }           
                        }
                    }
                }
                catch
                {
                }
            }
                        
            MsgSetting settingEventStart = GameDataManager.GetSetting("start_date_event_notice");
            MsgSetting settingEventEnd = GameDataManager.GetSetting("end_date_event_notice");

            if (null != settingEventStart && null != settingEventEnd)
            {
                try
                {
                    DateTime eventOpenTime = System.Convert.ToDateTime(settingEventStart.v_string);
                    DateTime eventCloseTime = System.Convert.ToDateTime(settingEventEnd.v_string);
                    
                    TimeSpan openSpan = currServerTime.Subtract(eventOpenTime);
                    TimeSpan closeSpan = currServerTime.Subtract(eventCloseTime);

                    if (openSpan.TotalSeconds >= 0 && closeSpan.TotalSeconds <= 0)
                    {
                        string msgEvent = StringTable.ExistString("str.msg.event.notice") ? StringTable.Get("str.msg.event.notice") : string.Empty;

                        if (false == string.IsNullOrEmpty(msgEvent))
                        {
                            _ui.ShowEventNotice(msgEvent);
                        }
                    }
                }
                catch
                {
                }
            }
        }));
    }

    #region SUPPORT
    bool IsStatOn(LobbyStatus checkStat)
    {
        return (_status & checkStat) != 0 ? true : false;
    }

    bool IsStatMultiOn(LobbyStatus checkStat)
    {
        return (_status & checkStat) == checkStat ? true : false;
    }

    void AddStat(LobbyStatus add)
    {
        _status |= add;
    }

    void RemoveStat(LobbyStatus del)
    {
        _status = _status & ~del;
    }
    
    void ResetStat()
    {
        _status = 0;
    }


    #endregion

	delegate void FuncAct(DateTime time);
	delegate void SwitchSceneFunc();
}
