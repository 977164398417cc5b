/*
 * Runs the quiz main screen. Start looks up the category, bell and reward widgets under the Root
 * and UI Root hierarchies and binds the button handlers. ActiveQuizMain and DeactiveQuizMain swap
 * this screen with the lobby's ad, gold, gem and chat widgets. The owner subscribes to
 * OnQuizMainUIActionCommand, answers the Action commands raised here (such as CheckQuizTime), and
 * calls ActiveQuizCate to fill the rounds from a MsgTodayQuizSet and the user's completion bits. A
 * flags field tracks Active, Ready, OnStart and OnBack, so a start or back tap is sent once until
 * ActiveQuizMain or ActiveQuizCate clears it; ReserveRefresh schedules a delayed CheckQuizTime.
 */
using UnityEngine;
using System;
using SSUnityGameLib;
using JellyBubble;
using Protocol;

public class QuizMainUI : MonoBehaviour {

    /// <summary>
    /// Number of rounds shown. It sizes every per-round array, sets how many low bits of
    /// QuizCompleteStat and QuizParticipateStat are checked, and gives the 1-based suffixes of the
    /// BtnRound-N and Bell-N paths.
    /// </summary>
    public const int QUIZ_ROUND_COUNT = 3;
    
    /// <summary>
    /// Commands passed to the subscriber of OnQuizMainUIActionCommand; this class only raises them
    /// and leaves the handling to the subscriber.
    /// </summary>
    public enum Action {
        CheckQuizTime = 0,
        ChangeQuizMainToLobby,
        ClickQuizStart,
        UpdateUI,
        DeactiveLobby,
    }

    public delegate void QuizMainUIActionCommand(Action act);

    private const float BUTTON_BLINK_DURATION = .5f;

    /// <summary>
    /// Bit flags combined in _status; several can be set at once, for example Active together with
    /// OnStart after a round is tapped.
    /// </summary>
    [Flags]
    private enum QuizMainUIStat {
        None    = 0,
        Active  = (1 << 0),
        Ready   = (1 << 1),
        OnStart = (1 << 2),
        OnBack  = (1 << 3),
    }

    // UI valuables.
    private GameObject[] _quizCategories;
    private UIButton[] _quizCategoriesBtn;
    private UILabel[] _quizCategoriesTime;
    private UILabel[] _quizCategoriesName;
    private GameObject[] _quizCategoriesLock;
    private UISprite[] _quizCategoriesStat;
    private UISprite[] _quizCompletes;
    private UILabel _quizBtnAllRoundTxt;
    private UIButton _quizBtnAllRound;
    private GameObject _quizBtnAllRoundBell;
    private GameObject _quizBtnAllRoundDone;

    /// <summary>
    /// Values passed to SetCategoryStat to choose the round icon; they are compared for equality,
    /// not combined as bits.
    /// </summary>
    private const int STAT_UNLOCK = 1;
    private const int STAT_LOCK = 2;
    private const int STAT_COMPLETE = 4;

    // Main controls.
    private GameObject _quizMain;
    private GameObject _quizGame;
    
    private GameObject _advArea;
    private GameObject _gold;
    private GameObject _gem;
    private GameObject _chatBar;
    private ChatDialog _chatDlg;

    private GameObject _quizMainTopbar;
    private GameObject _quizMainClientArea;
    private GameObject _quizMainBottomBar;

    /// <summary>
    /// Uid of the one round the player may start now; 0 means none, which makes OnBtnRoundStart do
    /// nothing.
    /// </summary>
    private uint _currCateUid = 0;
    private QuizMainUIStat _status = QuizMainUIStat.None;

    public QuizMainUIActionCommand OnQuizMainUIActionCommand;

    /// <summary>
    /// Allocates the per-round arrays; Unity runs Awake before Start, so Start can fill the slots
    /// by index.
    /// </summary>
    void Awake() {
        _quizCategories = new GameObject[QUIZ_ROUND_COUNT];
        _quizCategoriesBtn = new UIButton[QUIZ_ROUND_COUNT];
        _quizCategoriesTime = new UILabel[QUIZ_ROUND_COUNT];
        _quizCategoriesName = new UILabel[QUIZ_ROUND_COUNT];
        _quizCategoriesLock = new GameObject[QUIZ_ROUND_COUNT];
        _quizCategoriesStat = new UISprite[QUIZ_ROUND_COUNT];
        _quizCompletes = new UISprite[QUIZ_ROUND_COUNT];
    }

    // Use this for initialization
    void Start () {
        // Objects are found by path string, and transform.Find returns null for a missing path, so
        // the .gameObject access throws unless the scene hierarchy matches these strings.
        _quizMain = GameObject.Find("Root").transform.Find("QuizScene/QuizMain").gameObject;
        _quizGame = GameObject.Find("Root").transform.Find("QuizScene/QuizGame").gameObject;

        _advArea = GameObject.Find("UI Root/Advertisement");
        _gold = GameObject.Find("UI Root/TopBar/Gold");
        _gem = GameObject.Find("UI Root/TopBar/Gem");
        _chatBar = GameObject.Find("UI Root/TopBar/ChatControl");
        _chatDlg = GameObject.Find("UI Root").transform.Find("TopBar/ChatDlg").gameObject.GetComponent<ChatDialog>();

        _quizMainTopbar = GameObject.Find("UI Root").transform.Find("TopBar/QuizMain").gameObject;
        _quizMainClientArea = GameObject.Find("UI Root").transform.Find("ClientArea/QuizMain").gameObject;

        _quizBtnAllRound = GameObject.Find("UI Root").transform.Find("ClientArea/QuizMain/Round/BtnRewardAllRound").gameObject.GetComponent<UIButton>();
        _quizBtnAllRoundBell = GameObject.Find("UI Root").transform.Find("ClientArea/QuizMain/Round/BtnRewardAllRound/Bells").gameObject;
        _quizBtnAllRoundTxt = GameObject.Find("UI Root").transform.Find("ClientArea/QuizMain/Round/BtnRewardAllRound/Bells/rewardAmount").gameObject.GetComponent<UILabel>();
        _quizBtnAllRoundDone = GameObject.Find("UI Root").transform.Find("ClientArea/QuizMain/Round/BtnRewardAllRound/Done").gameObject;

        // For round index i the paths use i + 1, so index 0 maps to BtnRound-1 and Bell-1.
        for (int i = 0; i < QUIZ_ROUND_COUNT; ++i) {
            string path_category = string.Format("ClientArea/QuizMain/Round/BtnRound-{0}", i + 1);
            _quizCategories[i] = GameObject.Find("UI Root").transform.Find(path_category).gameObject;

            string path_btn = string.Format("{0}/btn", path_category);
            _quizCategoriesBtn[i] = GameObject.Find("UI Root").transform.Find(path_btn).gameObject.GetComponent<UIButton>();

            string path_time = string.Format("{0}/time/txt", path_category);
            _quizCategoriesTime[i] = GameObject.Find("UI Root").transform.Find(path_time).gameObject.GetComponent<UILabel>();

            string path_name = string.Format("{0}/category/name", path_category);
            _quizCategoriesName[i] = GameObject.Find("UI Root").transform.Find(path_name).gameObject.GetComponent<UILabel>();

            string path_lock = string.Format("{0}/lock", path_category);
            _quizCategoriesLock[i] = GameObject.Find("UI Root").transform.Find(path_lock).gameObject;

            string path_stat = string.Format("{0}/iconStat", path_category);
            _quizCategoriesStat[i] = GameObject.Find("UI Root").transform.Find(path_stat).gameObject.GetComponent<UISprite>();

            string path_check= string.Format("ClientArea/QuizMain/Round/BtnRewardAllRound/Bells/Bell-{0}", i + 1);
            _quizCompletes[i] = GameObject.Find("UI Root").transform.Find(path_check).gameObject.GetComponent<UISprite>();
        }

        // Handlers are named by string and must match the method names in this class.
        this.SetBtnHandler("TopBar/QuizMain/BtnBack", "OnBtnBack");
        this.SetBtnHandler("ClientArea/QuizMain/BtnRegistQuiz", "OnBtnRegistQuiz");
        this.SetBtnHandler("ClientArea/QuizMain/Round/BtnRewardAllRound", "OnBtnRewardAllRound");

        // Every round's btn child gets the same OnBtnRoundStart handler; which round starts
        // depends on _currCateUid, not on the button pressed.
        for (int i = 0; i < QUIZ_ROUND_COUNT; ++i) {
            string path_category = string.Format("ClientArea/QuizMain/Round/BtnRound-{0}/btn", i + 1);
            this.SetBtnHandler(path_category, "OnBtnRoundStart");
        }

        // Clears _currCateUid and all flags before the first time check.
        Reset();

        // The time check is raised here only if a subscriber was attached before Start ran;
        // otherwise it is skipped.
        if (OnQuizMainUIActionCommand != null)
            OnQuizMainUIActionCommand(Action.CheckQuizTime);

        SetButtonStrings();
        AddStat(QuizMainUIStat.Ready);

        UIRoot uiRoot = GameObject.Find("UI Root").GetComponent<UIRoot>();
        // Shrinks the quiz top bar and client area when the screen is shorter than UIRoot's
        // minimum; for activeHeight 640 and minimumHeight 720 the x and y scale is 640/720 ≈
        // 0.889, and z stays 1.
        if (uiRoot != null && uiRoot.activeHeight < uiRoot.minimumHeight) {
            var scale = ((float)uiRoot.activeHeight / (float)uiRoot.minimumHeight);
            _quizMainTopbar.transform.localScale = new Vector3(scale,scale,1);
            _quizMainClientArea.transform.localScale = new Vector3(scale,scale,1);
        }
    }

    private void SetButtonStrings() {
        if (_quizBtnAllRoundTxt != null) {
            string str, desc;

            // The reward amount comes from the quiz_reward_round_perfect setting, with 300000 when
            // the setting is absent; OnBtnRewardAllRound repeats the same lookup, so the label and
            // the granted gold agree.
            var setting = GameDataManager.GetSetting("quiz_reward_round_perfect");
            // With the fallback format, 300000 renders as "Reward 300,000Golds" under a culture
            // using comma group separators; the #,### pattern prints nothing for zero.
            str = StringTable.ExistString("str.btn.quiz.reward.all.round") ? StringTable.Get("str.btn.quiz.reward.all.round") : "Reward {0:#,###}Golds";
            uint reward = (uint)((setting != null) ? setting.v_int : 300000);
            desc = string.Format(str, reward);

            _quizBtnAllRoundTxt.text = desc;
        }

        // The register-button and Done labels are looked up here rather than cached, because only
        // their text is set, once.
        UILabel quizBtnRegistQuiz = GameObject.Find("UI Root").transform.Find("ClientArea/QuizMain/BtnRegistQuiz/txt").gameObject.GetComponent<UILabel>();
        if (quizBtnRegistQuiz != null) {
            string str;

            str = StringTable.ExistString("str.btn.quiz.regist.title") ? StringTable.Get("str.btn.quiz.regist.title") : "Regist Quiz";

            quizBtnRegistQuiz.text = str;
        }

        UILabel btnRewardAllRound = GameObject.Find("UI Root").transform.Find("ClientArea/QuizMain/Round/BtnRewardAllRound/Done").gameObject.GetComponent<UILabel>();
        if (btnRewardAllRound != null) {
            string str;

            str = StringTable.ExistString("str.msg.quiz.done.all.round") ? StringTable.Get("str.msg.quiz.done.all.round") : "Done";

            btnRewardAllRound.text = str;
        }
    }

    void OnBtnBack() {
        if (UserDataManager.instance.IsShowDialog())
            return; // 다이얼로그라면 버튼 이벤트를 받지 않는다.

        if (IsStatOn(QuizMainUIStat.OnStart)) // 시작했으면 굳이 부를 필요가 없다.
            return;

        if (IsStatOn(QuizMainUIStat.OnBack)) // 리퀘스트 중이라면 중복호출 방지
            return;

        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button);
        }

        // OnBack is set before the command is raised, so repeated taps are ignored until
        // ActiveQuizMain clears it; with no subscriber the flag is not set and the tap does
        // nothing.
        if (OnQuizMainUIActionCommand != null) {
            AddStat(QuizMainUIStat.OnBack);
            OnQuizMainUIActionCommand(Action.ChangeQuizMainToLobby);
        }
    }

    /// <summary>
    /// Asks for confirmation, then opens the URL from the quiz_regist_url setting in the web view;
    /// without that setting the tap only plays the button sound.
    /// </summary>
    void OnBtnRegistQuiz() {
        if (UserDataManager.instance.IsShowDialog())
            return; // 다이얼로그라면 버튼 이벤트를 받지 않는다.

        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button);
        }

        // 퀴즈 등록 페이지로!
        MsgSetting urlSet = GameDataManager.GetSetting("quiz_regist_url");
        if (urlSet != null) {
            string ok = StringTable.ExistString("str.ok") ? StringTable.Get("str.ok") : "Ok";
            string cancel = StringTable.ExistString("str.cancel") ? StringTable.Get("str.cancel") : "Cancel";
            string msg = StringTable.ExistString("str.msg.quiz.move.to.regist") ? StringTable.Get("str.msg.quiz.move.to.regist") : "Are you sure move to regist quiz?";

            var obj = JellyBubble.Util.ShowDialog("UI/Dialog_confirm", msg, ok, cancel);
            if (obj != null) {
                // PushDialog here and PopDialog in OnDisMiss keep IsShowDialog true while the
                // confirm dialog is open, which makes the other button handlers return early.
                UserDataManager.instance.PushDialog(obj);
                var dlg = obj.GetComponent<Dialog>();
                if (dlg != null) {
                    dlg.OnDisMiss = delegate (bool confirmed) {
                        UserDataManager.instance.PopDialog();
                        // Only a confirmed dismissal logs the click and opens the web view; cancel
                        // just closes the dialog.
                        if (confirmed) {
                            SSUnityGameWebLog.Log("on_click_register_quiz");
                            var url = urlSet.v_string;
                            SSUnitySingleton<SSUnityGameWebView>.Instance.ShowWebView(url);
                        } else {
                            return;
                        }
                    };

                }
            }
        }
    }

    void OnBtnRoundStart() {
        if (UserDataManager.instance.IsShowDialog())
            return; // 다이얼로그라면 버튼 이벤트를 받지 않는다.

        if (IsStatOn(QuizMainUIStat.OnStart)) // 시작했으면 굳이 부를 필요가 없다.
            return;

        if (IsStatOn(QuizMainUIStat.OnBack)) // 리퀘스트 중이라면 중복호출 방지
            return;

        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button);
        }

        // Starts only when ActiveQuizCate marked a playable round; OnStart then blocks further
        // start and back taps until ActiveQuizMain removes it.
        if (_currCateUid != 0 && OnQuizMainUIActionCommand != null) {
            AddStat(QuizMainUIStat.OnStart);
            OnQuizMainUIActionCommand(Action.ClickQuizStart);
        }
    }

    /// <summary>
    /// Has effect only while CheckCompleteQuizCategories has enabled the button. It shows the
    /// reward notice and grants the gold when the notice is dismissed, whatever the confirmed flag
    /// says.
    /// </summary>
    void OnBtnRewardAllRound() {
        if (UserDataManager.instance.IsShowDialog())
            return; // 다이얼로그라면 버튼 이벤트를 받지 않는다.

        if (SoundManager.instance != null) {
            SoundManager.instance.PlayFx(FX.Button);
        }

        if (OnQuizMainUIActionCommand != null) {
            string str, desc;
            
            var setting = GameDataManager.GetSetting("quiz_reward_round_perfect");
            uint reward = (uint)((setting != null) ? setting.v_int : 300000);

            str = StringTable.ExistString("str.msg.quiz.reward.all.round") ? StringTable.Get("str.msg.quiz.reward.all.round") : "Reward! [ffc81f]{0:#,###}Golds[-]";
            // Zero formatted with #,### is empty, so the placeholder is reduced to {0} to print
            // "0"; for 300000 the default text becomes "Reward! [ffc81f]300,000Golds[-]", where
            // the bracket tags are the label's colour markup.
            if (reward == 0) {
                str = str.Replace("{0:#,###}", "{0}");
            }
            desc = string.Format(str, reward);

            var obj = JellyBubble.Util.ShowDialog("UI/Dialog_notice", desc);
            if (obj != null) {
                Dialog dlg = obj.GetComponent<Dialog>();
                // The pushed dialog is popped in OnDisMiss; until then IsShowDialog keeps other
                // taps out.
                UserDataManager.instance.PushDialog(obj);
                if (dlg != null) {
                    dlg.OnDisMiss = delegate (bool confirmed) {
                        UserDataManager.instance.PopDialog();
                        // 보상 지급
                        UserDataManager.instance.GainGold(reward);

                        // UpdateUI
                        OnQuizMainUIActionCommand(Action.UpdateUI);

                        // Clearing the participation bits after payout makes the next check see
                        // every round complete with none participated. That disables the button
                        // and shows Done in place of the bells until participation bits are set
                        // again.
                        UserDataManager.instance.QuizParticipateStat = 0;
                        CheckCompleteQuizCategories();
                    };
                }
            }
        }
    }

    /// <summary>
    /// Writes only when the state differs; an index at or past the array length is ignored.
    /// </summary>
    private void LockCategory(int index, bool bLock) {
        if ( index < _quizCategoriesLock.Length && _quizCategoriesLock[index] != null) {
            if (_quizCategoriesLock[index].activeSelf != bLock)
                _quizCategoriesLock[index].SetActive(bLock);
        }
    }

    private void EnableButton(int index, bool bEnable) {
        if (index < _quizCategoriesBtn.Length && _quizCategoriesBtn[index] != null) {
            if (_quizCategoriesBtn[index].enabled != bEnable)
                _quizCategoriesBtn[index].enabled = bEnable;
        }
    }

    /// <summary>
    /// Picks the round icon: STAT_LOCK gives a lock, STAT_UNLOCK a play icon and STAT_COMPLETE a
    /// lit bell; any other value leaves the sprite unchanged.
    /// </summary>
    private void SetCategoryStat(int index, int stat) {
        if (index < _quizCategoriesStat.Length && _quizCategoriesStat[index] != null) {
            if (stat == STAT_LOCK) {
                _quizCategoriesStat[index].spriteName = "icon_btn_lock";
            }
            else if (stat == STAT_UNLOCK) {
                _quizCategoriesStat[index].spriteName = "icon_btn_play";
            }
            else if (stat == STAT_COMPLETE) {
                _quizCategoriesStat[index].spriteName = "icon_btn_bell_on";
            }
        }
    }

    /// <summary>
    /// Toggles the advertisement widget and, if the login manager holds one, the banner view, so
    /// both follow the same show or hide request.
    /// </summary>
    private void ShowAdvertisementArea(bool bShow) {
        if (_advArea != null && _advArea.activeSelf != bShow)
            _advArea.SetActive(bShow);

        if (MonoBehaviourSingleton<LoginManager>.Instance.BannerView != null) {
            if (bShow) {
                MonoBehaviourSingleton<LoginManager>.Instance.BannerView.Show();
            } else {
                MonoBehaviourSingleton<LoginManager>.Instance.BannerView.Hide();
            }       
        }
    }

    private void ShowGolds(bool bShow) {
        if (_gold != null && _gold.activeSelf != bShow)
            _gold.SetActive(bShow);
    }

    private void ShowGems(bool bShow) {
        if (_gem != null && _gem.activeSelf != bShow)
            _gem.SetActive(bShow);
    }

    /// <summary>
    /// When hiding, an open chat dialog is closed first so it does not stay on screen without its
    /// chat bar.
    /// </summary>
    private void ShowChatControl(bool bShow) {
        if (!bShow && _chatDlg != null && _chatDlg.gameObject.activeSelf) {
            _chatDlg.OnClose();
        }

        if (_chatBar != null && _chatBar.activeSelf != bShow)
            _chatBar.SetActive(bShow);
    }

    /// <summary>
    /// Sets one round's Bell-N sprite: lit when completed, dark otherwise.
    /// </summary>
    private void CheckCompleteCategory(int index, bool isComplete) {
        if (index < _quizCompletes.Length && _quizCompletes[index] != null) {
            _quizCompletes[index].spriteName = isComplete ? "icon_btn_bell_on" : "icon_btn_bell_off";
        }
    }

    /// <summary>
    /// Counts completed rounds (x) and participated rounds (y) from the low QUIZ_ROUND_COUNT bits
    /// and picks one of three reward-button states; higher bits are ignored.
    /// </summary>
    private void CheckCompleteQuizCategories() {
        int i, x, y;
        uint allStat, stat, mask;
        bool complete = false, participated = false;

        allStat = UserDataManager.instance.QuizCompleteStat;
        stat = UserDataManager.instance.QuizParticipateStat;
        
        x = 0;
        y = 0;
        for (i = 0; i < QUIZ_ROUND_COUNT; ++i) {
            // Bit i stands for round i; for QuizCompleteStat 0b101, rounds 0 and 2 count as
            // complete and round 1 does not.
            mask = 1U << i;
            complete = ((allStat & mask) == mask);
            participated = ((stat & mask) == mask);

            CheckCompleteCategory(i, complete);

            if (complete) ++x;
            if (participated) ++y;
        }

        // With both counts at 3, for example complete 0b111 and participate 0b111, the reward
        // button is enabled, lit, and its text starts blinking.
        if (x >= QUIZ_ROUND_COUNT && y >= QUIZ_ROUND_COUNT) {
            _quizBtnAllRound.normalSprite = "btn_reward_on";
            _quizBtnAllRound.pressedSprite = "btn_reward_on";
            _quizBtnAllRound.hoverSprite = "btn_reward_on";
            _quizBtnAllRound.disabledSprite = "btn_reward_on";
            _quizBtnAllRound.enabled = true;
            if (_quizBtnAllRoundTxt != null) {
                _quizBtnAllRoundTxt.alpha = 1.0f;
                iTween.Stop(_quizBtnAllRoundTxt.gameObject);
                // The running tween is stopped and alpha reset to 1 before the chain starts, so
                // one blink chain runs and its first leg fades from 1 to 0.
                OnCompleteBlinkAllRoundButton();
            }
            ShowBells(true);
            ShowDone(false);
        }
        else {
            _quizBtnAllRound.normalSprite = "btn_reward_off";
            _quizBtnAllRound.pressedSprite = "btn_reward_off";
            _quizBtnAllRound.hoverSprite = "btn_reward_off";
            _quizBtnAllRound.disabledSprite = "btn_reward_off";
            _quizBtnAllRound.enabled = false;
            _quizBtnAllRoundTxt.alpha = 1.0f;
            iTween.Stop(_quizBtnAllRoundTxt.gameObject);

            // Every round complete but none participated, as right after the reward is paid, shows
            // the Done label instead of the bells. Partial states such as complete 0b111 with
            // participate 0b011 keep the bells and a disabled button.
            if (x >= QUIZ_ROUND_COUNT && y == 0) {
                ShowBells(false);
                ShowDone(true);
            }
            else {
                ShowBells(true);
                ShowDone(false);
            }
        }
    }

    private void ShowBells(bool bShow) {
        if (_quizBtnAllRoundBell != null && _quizBtnAllRoundBell.activeSelf != bShow)
            _quizBtnAllRoundBell.SetActive(bShow);
    }

    private void ShowDone(bool bShow) {
        if (_quizBtnAllRoundDone != null && _quizBtnAllRoundDone.activeSelf != bShow)
            _quizBtnAllRoundDone.SetActive(bShow);
    }

    /// <summary>
    /// The iTween onupdate target, named by string in OnCompleteBlinkAllRoundButton; it copies each
    /// tweened value into the label's alpha.
    /// </summary>
    private void OnUpdateBlinkAllRoundButton(float value) {
        _quizBtnAllRoundTxt.alpha = value;
    }

    /// <summary>
    /// Each call tweens alpha over 0.5 seconds toward the opposite end and names itself as
    /// oncomplete, so the label fades out and in repeatedly until iTween.Stop is called on the
    /// label object.
    /// </summary>
    private void OnCompleteBlinkAllRoundButton() {
        if (_quizBtnAllRoundTxt != null) {
            float from = 0.0f, to = 1.0f;
            // Above 0.99 counts as fully visible, so the next leg fades from 1 to 0; otherwise it
            // fades from 0 to 1, snapping the start value first.
            if (_quizBtnAllRoundTxt.alpha > 0.99f) {
                from = 1.0f; to = 0.0f;
                _quizBtnAllRoundTxt.alpha = 1.0f;
            }
            else {
                _quizBtnAllRoundTxt.alpha = 0.0f;
            }

            iTween.ValueTo(_quizBtnAllRoundTxt.gameObject, iTween.Hash("from", from, "to", to, "time", BUTTON_BLINK_DURATION, "looptype", iTween.LoopType.none, "easetype", iTween.EaseType.linear,
                                                                "onupdate", "OnUpdateBlinkAllRoundButton", "onupdatetarget", this.gameObject,
                                                                "oncomplete", "OnCompleteBlinkAllRoundButton", "oncompletetarget", this.gameObject));
        }
    }

    /// <summary>
    /// Clears every flag, including Active; ActiveQuizCate re-adds Active afterward.
    /// </summary>
    public void Reset() {
        _currCateUid = 0;
        _status = QuizMainUIStat.None;
    }

    /// <summary>
    /// Shows the quiz main objects and hides the quiz game and lobby widgets. It stops the
    /// background music, asks the subscriber to deactivate the lobby, then clears OnStart and
    /// OnBack so the round and back buttons respond again.
    /// </summary>
    public void ActiveQuizMain() {
        if(_quizMainTopbar != null && !_quizMainTopbar.activeSelf)
            _quizMainTopbar.SetActive(true);

        if (_quizMainClientArea != null && !_quizMainClientArea.activeSelf)
            _quizMainClientArea.SetActive(true);

        if (_quizMainBottomBar != null && !_quizMainBottomBar.activeSelf)
            _quizMainBottomBar.SetActive(true);

        if (_quizMain != null && !_quizMain.activeSelf)
            _quizMain.SetActive(true);

        if (_quizGame != null && _quizGame.activeSelf)
            _quizGame.SetActive(false);

        ShowAdvertisementArea(false);
        ShowGolds(false);
        ShowGems(false);
        ShowChatControl(false);

        if (SoundManager.instance != null)
            SoundManager.instance.StopBG();

        if (OnQuizMainUIActionCommand != null)
            OnQuizMainUIActionCommand(Action.DeactiveLobby);

        RemoveStat(QuizMainUIStat.OnStart);
        RemoveStat(QuizMainUIStat.OnBack);
        AddStat(QuizMainUIStat.Active);
    }

    /// <summary>
    /// Hides the quiz objects and cancels the pending NextRefresh, so no CheckQuizTime fires after
    /// leaving. It then restores the chat, gold, gem and ad widgets.
    /// </summary>
    public void DeactiveQuizMain() {
        if (_quizMainTopbar != null && _quizMainTopbar.activeSelf)
            _quizMainTopbar.SetActive(false);

        if (_quizMainClientArea != null && _quizMainClientArea.activeSelf)
            _quizMainClientArea.SetActive(false);

        if (_quizMainBottomBar != null && _quizMainBottomBar.activeSelf)
            _quizMainBottomBar.SetActive(false);

        if (_quizMain != null && _quizMain.activeSelf)
            _quizMain.SetActive(false);

        if (_quizGame != null && _quizGame.activeSelf)
            _quizGame.SetActive(false);

        CancelReservedRefresh();
        ShowChatControl(true);
        ShowGolds(true);
        ShowGems(true);
        ShowAdvertisementArea(true);

        RemoveStat(QuizMainUIStat.Active);
    }

    public bool IsActiveQuizMain() {
        return IsStatOn(QuizMainUIStat.Active);
    }

    /// <summary>
    /// True when the uid matches the round ActiveQuizCate made playable; while _currCateUid is 0,
    /// only a clicked uid of 0 matches.
    /// </summary>
    public bool IsClickValidRound(uint clickedUid) {
        return (_currCateUid == clickedUid);
    }

    /// <summary>
    /// Fills round names and times from quizSet and sets each round to complete, playable or
    /// locked; cateUid is the round that may be started, or 0 for none.
    /// </summary>
    public void ActiveQuizCate(MsgTodayQuizSet quizSet, uint cateUid) {
        int i, j;
		uint cate_id;
		string cate_time, cate_name_field, cate_time_field;
        var categoris = GameDataManager.instance.QuizCategories;
        QuizMainUIStat preservedStat;

        // Reset clears every flag, so Active is saved and restored to keep IsActiveQuizMain true,
        // while Ready, OnStart and OnBack are dropped.
        preservedStat = this._status & QuizMainUIStat.Active;
        Reset();
        _status |= preservedStat;

        uint allStat = UserDataManager.instance.QuizCompleteStat;
        
        // Reads round_1..round_5 and time_1..time_5 by reflection on every pass, but only indices
        // below QUIZ_ROUND_COUNT with a nonzero id update the UI.
        for (i = 0; i < 5; ++i) {
            cate_name_field = string.Format("round_{0}", i + 1);
            cate_time_field = string.Format("time_{0}", i + 1);
            // The values are cast directly, so round_N must be a uint property and time_N a string
            // property on MsgTodayQuizSet.
            cate_id = (uint)quizSet.GetType().GetProperty(cate_name_field).GetValue(quizSet, null);
            cate_time = (string)quizSet.GetType().GetProperty(cate_time_field).GetValue(quizSet, null);
            if (cate_id != 0 && i < QUIZ_ROUND_COUNT) {
                
                // Linear lookup of the category name by uid; if none matches, the name label keeps
                // its previous text.
                for (j = 0; j < categoris.Count; ++j) {
                    if (categoris[j].uid == cate_id) {
                        _quizCategoriesName[i].text = categoris[j].name_category;
                        break;
                    }
                }
                _quizCategoriesTime[i].text = cate_time;
                
                uint stat = 1u << i;
                // Completion wins over a matching cateUid: a completed round stays locked with a
                // bell icon even when it is the current one, and it does not set _currCateUid.
                if ((allStat & stat) == stat) {
                    LockCategory(i, true);
                    EnableButton(i, false);
                    SetCategoryStat(i, STAT_COMPLETE);
                }
                else if (cateUid != 0 && (cate_id == cateUid)) {
                    _currCateUid = cateUid;
                    LockCategory(i, false);
                    EnableButton(i, true);
                    SetCategoryStat(i, STAT_UNLOCK);
                }
                else {
                    LockCategory(i, true);
                    EnableButton(i, false);
                    SetCategoryStat(i, STAT_LOCK);
                }
            }
        }

        CheckCompleteQuizCategories();
    }

    /// <summary>
    /// Schedules NextRefresh for the hour reached after adding the interval to the wall clock, at
    /// minute interval % 60. With the default 60, now at 10:23 gives 11:23 and a target of
    /// 11:00:00; for currTime 10:23 the delay is 37 minutes.
    /// </summary>
    public void ReserveRefresh(System.DateTime currTime) {
        MsgSetting interval_setting = GameDataManager.GetSetting("quiz_refresh_main_interval");
        var gap = (interval_setting != null) ? interval_setting.v_int : 60;
        var time = System.DateTime.Now.AddMinutes(gap);
        int minute = gap % 60;
        var target = new System.DateTime(time.Year, time.Month, time.Day, time.Hour, minute, 0);

        TimeSpan ts = target.Subtract(currTime);

        // The earlier reservation is cancelled so that one NextRefresh is pending at a time.
        CancelInvoke("NextRefresh");
        Invoke("NextRefresh", (float)(ts.TotalSeconds));
    }

    private void CancelReservedRefresh() {
        CancelInvoke("NextRefresh");
    }

    /// <summary>
    /// Called by name through Invoke; it asks the subscriber for a new time check.
    /// </summary>
    void NextRefresh() {
        if (OnQuizMainUIActionCommand != null)
            OnQuizMainUIActionCommand(Action.CheckQuizTime);
    }

    public bool IsOnStart() {
        return IsStatOn(QuizMainUIStat.OnStart);
    }

    public bool IsOnBack() {
        return IsStatOn(QuizMainUIStat.OnBack);
    }

    /// <summary>
    /// Lets the owner block round and back taps from outside; ActiveQuizMain clears the flag.
    /// </summary>
    public void SetOnBack() {
        AddStat(QuizMainUIStat.OnBack);
    }

    ///
    /// Stat related method
    ///
    private bool IsStatOn(QuizMainUIStat checkStat) {
        // True if any bit of checkStat is set.
        return ((_status & checkStat) != 0) ? true : false;
    }

    /// <summary>
    /// True only if all bits of checkStat are set; Active|Ready needs both.
    /// </summary>
    private bool IsStatMultiOn(QuizMainUIStat checkStat) {
        return ((_status & checkStat) == checkStat) ? true : false;
    }

    private void AddStat(QuizMainUIStat add) {
        _status |= add;
    }

    private void RemoveStat(QuizMainUIStat del) {
        // Clears only the given bits and leaves the others.
        _status &= (~del);
    }

    private void ResetStat() {
        _status = QuizMainUIStat.None;
    }
}
