/*
 * Runs the in-game heads-up display. Awake looks up every widget by its scene path once, and the
 * public Update and Reset methods later refresh HP, score, gold, gem and bubble indicators from
 * UserDataManager. Distance marker lines are created from a prefab and keyed by rounded distance.
 * They are scrolled and destroyed once they fall below the screen rectangle that Start computes. A
 * runner sprite on a vertical minimap follows normalized progress. Pause, resume, exit and the end
 * of a reward fly-in are not acted on here; they are forwarded through OnMainSceneUIActionCommand,
 * so a listener must be assigned for them to have any effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Protocol;
using JellyBubble;

public class MainSceneUI : MonoBehaviour
{
    /// <summary>
    /// Commands raised to the listener. Only FinishGainAni is sent with an object.
    /// </summary>
    public enum Action
    {
        ResetGame = 0,
        PauseGame,
        ResumeGame,
        ExitGame,
        FinishGainAni,
    }

    /// <summary>
    /// The obj argument defaults to null and is filled only for FinishGainAni.
    /// </summary>
    public delegate void MainSceneUIActionCommand(Action act, BaseObject obj = null);

    /// <summary>
    /// Single listener slot. When it is null, OnBtnPause plays the button sound and then stops, so
    /// no dialog and no pause happen.
    /// </summary>
    public MainSceneUIActionCommand OnMainSceneUIActionCommand = null;

    // component 
    GameObject    _topBar = null;
    UILabel       _score = null;
    UILabel       _hp = null;
    /// <summary>
    /// Fill sprite of each HP slot. UpdateHP sets each fillAmount to that slot's share of the
    /// current HP.
    /// </summary>
    UISprite[]    _hpLife = null;
    /// <summary>
    /// Whole HP slot containers. Only the last one is ever shown or hidden, by UpdateHP.
    /// </summary>
    GameObject[]  _hpLifeDeck = null;      
    /// <summary>
    /// Anchors in TopBar whose local positions are the targets that gained items fly to.
    /// </summary>
    GameObject    _posHpDeck = null;
    GameObject    _posBubbleDeck = null;
    GameObject    _posGoldDeck = null;
    UILabel       _gold = null;
    UILabel       _gem = null;
    GameObject    _tutorial = null;
    UILabel       _tutorialMsg1 = null;
    UILabel       _tutorialMsg2 = null;

    /// <summary>
    /// Camera that renders the UI. Every viewport-to-UI and screen-to-world conversion here goes
    /// through it.
    /// </summary>
    Camera        _uiCam = null;
    /// <summary>
    /// World-space bounds of the whole screen as seen by _uiCam. EvaluateClientRect fills it only
    /// once, in Start.
    /// </summary>
    Rectanglef    _rectClient = null;    
    /// <summary>
    /// Scratch objects reused across calls to avoid allocations. Their contents only mean something
    /// inside the method that just set them.
    /// </summary>
    Rectanglef    _tmpRect = null;
    Vector3f      _tmpVec = null;

    // for minimap
    UIWidget     _runnerBar = null;
    UISprite     _runner = null;

    // root 
    GameObject    _dialogRoot = null;

    // bubbles 
    GameObject[]  _bubbles = null;

    /// <summary>
    /// Keys collected during a foreach over _critLines and removed afterwards, because a Dictionary
    /// cannot be modified while it is being enumerated.
    /// </summary>
    BetterList<int> _delKeys = null;
    /// <summary>
    /// Marker lines keyed by rounded distance, so each distance gets at most one line.
    /// </summary>
    Dictionary<int, GameObject> _critLines = null;

    /// <summary>
    /// Allocates the arrays from MainLogic enum sizes, then finds widgets by hard-coded hierarchy
    /// paths. If a path stops matching, GameObject.Find returns null and the chained GetComponent
    /// throws. Only four HP slots are filled, so PlayerStartDeckNum.Max must be at least four.
    /// </summary>
    void Awake()
    {
        _bubbles = new GameObject[(int)MainLogic.BubbleIdx.Max];
        _hpLifeDeck = new GameObject[(int)MainLogic.PlayerStartDeckNum.Max];
        _hpLife = new UISprite[(int)MainLogic.PlayerStartDeckNum.Max];
        _critLines = new Dictionary<int, GameObject>();

        _delKeys = new BetterList<int>();
        _rectClient = new Rectanglef();
        _tmpRect = new Rectanglef();
        _tmpVec = new Vector3f();

        _topBar = GameObject.Find("UI Root/TopBar");
        _uiCam = GameObject.Find("UI Root/Camera").GetComponent<Camera>();
        _dialogRoot = GameObject.Find("UI Root/Dialog Root");

        _posHpDeck = GameObject.Find("TopBar/posItem_HpDeck");
        _posBubbleDeck = GameObject.Find("TopBar/posItem_BubbleDeck");
        _posGoldDeck = GameObject.Find("TopBar/posItem_goldDeck");

        _hpLife[0] = GameObject.Find("TopBar/Jellyking/PlayInfo/HPBar/HP1/Life").GetComponent<UISprite>();
        _hpLife[1] = GameObject.Find("TopBar/Jellyking/PlayInfo/HPBar/HP2/Life").GetComponent<UISprite>();
        _hpLife[2] = GameObject.Find("TopBar/Jellyking/PlayInfo/HPBar/HP3/Life").GetComponent<UISprite>();
        _hpLife[3] = GameObject.Find("TopBar/Jellyking/PlayInfo/HPBar/HP4/Life").GetComponent<UISprite>();
        _score = GameObject.Find("TopBar/Jellyking/Score").GetComponent<UILabel>();
        _gold = GameObject.Find("TopBar/Jellyking/Gold/Txt").GetComponent<UILabel>();
        _gem = GameObject.Find("TopBar/Jellyking/Gem/Txt").GetComponent<UILabel>();

        _runnerBar = GameObject.Find("ClientArea/Distance_Semiboss/Runner").GetComponent<UIWidget>();
        _runner = GameObject.Find("ClientArea/Distance_Semiboss/Runner/jellyking").GetComponent<UISprite>();
       
        // Uses transform.Find under UI Root because GameObject.Find only returns active objects,
        // and the tutorial dialog may start inactive.
        _tutorial = GameObject.Find("UI Root").transform.Find("DialogTutorial").gameObject;
        _tutorialMsg1 = GameObject.Find("UI Root").transform.Find("DialogTutorial/tutorialMsg1/Txt").gameObject.GetComponent<UILabel>();
        _tutorialMsg2 = GameObject.Find("UI Root").transform.Find("DialogTutorial/tutorialMsg2/Txt").gameObject.GetComponent<UILabel>();

        _hpLifeDeck[0] = GameObject.Find("TopBar/Jellyking/PlayInfo/HPBar/HP1");
        _hpLifeDeck[1] = GameObject.Find("TopBar/Jellyking/PlayInfo/HPBar/HP2");
        _hpLifeDeck[2] = GameObject.Find("TopBar/Jellyking/PlayInfo/HPBar/HP3");
        _hpLifeDeck[3] = GameObject.Find("TopBar/Jellyking/PlayInfo/HPBar/HP4");

        _bubbles[(int)MainLogic.BubbleIdx.J] = GameObject.Find("TopBar/Jellyking/Bubbles/J");
        _bubbles[(int)MainLogic.BubbleIdx.E] = GameObject.Find("TopBar/Jellyking/Bubbles/E");
        _bubbles[(int)MainLogic.BubbleIdx.L_L] = GameObject.Find("TopBar/Jellyking/Bubbles/L-L");
        _bubbles[(int)MainLogic.BubbleIdx.L_R] = GameObject.Find("TopBar/Jellyking/Bubbles/L-R");
        _bubbles[(int)MainLogic.BubbleIdx.Y] = GameObject.Find("TopBar/Jellyking/Bubbles/Y");
    }
    
    /// <summary>
    /// Start runs after every Awake, so Reset can already read all the widgets found there.
    /// </summary>
    void Start()
    {
        // resets when the game starts
        Reset();
        
        // configure pause button(this) 
        this.SetBtnHandler("TopBar/BtnPause", "OnBtnPause");
    
        EvaluateClientRect();
       
        // For any system language other than Korean or English, Util.ChangeFont is called with
        // these two font names on this UI subtree.
        if( Application.systemLanguage != SystemLanguage.Korean &&
            Application.systemLanguage != SystemLanguage.English)
        {
            Util.ChangeFont("BMJUA_otf", "Font/NotoSansCJKkr-Bold_dup", this.transform);
        }
    }

    void Update()
    {
        // In Unity, the Android back button also reports as KeyCode.Escape, so it opens the pause
        // dialog unless a pause or dialog is already active.
        if (Input.GetKeyDown (KeyCode.Escape)) 
        {
            if( UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseGame) == false &&
                UserDataManager.instance.IsShowDialog() == false)
            {
                OnBtnPause();
            }
        }
    }

    /// <summary>
    /// Pause flow: notify the listener, build a confirm dialog from three string-table entries,
    /// register it with UserDataManager, and route its dismissal to resume or exit.
    /// </summary>
    void OnBtnPause()
    {
        // This guard is repeated here because OnPuaseGame calls this method directly, bypassing
        // the check in Update.
        if( UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseGame) ||
            UserDataManager.instance.IsShowDialog() )
        {
            return;     // dialog opened
        }

        // sound
        if( SoundManager.instance != null )
        {
            SoundManager.instance.PlayFx(FX.Button, true);
        }
        
        if (this.OnMainSceneUIActionCommand != null)
        {
            // The pause command goes out before the dialog is built. If any of the three string
            // lookups fails, the game is paused but no dialog appears to resume it.
            this.OnMainSceneUIActionCommand(Action.PauseGame);

            string msgPauseGame, btnResume, btnExit;
            if (StringTable.instance.TryGetString("msg_pause_dialog", out msgPauseGame) &&
                StringTable.instance.TryGetString("btn_game_resume", out btnResume) &&
                StringTable.instance.TryGetString("btn_move_lobby", out btnExit))
            {
                GameObject goDialog = Util.ShowDialog("UI/Dialog_confirm",
                    msgPauseGame,
                    btnResume,
                    btnExit);
                if (goDialog != null)
                {
                    // The dialog is pushed onto UserDataManager's dialog list here, and the
                    // dismiss handler below pops it.
                    UserDataManager.instance.PushDialog(goDialog);

                    Dialog dlg = goDialog.GetComponent<Dialog>();
                    if (dlg != null)
                    {
                        dlg.SetBackbuttonInvert();
                        dlg.OnDisMiss = delegate(bool confirmed)
                        {
                            if( SoundManager.instance != null )
                            {
                                SoundManager.instance.PlayFx(FX.Button, true);
                            }
                            UserDataManager.instance.PopDialog();

                            // confirmed is true for the resume button and false for the exit
                            // button. In both cases the listener is called without checking
                            // whether it is still assigned.
                            if (confirmed)
                            {
                                // Resume button handler
                                this.OnMainSceneUIActionCommand(Action.ResumeGame);
                            }
                            else
                            {
                                // Quit button handler
                                this.OnMainSceneUIActionCommand(Action.ExitGame);
                            }
                        };
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps the four screen corners, at depth 0.5 in front of the camera, into world space and
    /// expands the reset rectangle to cover all four. The corner order does not affect the result.
    /// Because this runs only from Start, later changes to the screen size are not reflected.
    /// </summary>
    void EvaluateClientRect()
    {
        if( _uiCam != null )
        {
            _rectClient.Reset();
            for( int i = 0; i < 4; i++ )
            {
                switch(i)
                {
                case 0:
                    _tmpVec.Set(0.0f, (float)Screen.height, 0.5f);
                    break;
                case 1:
                    _tmpVec.Set((float)Screen.width, (float)Screen.height, 0.5f);
                    break;
                case 2:
                    _tmpVec.Set((float)Screen.width, 0.0f, 0.5f);
                    break;
                case 3:
                    _tmpVec.Set(0.0f, 0.0f, 0.5f);
                    break;
                }
                
                Vector3 worldPos = _uiCam.ScreenToWorldPoint(_tmpVec.Vec);
                _rectClient.Expand(worldPos);
            }
        }
    }

    /// <summary>
    /// Returns the bottom and top world Y of the runner bar's corners. Both stay 0 when the bar is
    /// missing.
    /// </summary>
    void GetMinimapMinMax(out float posMin, out float posMax)
    {
        posMin = posMax = 0.0f;
        
        // evaluate the position of runner on map 
        if (_runnerBar != null)
        {
            _tmpRect.Reset();
            for (int i = 0; i < _runnerBar.worldCorners.Length; i++)
            {
                _tmpRect.Expand(_runnerBar.worldCorners[i]);
            }
            posMin = _tmpRect.Bottom();
            posMax = _tmpRect.Top();
        }
    }

    /// <summary>
    /// Places the runner at the bar's bottom, which is the same as SetPosRunner(0).
    /// </summary>
    void ResetMinimap()
    {
        // reset the position of runner on map
        if (_runner != null)
        {
            float posMin, posMax;
            GetMinimapMinMax (out posMin, out posMax);
            _tmpVec.Set (_runner.transform.position);
            _tmpVec.y = posMin;
            _runner.transform.position = _tmpVec.Vec;
        }
    }

    /// <summary>
    /// Linear interpolation up the bar without clamping. For example, with posMin -1, posMax 1 and
    /// normDistance 0.25, the runner goes to -1 + 0.25 × 2 = -0.5. Values outside 0 to 1 put it
    /// beyond the bar.
    /// </summary>
    void SetPosRunner(float normDistance)
    {
        // change the position of runner on map
        if( _runner != null )
        {
            float posMin, posMax;
            GetMinimapMinMax(out posMin, out posMax);

            _tmpVec.Set(_runner.transform.position);
            float posRunner;
            float posLen = posMax - posMin;
            posRunner = posMin + normDistance * posLen;
            _tmpVec.y = posRunner;
            _runner.transform.position = _tmpVec.Vec;
        }
    }
    
    /// <summary>
    /// Destroys every marker line and empties the dictionary, then refreshes the minimap and all
    /// top-bar values. Start calls it once, and callers can call it again to restart the display.
    /// </summary>
    public void Reset()
    {
        int i;
        foreach( KeyValuePair<int, GameObject> kv in _critLines )
        {
            GameObject critLine = kv.Value;
            Destroy(critLine);
            _delKeys.Add(kv.Key);
        }
        
        for( i = 0; i < _delKeys.size; i++ )
        {
            _critLines.Remove(_delKeys[i]);
        }
        _critLines.Clear();
        _delKeys.Clear();

        ResetMinimap();
        UpdateHP();
        UpdateScore();
        UpdateGold();
        UpdateGem();
        UpdateBubbles();
    }

    /// <summary>
    /// Shows the last HP slot only when the maximum slot count exceeds the basic count. Then it
    /// fills each slot i with HP minus i, capped at 1.
    /// </summary>
    public void UpdateHP()
    {
        int i;
        int basicDeckNum = UserDataManager.instance.MaxLifeDeckNum();
        if(basicDeckNum > UserDataManager.instance.BasicLifeDeckNum())
        {
            if(_hpLifeDeck[(int)MainLogic.PlayerStartDeckNum.Max - 1] != null &&
               _hpLifeDeck[(int)MainLogic.PlayerStartDeckNum.Max - 1].activeSelf == false)
            {
                _hpLifeDeck[(int)MainLogic.PlayerStartDeckNum.Max - 1].SetActive(true);
            }
        }
        else 
        {
            if(_hpLifeDeck[(int)MainLogic.PlayerStartDeckNum.Max - 1] != null &&
               _hpLifeDeck[(int)MainLogic.PlayerStartDeckNum.Max - 1].activeSelf == true)
            {
                _hpLifeDeck[(int)MainLogic.PlayerStartDeckNum.Max - 1].SetActive(false);
            }
        }

        if(_hp != null)
        {
            _hp.text = UserDataManager.instance.HP.ToString();
        }

        float hp;
        // Values within this tiny epsilon below 1 snap to a full slot, so floating-point error
        // does not leave a full slot looking slightly short.
        float decrease = Constants.GeneralConstants._singleFloatEpsilonPico;
        // Assumes MaxLifeDeckNum never exceeds the length of _hpLife. For example, with HP 2.5 the
        // slots get 1, 1, 0.5 and -0.5, and the last one, at or below zero, shows as empty.
        for (i = 0; i < basicDeckNum; i++)
        {
            hp = UserDataManager.instance.HP - i;
            if(hp > 1.0f - decrease)
            {
                hp = 1.0f;
            }
            _hpLife[i].fillAmount = hp;
        }
    }

    /// <summary>
    /// Zero is formatted separately because the custom format "#,###" renders 0 as an empty string.
    /// For example, 1234567 becomes "1,234,567 M", using the current culture's group separator.
    /// </summary>
    public void UpdateScore()
    {
        if( _score != null )
        {
            string scoreStr;
            uint score = UserDataManager.instance.Score;
            if (score == 0u)
            {
                scoreStr = string.Format("{0} M", score);
            }
            else
            {
                scoreStr = string.Format("{0:#,###} M", score);
            }
            _score.text = scoreStr;
        }
    }

    /// <summary>
    /// Follows the same zero rule as UpdateScore, without the unit suffix.
    /// </summary>
    public void UpdateGold()
    {
        if ( _gold != null )
        {
            string scoreStr;
            ulong score = UserDataManager.instance.Gold;
            if (score == 0u)
            {
                scoreStr = string.Format("{0}", score);
            }
            else
            {
                scoreStr = string.Format("{0:#,###}", score);
            }
            _gold.text = scoreStr;
        }
    }

    /// <summary>
    /// Follows the same zero rule as UpdateGold.
    /// </summary>
    public void UpdateGem()
    {
        if ( _gem != null )
        {
            string scoreStr;
            ulong score = UserDataManager.instance.Gem;
            if (score == 0u)
            {
                scoreStr = string.Format("{0}", score);
            }
            else
            {
                scoreStr = string.Format("{0:#,###}", score);
            }
            _gem.text = scoreStr;
        }
    }

    public void UpdateBubbles()
    {
        if(_bubbles != null)
        {
            for(int i = 0; i < _bubbles.Length; ++i)
            {
                if(_bubbles[i] != null)
                {
                    // Bubble stats are consecutive bit flags starting at BubbleJ, so slot i tests
                    // the flag BubbleJ shifted left by i. The order of BubbleIdx must therefore
                    // match the order of those flags.
                    int UserStatIdx = (int)UserDataManager.UserStat.BubbleJ << i;
                    if(UserDataManager.instance.IsStatOn((UserDataManager.UserStat)UserStatIdx) && _bubbles[i].activeSelf == false)
                    {
                        _bubbles[i].SetActive(true);
                    }
                    else if(UserDataManager.instance.IsStatOn((UserDataManager.UserStat)UserStatIdx) == false && _bubbles[i].activeSelf == true)
                    {
                        _bubbles[i].SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Converts the viewport position to world space and then into this transform's local space,
    /// flattened to z 0. It creates a labelled line only if no line exists yet for this rounded
    /// distance. A null prefab does nothing.
    /// </summary>
    public void InsertCritLine(float worldY, Vector3 posViewport, GameObject pref)
    {// insert critical line at posViewport

        if (pref != null)
        {
            Vector3 posn;
            
            // evaluate posn
            Vector3 worldPos = _uiCam.ViewportToWorldPoint(posViewport);
            posn = this.transform.worldToLocalMatrix.MultiplyPoint(worldPos);
            posn.z = 0.0f;

            // Adding 0.5 and casting to int rounds to the nearest integer for non-negative values.
            // For example, a product of 99.6 gives 100. Negative values truncate toward zero
            // instead.
            int intWorldY = (int)(worldY * Constants.GeneralConstants._RUNNING_MULT + 0.5f);
            if (false == _critLines.ContainsKey(intWorldY))
            {
                // create critical line
                GameObject critLine = GameObject.Instantiate(pref) as GameObject;
                // The parent is looked up by path on every insert.
                critLine.transform.parent = GameObject.Find("ClientArea/RunningLines").transform;
                critLine.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                critLine.transform.localPosition = posn;

                // set text
                UILabel label = critLine.transform.Find("txt").GetComponent<UILabel>();
                if (label != null)
                {
                    label.text = string.Format("{0} m", intWorldY);
                }

                _critLines.Add(intWorldY, critLine);
            }
        }
    }

    /// <summary>
    /// Shifts each line's local Y by scrollAmount and maps the result through the UI camera's
    /// local-to-world matrix to get its new world position. Lines that drop below the removal
    /// threshold are destroyed, and their keys are removed after the loop.
    /// </summary>
    public void OnScrollCritLine(float scrollAmount)
    {
        int i;
        Vector3 postmp;
        foreach (KeyValuePair<int, GameObject> kv in _critLines)
        {
            GameObject critLine = kv.Value;
            
            // translate 
            _tmpVec.Set(critLine.transform.localPosition);
            _tmpVec.y += scrollAmount;
            postmp = _uiCam.transform.localToWorldMatrix.MultiplyPoint(_tmpVec.Vec);
            critLine.transform.position = postmp;
            
            // check removable 
            const float removableRangeMargin = 4.0f; // 4:1 (TopBar:Bottom)
            // The threshold lies a quarter of the screen height below the bottom edge. For
            // example, with bottom -1 and height 2, lines are removed below -1.5.
            float removableWorldY = _rectClient.Bottom() - (_rectClient.Height() / removableRangeMargin);
            if (postmp.y < removableWorldY)
            {
                Destroy(critLine);
                _delKeys.Add(kv.Key);
            }
        }
        
        // remove keys from their dic.
        for (i = 0; i < _delKeys.size; i++)
        {
            _critLines.Remove(_delKeys[i]);
        }
        _delKeys.Clear();
    }

    /// <summary>
    /// Public entry point for minimap progress, which expects a value from 0 to 1.
    /// </summary>
    public void OnMoveRunningLine(float normDistance)
    {
        SetPosRunner(normDistance);
    }

    /// <summary>
    /// Moves the map item under TopBar at the point matching its viewport start and scales it to
    /// 20. Then it starts its flight to the HP deck for small potions or to the bubble deck for
    /// bubbles. Any other type is moved and scaled but never given a target.
    /// </summary>
    public void OnGainItemAnimation(MapItem mi, Vector3 posStartViewport)
    {// gain item animation
        Vector3 posn;
        
        // evaluate posn
        Vector3 worldPos = _uiCam.ViewportToWorldPoint(posStartViewport);
        posn = _topBar.transform.worldToLocalMatrix.MultiplyPoint(worldPos);
        
        // set start pos
        _tmpVec.Set(posn.x, posn.y, 0.0f);
        mi.Object.transform.parent = _topBar.transform;
        mi.Object.transform.localPosition = _tmpVec.Vec;
        // set scale
        _tmpVec.Set(20.0f, 20.0f, 1.0f);
        mi.Object.transform.localScale = _tmpVec.Vec;
        
        if (mi.Type == BaseObject.ObjectType.PotionSmall)
        {
            mi.OnGain(_posHpDeck.transform.localPosition);
        }
        else if(mi.Type >= BaseObject.ObjectType.Bubble_J && mi.Type <= BaseObject.ObjectType.Bubble_Y )
        {
            mi.OnGain(_posBubbleDeck.transform.localPosition);
        }
    }

    /// <summary>
    /// Tweens the reward object to the gold deck's position in camera-local space over 0.3 seconds.
    /// iTween then sends OnCompleteGainAni to this object with obj, so the method name string must
    /// match exactly.
    /// </summary>
    public void OnGainItemAnimation(UIObject obj, UIObject rewardObj)
    {
		Vector3 posn = _uiCam.transform.worldToLocalMatrix.MultiplyPoint(_posGoldDeck.transform.position);

        iTween.MoveTo(rewardObj.Object, iTween.Hash("position", posn, "isLocal", true, "time", 0.3f, "easetype", iTween.EaseType.easeOutCubic, "onComplete", "OnCompleteGainAni", 
                                                    "oncompletetarget", this.gameObject, "oncompleteparams", obj));
    }

    /// <summary>
    /// Forwards the finished reward to the listener as FinishGainAni. Nothing happens if obj or the
    /// listener is null.
    /// </summary>
    void OnCompleteGainAni(UIObject obj)
    {
        if (obj != null && OnMainSceneUIActionCommand != null)
        {
            OnMainSceneUIActionCommand(Action.FinishGainAni, obj);
        }
    }

    public enum TutorialType
    {
        None = 0,
        Tutorial_1,
        Tutorial_2,
    }

    /// <summary>
    /// Activates the tutorial dialog and positions the matching message in camera-local space. Step
    /// two dims the step-one message to 0.4 instead of hiding it. Type None only activates the
    /// dialog.
    /// </summary>
    public void ShowTutorial(TutorialType type, Vector3 posViewport)
    {
        if (_tutorial != null)
        {
            if (_tutorial.activeSelf == false)
            {
                _tutorial.SetActive(true);
            }
        }

        Vector3 posn;

        // evaluate posn
        Vector3 worldPos = _uiCam.ViewportToWorldPoint(posViewport);
        posn = _uiCam.transform.worldToLocalMatrix.MultiplyPoint(worldPos);
        posn.z = 0.0f;

        if (type == TutorialType.Tutorial_1)
        {
            // When the string key is missing, English fallback text is used. The [FFE00D]…[-] tags
            // are NGUI colour markup.
            string strTutorial = StringTable.ExistString("str.msg.game.tutorial.1") ? StringTable.Get("str.msg.game.tutorial.1") : "Tilt to move\n[FFE00D]Left[-]";
            _tutorialMsg1.alpha = 1.0f;
            _tutorialMsg2.alpha = 0.0f;
            _tutorialMsg1.text = strTutorial;
            _tutorialMsg1.transform.localPosition = posn;
        }
        else if (type == TutorialType.Tutorial_2)
        {
            string strTutorial = StringTable.ExistString("str.msg.game.tutorial.2") ? StringTable.Get("str.msg.game.tutorial.2") : "Tilt to move\n[FFE00D]Right[-]";
            _tutorialMsg1.alpha = 0.4f;
            _tutorialMsg2.alpha = 1.0f;
            _tutorialMsg2.text = strTutorial;
            _tutorialMsg2.transform.localPosition = posn;
        }
    }

    /// <summary>
    /// Only deactivates the dialog. The alpha values set by ShowTutorial stay as they were.
    /// </summary>
    public void HideTutorial()
    {
        if (_tutorial != null)
        {
            if(_tutorial.activeSelf)
            {
                _tutorial.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Public route into the same pause flow, with the same guards against an existing pause or
    /// open dialog.
    /// </summary>
    public void OnPuaseGame()
    {
        OnBtnPause();
    }

    /// <summary>
    /// Depth lookups are taken relative to the dialog root found in Awake.
    /// </summary>
    public int GetDialogDepth(Transform dialog)
    {
        return Util.GetDialogDepth(_dialogRoot, dialog);
    }

    public int GetMaxDialogDepth()
    {
        return Util.GetMaxDialogDepth(_dialogRoot);
    }
}
