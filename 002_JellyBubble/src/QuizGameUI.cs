/*
 * Runs one quiz round on screen. Start resolves every scene and UI object by hierarchy path and
 * wires the answer input and the buttons; SetQuizGame picks a random, duplicate-free set of
 * question indices and themes the scene; StartQuiz then shows the first question. Each submitted
 * answer is compared with the stored answer and sets a bit in _correctAns for that position, and
 * the finished fill animation moves on to the next question; after the last question the owner is
 * told through OnGameUIActionCommand to fade in the result. OnResult counts the bits, and the
 * ResultEffect coroutine fills stars, flies coins, grants gold and, on success, chains bell swings
 * and step jumps through iTween completion callbacks. Coroutines, Invoke timers and tween
 * callbacks share state through the _status bit flags, and SetQuizGame must run before StartQuiz
 * because SetQuestion reads the list and the indices it fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Clover;
using JellyBubble;
using Protocol;
using SSUnityGameLib;
using UnityEngine;

/// <summary>
/// Every reference is looked up by hierarchy path in Start rather than assigned in the inspector. A
/// renamed or missing node makes Transform.Find return null, and the following .gameObject access
/// throws, which leaves the rest of Start unrun.
/// </summary>
public class QuizGameUI : MonoBehaviour
{
    /// <summary>
    /// Upper bound, in seconds of accumulated frame time, on the spinning effect loop that
    /// ResultEffect runs after a successful round.
    /// </summary>
    private const float MAX_DURATION_ONRESULT = 30f;
    /// <summary>
    /// Degrees added to the effect's z rotation once per frame, so the speed depends on the frame
    /// rate: at 60 fps it turns 90 degrees per second.
    /// </summary>
    private const float ROTATION_SPEED = 1.5f;
    /// <summary>
    /// The bell swings between +30 and -30 degrees around its top. The first half-swing goes from 0
    /// to 30.
    /// </summary>
    private const float BELL_MOVE_ANGLE = 30f;
    /// <summary>
    /// Duration of the first half-swing. Each later swing uses 1.5 times this value, 1.2 seconds,
    /// because it covers 60 degrees instead of 30.
    /// </summary>
    private const float BELL_MOVE_DURATION = 0.8f;
    /// <summary>
    /// Sizes the star and coin arrays and bounds every bit-mask loop. The number of questions
    /// actually asked comes from the quiz_number_in_round setting, so it can differ from this
    /// value.
    /// </summary>
    private const int QUESTION_COUNT = 10;

    /// <summary>
    /// SetQuestion schedules StopMcSpeech after this delay. A question that takes longer than 2
    /// seconds to type keeps typing after the MC animation has already returned to normal.
    /// </summary>
    private const float MC_SPEECH_DURATION = 2f;
    /// <summary>
    /// Time for the correct or incorrect mark to fill from 0 to 1 before the next question is
    /// scheduled.
    /// </summary>
    private const float ANSWER_ANIM_DURATION = 0.3f;
    /// <summary>
    /// Pause between the end of the mark animation and the Invoke that calls NextQuestion.
    /// </summary>
    private const float NEXT_INTERVAR = 0.4f;
    /// <summary>
    /// The caret flips visibility at this interval, so one full on-off cycle takes one second.
    /// </summary>
    private const float BLINK_INTERVAL = 0.5f;
    /// <summary>
    /// Delay between stars on the result screen, so ten stars appear over about one second.
    /// </summary>
    private const float STAR_INTERVAL = 0.1f;

    /// <summary>
    /// Flight time for each coin from its star to the centre anchor.
    /// </summary>
    private const float GOLD_MOVE_DURATION = 1f;
    private const float GOLD_ROTATE_DURATION = 1f;
    /// <summary>
    /// EffectAddCoin waits this long after starting the flight before it fades the coin. Because
    /// the value equals the move duration, the fade begins as the coin arrives.
    /// </summary>
    private const float GOLD_FADEOUT_DURATION = 1f;

    /// <summary>
    /// Music volume while the result plays. ResultEffect sets it back to 1 when it finishes.
    /// </summary>
    private const float BGM_VOLUME = 0.3f;
    /// <summary>
    /// Length of one fade, in or out, of the blinking back label on the result screen.
    /// </summary>
    private const float BUTTON_BLINK_DURATION = 0.5f;

    /// <summary>
    /// Length of each half of a step jump, first the rise and then the landing.
    /// </summary>
    private const float JELLYKING_JUMP_DURATION = 0.33f;

    /// <summary>
    /// Each value is a single bit, so several states are held together in _status and are tested
    /// with IsStatOn or IsStatMultiOn.
    /// </summary>
    private enum QuizGameUIStat
    {
        None = 0x0,
        /// <summary>
        /// Set by ActiveQuizGame, cleared by DeactiveQuizGame, and reported through
        /// IsActiveQuizGame.
        /// </summary>
        Active = 0x1,
        /// <summary>
        /// Added at the very end of Start. This must happen after Reset there, because Reset zeroes
        /// _status.
        /// </summary>
        Ready = 0x2,
        /// <summary>
        /// Keeps the CaretBlink loop running. Once the flag is cleared, the coroutine exits the
        /// next time it wakes.
        /// </summary>
        CaretOn = 0x4,
        /// <summary>
        /// Set when the star tally in ResultEffect finishes and cleared by SetQuizGame. Callers
        /// read it through IsEndRound.
        /// </summary>
        EndRound = 0x8,
        /// <summary>
        /// Set by OnResult and cleared at the end of ResultEffect. While it is set, the success
        /// spin loop keeps going.
        /// </summary>
        QuizResult = 0x10,
        /// <summary>
        /// Chooses the direction of the next bell swing. OnCompleteRingBell flips it after every
        /// swing.
        /// </summary>
        RingBellRight = 0x20,
        /// <summary>
        /// Blocks repeated back requests in OnBtnBack until ActiveQuizGame or ResetOnBack clears
        /// it.
        /// </summary>
        OnBack = 0x40,
        /// <summary>
        /// Set while the result avatar is in the rising half of a hop, so that OnCompleteStepUp
        /// knows the next tween must be the landing.
        /// </summary>
        JellykinJumpUp = 0x100,
    }

    /// <summary>
    /// Commands raised toward the owner through OnGameUIActionCommand.
    /// </summary>
    public enum Action
    {
        /// <summary>
        /// Raised by OnBtnBack once per back press, guarded by the OnBack flag.
        /// </summary>
        ChangeQuizGameToQuizMain = 0,
        /// <summary>
        /// Raised after the player's gold changes, whether from a reward or from paying for a hint,
        /// so the owner can refresh its displays.
        /// </summary>
        UpdateUI,
        /// <summary>
        /// Raised by SetQuestion once the position runs past the last chosen index. This class does
        /// not call OnResult itself.
        /// </summary>
        FadeInResult,
    }

    /// <summary>
    /// Signature of the callback through which this UI asks its owner to act.
    /// </summary>
    public delegate void QuizGameUIActionCommand(Action act);
    
    /// <summary>
    /// A plain delegate field rather than an event. Every raise checks it for null first, so when
    /// no handler is assigned the actions are dropped silently.
    /// </summary>
    public QuizGameUIActionCommand OnGameUIActionCommand;
    
    // Quiz Game
    private GameObject _quizGame = null;
    /// <summary>
    /// Avatar in the game scene that reacts to each answer and is re-skinned in SetQuizGame.
    /// </summary>
    private Jellyking _playerAvatar = null;
    /// <summary>
    /// Animator on the MC, driven through its integer parameter "status" using the AnimationMC
    /// values.
    /// </summary>
    private Animator _animator = null;

    private GameObject _gameUiQuestion = null;
    private GameObject _gameUiAnswer = null;
    private GameObject _gameUiHint = null;
    /// <summary>
    /// Separate caret object that CaretBlink toggles while the input field is not focused.
    /// OnAnswerSelect hides it.
    /// </summary>
    private GameObject _gameAnswerCaret = null;
    private UILabel _gameQuestionTxt = null;
    private UILabel _gameCategoryTxt = null;
    private UILabel _gameAnswerTxt = null;
    private UILabel _gameHintTxt = null;
    private UILabel _gameOwner = null;
    /// <summary>
    /// Its submit, deselect and select events are wired in Start. It is disabled after each
    /// accepted answer and enabled again by SetQuestion.
    /// </summary>
    private UIInput _gameAnswerInput = null;

    /// <summary>
    /// Progress widget. SetProgress shows it and fills it; OnResult hides it.
    /// </summary>
    private UISprite _gameProgress = null;
    private UISprite _gameProgressBar = null;
    private UILabel _gameProgressTxt = null;
    private SpriteRenderer _gameBgSprite = null;
    /// <summary>
    /// The correct and incorrect marks. Their fillAmount is animated from 0 to 1 by the answer
    /// tweens.
    /// </summary>
    private UISprite _ansCorrectSprite = null;
    private UISprite _ansIncorrectSprite = null;

    // Quiz Result
    private enum AnimationMC
    {
        /// <summary>
        /// Values written to the animator's "status" integer: 0 for idle, 1 while a question is
        /// being read.
        /// </summary>
        Normal = 0,
        Speech = 1,
    }

    private GameObject _quizResult = null;

    private GameObject _resultUi = null;
    private GameObject _resultEffect = null;
    private GameObject _resultBell = null;
    private Jellyking _resultAvatar = null;
    private GameObject _resultHighlight = null;
    private GameObject _resultStampSucc = null;
    private GameObject _resultStampFail = null;
    private GameObject _resultStarWdg = null;
    private GameObject _resultGolds = null;
    
    /// <summary>
    /// One star sprite per question slot, read from Star1 to Star10. ShowResultStar therefore takes
    /// a 1-based index.
    /// </summary>
    private UISprite[] _resultStars = null;
    private UISprite _resultGoldIcon = null;
    private UILabel _resultGoldTxt = null;
    private UILabel _resultBackto = null;

    /// <summary>
    /// Anchors for the top-bar gold counter and the coins. The counter sits at posGoldOrg during
    /// play and at posGoldResult on the result screen, and flying coins end at posGoldCenter.
    /// </summary>
    private GameObject _posGoldOrg = null;
    private GameObject _posGoldResult = null;
    private GameObject _posGoldCenter = null;
    /// <summary>
    /// The four step positions, posStep-0 to posStep-3, that the result avatar hops up after a
    /// successful round.
    /// </summary>
    private GameObject[] _posSteps = null;
    private const int STEP_COUNT = 4;

    /// <summary>
    /// Shadow under the result avatar. OnUpdateStepUp moves it onto the current step and shrinks it
    /// while the avatar is high.
    /// </summary>
    private GameObject _shadowJellyking = null;

    private GameObject _advArea = null;
    private GameObject _gold = null;
    private GameObject _gem = null;
    private GameObject _chatBar = null;
    private ChatDialog _chatDlg = null;

    /// <summary>
    /// Parses the background colour string passed to SetQuizGame into red, green and blue
    /// components.
    /// </summary>
    private ColorRef _colorBg = null;

    /// <summary>
    /// Spot where the result avatar stands after a failed round.
    /// </summary>
    private GameObject _posJellykingFail = null;

    private GameObject _quizGameTopbar = null;
    private GameObject _quizGameClientArea = null;
    private GameObject _quizGameBottomBar = null;
    /// <summary>
    /// Coin prefab loaded from Resources. If it fails to load, AddCoin does nothing, so no coins
    /// fly.
    /// </summary>
    private GameObject _prefGold = null;

    /// <summary>
    /// Bell pose captured before the first swing. OnUpdateRingBell restores this pose every frame
    /// before rotating, so each tween value is an absolute angle and rotations never add up.
    /// </summary>
    private Vector3 _bellOrigPosition;
    private Vector3 _bellOrigRotation;

    /// <summary>
    /// Coin instances, indexed by question slot. SetQuizGame destroys any leftovers, and each coin
    /// also destroys itself at the end of EffectAddCoin.
    /// </summary>
    private GameObject[] _uiGolds = null;
    /// <summary>
    /// Particle systems under QuizResult/Particles. They play on success and Reset stops them.
    /// </summary>
    private ParticleSystem[] _particles = null;

    /// <summary>
    /// Positions into _todayQuiz chosen for this round, each distinct and in random order. A
    /// position in this list is what _idxCurrProc and the bits of _correctAns refer to.
    /// </summary>
    private List<int> _quizRoundIndice = null;
    /// <summary>
    /// The list passed to SetQuizGame, stored by reference.
    /// </summary>
    private List<MsgQuizData> _todayQuiz = null;

    private Coroutine _coCaretBlink = null;
    private Coroutine _coMcSpeech = null;

    /// <summary>
    /// Bit i is set when the question at round position i was answered correctly. For example,
    /// correct answers at positions 0 and 2 give 5. StartQuiz zeroes it.
    /// </summary>
    private int _correctAns = 0;
    /// <summary>
    /// Gold total shown on the result label, increased through AddResultGold and zeroed by
    /// ResetReuslt and Reset.
    /// </summary>
    private uint _gainGolds = 0;

    /// <summary>
    /// Index into _todayQuiz of the question on screen. StartQuiz sets it to -1, which
    /// OnSubmitAnswer's range check rejects until SetQuestion fills it in.
    /// </summary>
    private int _idxCurrQuiz = 0;
    /// <summary>
    /// Current position in _quizRoundIndice. It is also the bit index used to record a correct
    /// answer.
    /// </summary>
    private int _idxCurrProc = 0;
    /// <summary>
    /// Round number given to SetQuizGame. It is treated as 1-based for the stat bits, and 0 or
    /// below skips the stat updates and the chat message.
    /// </summary>
    private int _quizRoundNumber = 0;

    /// <summary>
    /// Current step in _posSteps during the success hops. A value of -1 means no hop has started.
    /// </summary>
    private int _idxStepPos = -1;

    /// <summary>
    /// Combined QuizGameUIStat bits. Coroutines and tween callbacks read and write it.
    /// </summary>
    private QuizGameUIStat _status = QuizGameUIStat.None;

    /// <summary>
    /// Allocates the containers before Start runs. The arrays get fixed sizes from the constants
    /// and are filled by path lookups in Start.
    /// </summary>
    private void Awake ()
    {
        _quizRoundIndice = new List<int>();
        _resultStars = new UISprite[QUESTION_COUNT];
        _colorBg = new ColorRef();
        _uiGolds = new GameObject[QUESTION_COUNT];
        _posSteps = new GameObject[STEP_COUNT];
    }

    // Use this for initialization
    private void Start ()
    {
        // Scene objects are found under "Root" and widgets under "UI Root". Transform.Find can
        // reach inactive children, which the later GameObject.Find calls cannot.
        _quizGame = GameObject.Find("Root").transform.Find("QuizScene/QuizGame").gameObject;

        _playerAvatar = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/Player/playerAvatar").gameObject.GetComponent<Jellyking>();
        _animator = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/MC/mc").gameObject.GetComponent<Animator>();

        _gameUiQuestion = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/Question").gameObject;
        _gameUiAnswer = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/Answer").gameObject;
        _gameUiHint = GameObject.Find("UI Root").transform.Find("BottomBar/QuizGame/BtnHint").gameObject;

        _gameQuestionTxt = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/Question/question").gameObject.GetComponent<UILabel>();
        _gameCategoryTxt = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/Question/category").gameObject.GetComponent<UILabel>();
        _gameOwner = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/Question/owner").gameObject.GetComponent<UILabel>();
        _gameAnswerInput = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/Answer").gameObject.GetComponent<UIInput>();
        _gameAnswerTxt = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/Answer/Txt").gameObject.GetComponent<UILabel>();
        _gameAnswerCaret = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/Answer/Txt/allTimeCaret").gameObject;
        _gameHintTxt = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/Answer/Hint").gameObject.GetComponent<UILabel>();

        _gameProgress = GameObject.Find("UI Root").transform.Find("TopBar/QuizGame/ProgressBar").gameObject.GetComponent<UISprite>();
        _gameProgressBar = GameObject.Find("UI Root").transform.Find("TopBar/QuizGame/ProgressBar/Bar").gameObject.GetComponent<UISprite>();
        _gameProgressTxt = GameObject.Find("UI Root").transform.Find("TopBar/QuizGame/ProgressBar/txt").gameObject.GetComponent<UILabel>();
        _gameBgSprite = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/Bg").gameObject.GetComponent<SpriteRenderer>();
        _ansCorrectSprite = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/CorrectSign/sign").gameObject.GetComponent<UISprite>();
        _ansIncorrectSprite = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/IncorrectSign/sign").gameObject.GetComponent<UISprite>();
        
        // These use GameObject.Find with a full path, which returns null for inactive or absent
        // objects. The Show helpers check them for null before use.
        _advArea = GameObject.Find("UI Root/Advertisement");
        _gold = GameObject.Find("UI Root/TopBar/Gold");
        _gem = GameObject.Find("UI Root/TopBar/Gem");
        _chatBar = GameObject.Find("UI Root/TopBar/ChatControl");
        
        _chatDlg = GameObject.Find("UI Root").transform.Find("TopBar/ChatDlg").gameObject.GetComponent<ChatDialog>();
        _quizResult = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/QuizResult").gameObject;
        _posJellykingFail = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/QuizResult/posSets/posFail").gameObject;
        _resultEffect = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/QuizResult/Effect").gameObject;
        _resultBell = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/QuizResult/BigBell").gameObject;
        _resultStampSucc = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/QuizResult/BigBell/ResultStamp/Succ").gameObject;
        _resultStampFail = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/QuizResult/BigBell/ResultStamp/Fail").gameObject;
        _resultAvatar = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/QuizResult/resultAvatar").gameObject.GetComponent<Jellyking>();
        _resultUi = GameObject.Find("UI Root").transform.Find("BottomBar/QuizGame/Result").gameObject;

        _resultStarWdg = GameObject.Find("UI Root").transform.Find("BottomBar/QuizGame/Result/ResultStars").gameObject;
        _resultGolds = GameObject.Find("UI Root").transform.Find("BottomBar/QuizGame/Result/GainGolds").gameObject;
        _resultGoldTxt = GameObject.Find("UI Root").transform.Find("BottomBar/QuizGame/Result/GainGolds/Golds").gameObject.GetComponent<UILabel>();
        _resultGoldIcon = GameObject.Find("UI Root").transform.Find("BottomBar/QuizGame/Result/GainGolds/Icon").gameObject.GetComponent<UISprite>();

        _resultHighlight = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/QuizResult/bgSucc").gameObject;
        _resultBackto = GameObject.Find("UI Root").transform.Find("BottomBar/QuizGame/Result/BtnBack").gameObject.GetComponent<UILabel>();

        _posGoldOrg = GameObject.Find("UI Root").transform.Find("TopBar/QuizGame/posGoldOrg").gameObject;
        _posGoldResult = GameObject.Find("UI Root").transform.Find("TopBar/QuizGame/posGoldResult").gameObject;
        _posGoldCenter = GameObject.Find("UI Root").transform.Find("TopBar/QuizGame/posGoldCenter").gameObject;

        _shadowJellyking = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/QuizResult/resultAvatar/shadow").gameObject;

        _quizGameTopbar = GameObject.Find("UI Root").transform.Find("TopBar/QuizGame").gameObject;
        _quizGameClientArea = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame").gameObject;
        _quizGameBottomBar = GameObject.Find("UI Root").transform.Find("BottomBar/QuizGame").gameObject;

        // Resources.Load returns null when the asset is missing, and AddCoin checks for that.
        _prefGold = Resources.Load("Bg/UIGold") as GameObject;

        // 해상도 제한 보정
        UIRoot uiRoot = GameObject.Find("UI Root").GetComponent<UIRoot>();
        // When the screen is shorter than the UI root's minimum height, the client area is shrunk
        // evenly to fit.
        if(uiRoot != null && uiRoot.activeHeight < uiRoot.minimumHeight)
        {
            // For example, an activeHeight of 640 against a minimumHeight of 720 gives a ratio of
            // about 0.889.
            float ratio = uiRoot.activeHeight / (float)uiRoot.minimumHeight;
            _quizGameClientArea.transform.localScale = new Vector3(ratio, ratio, 1);

            GameObject playerAvatarParent = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/Player").gameObject;
            GameObject mcParent = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/MC").gameObject;
            if(playerAvatarParent != null && mcParent != null)
            {
                // The player and MC parents are squashed only vertically, so their width is
                // unchanged.
                playerAvatarParent.transform.localScale = new Vector3(1, ratio, 1);
                mcParent.transform.localScale = new Vector3(1, ratio, 1);
            }

        }

        // Both avatars are switched to no-jump and no-item-hit mode before they are shown.
        if(_resultAvatar != null)
        {
            _resultAvatar.SetJellykingNoJump();
            _resultAvatar.JellykingNohitItem();
        }

        if (_playerAvatar != null)
        {
            _playerAvatar.SetJellykingNoJump();
            _playerAvatar.JellykingNohitItem();
        }

        // The star paths are 1-based, so i = 0 reads Star1.
        for(int i = 0; i < QUESTION_COUNT; ++i)
        {
            string path = string.Format("BottomBar/QuizGame/Result/ResultStars/Star{0}", (i + 1));
            _resultStars[i] = GameObject.Find("UI Root").transform.Find(path).gameObject.GetComponent<UISprite>();
        }

        // The top-bar back button and the result-screen back label both go to OnBtnBack.
        this.SetBtnHandler("TopBar/QuizGame/BtnBack", "OnBtnBack");
        this.SetBtnHandler("BottomBar/QuizGame/Result/BtnBack", "OnBtnBack");
        
        this.SetBtnHandler("BottomBar/QuizGame/BtnHint", "OnBtnHint");

        // Each particle renderer is moved to the "Game" sorting layer.
        _particles = GameObject.Find("Root").transform.Find("QuizScene/QuizGame/QuizResult/Particles").gameObject.GetComponentsInChildren<ParticleSystem>();
        for(int i = 0; i < _particles.Length; ++i)
        {
            _particles[i].GetComponent<Renderer>().sortingLayerName = "Game";
        }

        // Step names are 0-based, from posStep-0 to posStep-3, unlike the star names.
        for (int i = 0; i < STEP_COUNT; ++i)
        {
            string path = string.Format("QuizScene/QuizGame/QuizResult/posSets/posStep-{0}", i);
            _posSteps[i] = GameObject.Find("Root").transform.Find(path).gameObject;            
        }

        SetButtonStrings();

        // With this setting the Return key submits instead of inserting a new line.
        _gameAnswerInput.onReturnKey = UIInput.OnReturnKey.Submit;
        // Both submit and losing focus call OnAnswerSubmit, so tapping away with text in the field
        // also submits the answer.
        EventDelegate.Add(_gameAnswerInput.onSubmit, new EventDelegate(this, "OnAnswerSubmit"));
        EventDelegate.Add(_gameAnswerInput.onDeselect, new EventDelegate(this, "OnAnswerSubmit"));
        EventDelegate.Add(_gameAnswerInput.onSelect, new EventDelegate(this, "OnAnswerSelect"));

        // With an empty default text, the field shows nothing when cleared, and the blinking caret
        // object stands in as the prompt.
        _gameAnswerInput.defaultText = string.Empty;

        // Reset, which comes next, sets _status to None and so also clears CaretOn. The blink
        // coroutine started here therefore exits when it next wakes, and blinking resumes only
        // when StartAllTimeCaret runs again.
        StartAllTimeCaret();
        Reset();

        // Added after Reset, since Reset would otherwise wipe it.
        AddStat(QuizGameUIStat.Ready);
    }

    // Update is called once per frame
    private void Update ()
    {

    }

    /// <summary>
    /// Handles a correct answer at round position idx. It shows the MC comment and the avatar
    /// reaction, animates the correct mark, records the bit and plays a sound. The tween's
    /// completion is what moves on to the next question.
    /// </summary>
    private void OnCorrectAnswer(int idx)
    {
        if (_ansCorrectSprite != null)
        {
            SetMcComment("str.msg.quiz.correct.answer");
            _playerAvatar.JellykingEmotionYum();

            _ansCorrectSprite.fillAmount = 0f;
            ShowCorrectAnswerMark(true);
            ShowIncorrectAnswerMark(false);

            // Cancels any tween still running on this object, such as a previous mark fill, so the
            // two update callbacks cannot both drive a mark.
            iTween.Stop(gameObject);
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", ANSWER_ANIM_DURATION,
                "looptype", iTween.LoopType.none,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnUpdateCorrectAnswer",
                "oncomplete", "OnCompleteAnswer",
                "oncompletetarget", gameObject,
                "onupdatetarget", gameObject
                ));
        }

        // For example, idx 3 gives flag 8. The bit is set outside the sprite check, so scoring
        // does not depend on the mark existing.
        int flag = 1 << idx;
        _correctAns |= flag;

        if(SoundManager.instance != null)
        {
            SoundManager.instance.PlayFx(FX.QuizCorrect, true);
        }
    }

    /// <summary>
    /// Same flow as OnCorrectAnswer but with the incorrect mark. The position's bit stays clear,
    /// since StartQuiz zeroed the mask.
    /// </summary>
    private void OnIncorrectAnswer(int idx)
    {
        if (_ansIncorrectSprite != null)
        {
            SetMcComment("str.msg.quiz.incorrect.answer");
            _playerAvatar.JellykingEmotionDamage();

            _ansIncorrectSprite.fillAmount = 0f;
            ShowIncorrectAnswerMark(true);
            ShowCorrectAnswerMark(false);

            iTween.Stop(gameObject);
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0.0f,
                "to", 1.0f,
                "time", ANSWER_ANIM_DURATION,
                "looptype", iTween.LoopType.none,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnUpdateIncorrectAnswer",
                "oncomplete", "OnCompleteAnswer",
                "oncompletetarget", gameObject,
                "onupdatetarget", gameObject
                ));
        }

        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayFx(FX.QuizIncorrect, true);
        }
    }

    /// <summary>
    /// Compares the trimmed input with the stored answer using exact, case-sensitive string
    /// equality. The range check rejects the -1 that StartQuiz sets before any question is shown.
    /// </summary>
    private void OnSubmitAnswer(string answer)
    {
        if(_idxCurrQuiz > -1 && _idxCurrQuiz < _todayQuiz.Count)
        {
            if(_todayQuiz[_idxCurrQuiz].answer.Equals(answer))
            {
                OnCorrectAnswer(_idxCurrProc);
            }
            else
            {
                OnIncorrectAnswer(_idxCurrProc);
            }
        }
    }

    /// <summary>
    /// Shared handler for submit and deselect. A non-empty trimmed answer is judged and the field
    /// is disabled until SetQuestion enables it again. Whitespace-only input is cleared without
    /// being judged, and the field stays enabled.
    /// </summary>
    private void OnAnswerSubmit()
    {
        // Reads the stored value back into the field before it is checked.
        _gameAnswerInput.LoadValue();

        if (!string.IsNullOrEmpty(_gameAnswerInput.value))
        {
            string str = StringHelper.TrimString(_gameAnswerInput.value);
            if (!string.IsNullOrEmpty(str))
            {
                OnSubmitAnswer(str);
                // Disabling the input stops a second answer being given to the same question while
                // the mark animation and the NextQuestion delay run.
                _gameAnswerInput.enabled = false;
            }

            _gameAnswerInput.value = string.Empty;
            _gameAnswerInput.SaveValue();
            _gameAnswerInput.isSelected = false;
        }

        StartAllTimeCaret();
    }

    /// <summary>
    /// Focusing the field hides the blinking caret object. OnAnswerSubmit starts it again.
    /// </summary>
    private void OnAnswerSelect()
    {
        StopAllTimeCaret();

        if (!_gameAnswerInput.isSelected)
        {
            _gameAnswerInput.isSelected = true;
        }
    }

    /// <summary>
    /// Shows a short MC line in the question label. The table string may hold several alternatives
    /// separated by '/', and one is picked at random; for example, "Good/Great/Nice" shows one of
    /// three.
    /// </summary>
    private void SetMcComment(string strTableName)
    {
        char[] spliter = new char[] { '/' };
        // A missing table entry falls back to a fixed English line.
        string strMsg = StringTable.ExistString(strTableName) ? StringTable.Get(strTableName) : "Incorrect. :(";
        string[] strs = strMsg.Split(spliter);
        if(strs.Length > 0)
        {
            // Random.Range with integer bounds excludes the maximum, so the index stays between 0
            // and Length - 1.
            int randIndex = UnityEngine.Random.Range(0, strs.Length);

            // Stops the character-by-character typing coroutine, which would otherwise keep
            // appending question text after the comment.
            if (_coMcSpeech != null)
            {
                StopCoroutine(_coMcSpeech);
            }

            _gameQuestionTxt.text = strs[randIndex];
        }
    }

    /// <summary>
    /// Like the other Show helpers, it calls SetActive only when the state actually changes.
    /// </summary>
    private void ShowCorrectAnswerMark(bool bShow)
    {
        if(_ansCorrectSprite != null && _ansCorrectSprite.gameObject.activeSelf != bShow)
        {
            _ansCorrectSprite.gameObject.SetActive(bShow);
        }
    }

    private void ShowIncorrectAnswerMark(bool bShow)
    {
        if (_ansIncorrectSprite != null && _ansIncorrectSprite.gameObject.activeSelf != bShow)
        {
            _ansIncorrectSprite.gameObject.SetActive(bShow);
        }
    }

    /// <summary>
    /// The hint text and the hint button are shown opposite to each other: revealing the hint hides
    /// the button, and ShowHint(false) from SetQuestion brings the button back.
    /// </summary>
    private void ShowHint(bool bShow)
    {
        if(_gameHintTxt != null && _gameHintTxt.gameObject.activeSelf != bShow)
        {
            _gameHintTxt.gameObject.SetActive(bShow);
        }

        if(_gameUiHint != null && _gameUiHint.activeSelf == bShow)
        {
            _gameUiHint.SetActive(!bShow);
        }
    }

    /// <summary>
    /// iTween calls this each frame with a value from 0 to 1. Updates are skipped while the mark is
    /// hidden.
    /// </summary>
    private void OnUpdateCorrectAnswer(float value)
    {
        if(_ansCorrectSprite != null && _ansCorrectSprite.gameObject.activeSelf)
        {
            _ansCorrectSprite.fillAmount = value;
        }
    }

    private void OnUpdateIncorrectAnswer(float value)
    {
        if (_ansIncorrectSprite != null && _ansIncorrectSprite.gameObject.activeSelf)
        {
            _ansIncorrectSprite.fillAmount = value;
        }
    }

    /// <summary>
    /// Cancelling first means that if a completion somehow fires twice, only one NextQuestion is
    /// scheduled.
    /// </summary>
    private void OnCompleteAnswer()
    {
        CancelInvoke("NextQuestion");
        Invoke("NextQuestion", NEXT_INTERVAR);
    }

    /// <summary>
    /// Moves to the next round position. Past the last one, SetQuestion raises FadeInResult
    /// instead.
    /// </summary>
    private void NextQuestion()
    {
        SetQuestion(_idxCurrProc + 1);
    }

    /// <summary>
    /// Zeroes the shown gold and hides every result part before OnResult shows them again piece by
    /// piece.
    /// </summary>
    private void ResetReuslt()
    {
        _gainGolds = 0;

        ShowResultEffect(false);
        ShowResultHighlight(false);
        ShowResultStampSucc(false);
        ShowResultStampFail(false);
        ShowResultStarWidget(false);
        ShowResultGold(false);
    }

    /// <summary>
    /// Public entry point for the result screen. It hides the gameplay and ad UI, shows the result
    /// background, decides success from the bit mask and hands the rest to the ResultEffect
    /// coroutine.
    /// </summary>
    public void OnResult()
    {
        ShowGameUi(false);
        
        ShowAdvertisementArea(false);
        ShowChatControl(false);

        ShowCorrectAnswerMark(false);
        ShowIncorrectAnswerMark(false);
        ShowProgress(false);
        ShowResultBg(true);

        // Runs before ShowResult(true), so the stars, gold and stamps stay hidden until the
        // coroutine turns them on one by one.
        ResetReuslt();
        ShowResult(true);
        ShowBackBtn(false);

        AddStat(QuizGameUIStat.QuizResult);

        // Counts the set bits. For example, a six-question round with mask 0b111111 counts 6,
        // which meets min(10, 6), so the round succeeds; a round with no questions counts 0 and
        // fails.
        int correctCount = 0;
        int flag;
        for(int i = correctCount = 0; i < QUESTION_COUNT; ++i)
        {
            flag = 1 << i;
            bool bCorrect = (_correctAns & flag) == flag ? true : false;
            if(bCorrect)
            {
                ++correctCount;
            }
        }

        // Success needs every asked position (at most QUESTION_COUNT) correct. One wrong answer
        // means failure.
        bool succ = (correctCount > 0 && correctCount >= Math.Min(QUESTION_COUNT, _quizRoundIndice.Count) ? true : false);

        // Coroutine that sequences the whole result presentation. OnResult itself returns at once.
        StartCoroutine(ResultEffect(succ));
    }

    /// <summary>
    /// Tween callback that receives an absolute angle. It restores the saved pose and then rotates
    /// around the top centre of the bell's bounds, half the bound height above its centre, so the
    /// bell swings from its top.
    /// </summary>
    private void OnUpdateRingBell(float value)
    {
        _resultBell.transform.localPosition = _bellOrigPosition;
        _resultBell.transform.localRotation = Quaternion.Euler(_bellOrigRotation);

        Bounds bound = Util.GetObjectBound(_resultBell);
        Vector3 pivot = new Vector3(bound.center.x, bound.center.y + bound.size.y / 2, bound.center.z);

        _resultBell.transform.RotateAround(pivot, Vector3.forward, value);
    }

    /// <summary>
    /// Chains swings forever by starting a new tween from each completion. The RingBellRight flag
    /// alternates the direction: 30 to -30, then -30 to 30, and so on. The chain continues until
    /// tweens on this object are stopped, as OnBtnBack and the answer handlers do.
    /// </summary>
    private void OnCompleteRingBell()
    {
        float from, to;
        if(IsStatOn(QuizGameUIStat.RingBellRight))
        {
            RemoveStat(QuizGameUIStat.RingBellRight);
            from = BELL_MOVE_ANGLE;
            to = -BELL_MOVE_ANGLE;
        }
        else
        {
            from = -BELL_MOVE_ANGLE;
            to = BELL_MOVE_ANGLE;
            AddStat(QuizGameUIStat.RingBellRight);
        }

        // The swing tween lives on this object and not on the bell, so iTween.Stop(gameObject)
        // also ends it.
        iTween.ValueTo(gameObject, iTween.Hash(
            "from", from,
            "to", to,
            "time", BELL_MOVE_DURATION * 1.5f,
            "looptype", iTween.LoopType.none,
            "easetype", iTween.EaseType.easeInOutCubic,
            "onupdate", "OnUpdateRingBell",
            "onupdatetarget", gameObject,
            "oncomplete", "OnCompleteRingBell",
            "oncompletetarget", gameObject
        ));
    }

    /// <summary>
    /// Toggles the question and answer panels, the hint button and the quiz top bar together.
    /// </summary>
    private void ShowGameUi(bool bShow)
    {
        if(_gameUiQuestion != null && _gameUiQuestion.activeSelf != bShow)
        {
            _gameUiQuestion.SetActive(bShow);
        }

        if(_gameUiAnswer != null && _gameUiAnswer.activeSelf != bShow)
        {
            _gameUiAnswer.SetActive(bShow);
        }

        if(_gameUiHint != null && _gameUiHint.activeSelf != bShow)
        {
            _gameUiHint.SetActive(bShow);
        }

        if(_quizGameTopbar != null && _quizGameTopbar.activeSelf != bShow)
        {
            _quizGameTopbar.SetActive(bShow);
        }
    }

    /// <summary>
    /// Shows or hides the result panel in the bottom bar.
    /// </summary>
    private void ShowResult(bool bShow)
    {
        if(_resultUi != null && _resultUi.activeSelf != bShow)
        {
            _resultUi.SetActive(bShow);
        }
    }

    private void ShowResultBg(bool bShow)
    {
        if(_quizResult != null && _quizResult.activeSelf != bShow)
        {
            _quizResult.SetActive(bShow);
        }
    }

    private void ShowResultBell(bool bShow)
    {
        if(_resultBell != null && _resultBell.activeSelf != bShow)
        {
            _resultBell.SetActive(bShow);
        }
    }

    private void ShowResultEffect(bool bShow)
    {
        if(_resultEffect != null && _resultEffect.activeSelf != bShow)
        {
            _resultEffect.SetActive(bShow);
        }
    }

    /// <summary>
    /// The index is 1-based and must lie between 1 and QUESTION_COUNT; it is shifted down to reach
    /// the array. Correct positions get "star_full" and the others "star_empty".
    /// </summary>
    private void ShowResultStar(int index, bool bCorrect)
    {
        if(_resultStars != null && _resultStars[index - 1] != null)
        {
            if(bCorrect)
            {
                _resultStars[index - 1].spriteName = "star_full";
            }
            else
            {
                _resultStars[index - 1].spriteName = "star_empty";
            }
        }
    }

    private void ShowResultHighlight(bool bShow)
    {
        if(_resultHighlight != null && _resultHighlight.activeSelf != bShow)
        {
            _resultHighlight.SetActive(bShow);
        }
    }

    private void ShowResultStampSucc(bool bShow)
    {
        if(_resultStampSucc != null && _resultStampSucc.activeSelf != bShow)
        {
            _resultStampSucc.SetActive(bShow);
        }
    }

    private void ShowResultStampFail(bool bShow)
    {
        if(_resultStampFail != null && _resultStampFail.activeSelf != bShow)
        {
            _resultStampFail.SetActive(bShow);
        }
    }

    private void ShowResultStarWidget(bool bShow)
    {
        if (_resultStarWdg != null && _resultStarWdg.activeSelf != bShow)
        {
            _resultStarWdg.SetActive(bShow);
        }
    }

    private void ShowResultGold(bool bShow)
    {
        if (_resultGolds != null && _resultGolds.activeSelf != bShow)
        {
            _resultGolds.SetActive(bShow);
        }
    }

    /// <summary>
    /// Turns a bottom point into the centre position of the result avatar by adding half of its
    /// bound height. For example, a bottom y of 1.0 with a bound height of 0.8 gives y 1.4.
    /// </summary>
    private Vector3 GetPositionByBottom(Vector3 posBottom, bool isLocal = true)
    {
        Bounds bound = Util.GetObjectBound(_resultAvatar.gameObject);
        float jellyY = posBottom.y + bound.size.y/2;
        Vector3 position = posBottom;
        position.y = jellyY;

        return position;
    }

    /// <summary>
    /// Two-phase hop driven by tween completions. When the flag is clear, it raises the flag, moves
    /// to the next step and rises to 0.25 above it. When the flag is set, it lands on the same step
    /// and clears the flag. Starting from -1, the chain goes rise 0, land 0, and so on through land
    /// 3; the next increment gives 4, which fails the range check, so no tween starts and the chain
    /// ends.
    /// </summary>
    private void OnCompleteStepUp()
    {
        if(IsStatOn(QuizGameUIStat.JellykinJumpUp))
        {
            if (_idxStepPos > -1 && _idxStepPos < _posSteps.Length)
            {
                // The landing target is the step itself, reached with an ease-in so the avatar
                // speeds up as it drops.
                Vector3 posNew = GetPositionByBottom(_posSteps[_idxStepPos].transform.localPosition, true);

                iTween.MoveTo(_resultAvatar.gameObject, iTween.Hash(
                    "position", posNew,
                    "time", JELLYKING_JUMP_DURATION,
                    "isLocal", true,
                    "easetype", iTween.EaseType.easeInCubic,
                    "onupdate", "OnUpdateStepUp",
                    "onupdatetarget", gameObject, 
                    "onupdateparams", _idxStepPos,
                    "oncomplete", "OnCompleteStepUp",
                    "oncompletetarget", gameObject
                    ));
            }

            RemoveStat(QuizGameUIStat.JellykinJumpUp);
        }
        else
        {
            AddStat(QuizGameUIStat.JellykinJumpUp);
            ++_idxStepPos;
            
            if (_idxStepPos > -1 && _idxStepPos < _posSteps.Length)
            {
                // Height of the top of each hop above the step, in local units.
                float boundery = 0.25f;
                Vector3 posCenter = _posSteps[_idxStepPos].transform.localPosition;
                posCenter.y += boundery;
                // The shadow goes back to full size at the start of each rise before
                // OnUpdateStepUp shrinks it.
                _shadowJellyking.transform.localScale = new Vector3(1, 1, 1);

                Vector3 posNew = GetPositionByBottom(posCenter, true);

                iTween.MoveTo(_resultAvatar.gameObject, iTween.Hash(
                    "position", posNew,
                    "time", JELLYKING_JUMP_DURATION,
                    "isLocal", true,
                    "easetype", iTween.EaseType.easeOutCubic,
                    "onupdate", "OnUpdateStepUp",
                    "onupdatetarget", gameObject,
                    "onupdateparams", _idxStepPos,
                    "oncomplete", "OnCompleteStepUp",
                    "oncompletetarget", gameObject
                    ));
            }
        }
    }

    /// <summary>
    /// Per-frame shadow update for the hops. It pins the shadow to the current step's world
    /// position and sizes it by how far the avatar's bottom is above that step.
    /// </summary>
    private void OnUpdateStepUp()
    {
        if(_idxStepPos > -1 && _idxStepPos < _posSteps.Length)
        {
            Vector3 posStep = _posSteps[_idxStepPos].transform.position;
            Bounds bound = Util.GetObjectBound(_resultAvatar.gameObject);

            // The avatar's bottom is its centre minus half of its bound height.
            float jellyY = _resultAvatar.gameObject.transform.position.y - bound.size.y / 2;

            // For example, a bottom 0.3 above the step is more than 0.2 and halves the shadow;
            // anything at 0.2 or below keeps it at full size.
            float difY = jellyY - posStep.y;
            float scale = 1;
            if(difY > 0.2f)
            {
                scale = 0.5f;
            }   
            else if(difY <= 0.05f)
            {
                scale = 1;
            }
            
            _shadowJellyking.transform.localScale = new Vector3(scale, scale, 1);
            _shadowJellyking.transform.position = posStep;
        }
    }

    /// <summary>
    /// Result sequence. It positions the avatar and shadow, fills the stars one every 0.1 seconds
    /// while flying a coin for each correct answer, shows the back label and sets EndRound, then
    /// grants gold. On success it also adds the round bonus, records completion, posts a chat
    /// message and starts the bell, hops, particles and spin.
    /// </summary>
    private IEnumerator ResultEffect(bool succ)
    {
        float delta = 0f;

        // Reward amounts come from server settings, with built-in defaults of 1000 per correct
        // answer and 50000 for a successful round when a setting is missing.
        MsgSetting resultRewardSet = GameDataManager.GetSetting("quiz_reward");
        MsgSetting resultRoundSet = GameDataManager.GetSetting("quiz_reward_round");

        uint rewardSingle = (uint)((resultRewardSet != null) ? resultRewardSet.v_int : 1000);
        uint rewardRound = (uint)((resultRoundSet != null) ? resultRoundSet.v_int : 50000);
        

        // Resets the result avatar's expression before any stars appear.
        _resultAvatar.JellykingEmotionNormal();

        // shadow position
        if(_shadowJellyking != null)
        {
            // Places the shadow at the avatar's feet, half a bound height below its pivot.
            Bounds bound = Util.GetObjectBound(_resultAvatar.gameObject);
            Vector3 posNew = new Vector3(0, -(bound.size.y / 2f), 0);
            _shadowJellyking.transform.localPosition = posNew;
        }

        // Makes the gold widget visible before its text is sized.
        ShowResultGold(true);

        // reset gold text
        uint fullGoldAmount = rewardSingle * QUESTION_COUNT + rewardRound;
        // Sizes the label using the largest possible total so that the icon is placed for the
        // widest text. With the defaults this is 10 × 1000 + 50000 = 60000.
        SetResultGold(fullGoldAmount, true);
        // The text is then replaced with the running total, which ResetReuslt set to 0.
        SetResultGold(_gainGolds, false);

        // Lowers the music for the result; it is restored at the end of this coroutine.
        if(SoundManager.instance != null)
        {
            SoundManager.instance.VolumeAdjust(BG.BGM_QUIZ, BGM_VOLUME);
        }

        // set avatar position
        if(succ)
        {
            // A successful round starts the avatar on the bottom step, ready for the hops.
            if(_posSteps != null && _posSteps[0] != null)
            {
                _resultAvatar.gameObject.transform.localPosition = GetPositionByBottom(_posSteps[0].transform.localPosition, true);
            }
        }
        else
        {
            // A failed round places the avatar at the fail spot, with no hops.
            _resultAvatar.gameObject.transform.localPosition = GetPositionByBottom(_posJellykingFail.transform.localPosition, true);
        }

        // Moves the top-bar gold counter to its result position. SetQuizGame moves it back.
        _gold.transform.localPosition = _posGoldResult.transform.localPosition;

        int cntAns = 0;
        int cntCorrect = 0;
        uint resultGold = 0;
        // Runs QUESTION_COUNT times whatever the round length, so a five-question round still
        // shows ten stars, of which at most five can be full.
        while (cntAns < QUESTION_COUNT)
        {
            // make star
            int flag = 1 << cntAns;
            // Reads the same bit that OnCorrectAnswer set for this position.
            bool isCorrect = (_correctAns & flag) == flag ? true : false;

            ShowResultStarWidget(true);
            ShowResultStar(cntAns + 1, isCorrect);

            // get coin
            if (isCorrect)
            {
                // Each correct answer raises the shown total at once and launches its own coin
                // coroutine, which runs alongside this one.
                AddResultGold(rewardSingle);
                AddCoin(cntAns);

                resultGold += rewardSingle;
                ++cntCorrect;
            }

            ++cntAns;

            // Spaces the stars 0.1 seconds apart.
            yield return new WaitForSeconds(STAR_INTERVAL);
        }

        // Shows the back label only after every star has been shown.
        ShowBackBtn(true);

        // The blink starts from alpha 1, so the first fade goes out. Stopping earlier tweens on
        // the label prevents two blink chains running together.
        if(_resultBackto != null)
        {
            _resultBackto.alpha = 1;
            iTween.Stop(_resultBackto.gameObject);
            OnCompleteResultBtnBack();
        }

        // EndRound is set before any gold is granted, so a caller checking IsEndRound sees the
        // round as ended once the stars are done.
        AddStat(QuizGameUIStat.EndRound);

        // The log uses whatever the category label shows, which SetQuizGame set.
        SSUnityGameWebLog.Log("quiz_result",
            "quiz_cate", _gameCategoryTxt.text,
            "succeed", succ.ToString(),
            "correct_count", cntCorrect.ToString()
        );
        
        // Success branch.
        if (succ)
        {
            _resultAvatar.JellykingEmotionYum();

            // Setting -1 with the JellykinJumpUp flag clear makes the first call start a rise to
            // step 0.
            _idxStepPos = -1;
            OnCompleteStepUp();

            ShowResultHighlight(true);
            ShowResultStampSucc(true);
            ShowResultStampFail(false);

            ShowResultEffect(true);
            
            // The completion bit is stored before SendSucceedMessage counts completed rounds, so
            // this round is included.
            ModifyCompleteStatInUserData(_quizRoundNumber);
            SendSucceedMessage();

            // The round bonus is added after the per-question gold. With the defaults, ten correct
            // answers give 10 × 1000 + 50000 = 60000.
            AddResultGold(rewardRound);
            resultGold += rewardRound;

            // All particle systems under QuizResult/Particles are started together.
            if(_particles != null)
            {
                for(int i = 0; i < _particles.Length; ++i)
                {
                    _particles[i].Play();
                }   
            }

            if (SoundManager.instance != null)
            {
                SoundManager.instance.PlayFx(FX.QuizRoundSucc, true);
            }

            // Gold is granted in a single call after the tally, so the balance changes once even
            // though the label counted up step by step.
            if(resultGold > 0)
            {
                UserDataManager.instance.GainGold(resultGold);
                if(OnGameUIActionCommand != null)
                {
                    OnGameUIActionCommand(Action.UpdateUI);
                }
            }

            // The flag is set before the first swing, so the first completion swings from 30 to
            // -30.
            AddStat(QuizGameUIStat.RingBellRight);

            // The pose is captured just before the first swing, so every later swing is measured
            // from it.
            _bellOrigPosition = _resultBell.transform.localPosition;
            _bellOrigRotation = _resultBell.transform.localRotation.eulerAngles;
            
            // First half-swing, from rest to +30 degrees.
            iTween.ValueTo(gameObject, iTween.Hash(
                "from", 0f,
                "to", BELL_MOVE_ANGLE,
                "time", BELL_MOVE_DURATION,
                "looptype", iTween.LoopType.none,
                "easetype", iTween.EaseType.easeInOutCubic,
                "onupdate", "OnUpdateRingBell",
                "onupdatetarget", gameObject,
                "oncomplete", "OnCompleteRingBell",
                "oncompletetarget", gameObject
                ));

            // Only this coroutine's final step removes QuizResult, apart from Reset, which clears
            // every flag. The spin therefore runs for up to 30 seconds of frame time unless Reset
            // is called.
            while (IsStatOn(QuizGameUIStat.QuizResult) && delta < MAX_DURATION_ONRESULT)
            {
                Vector3 rot = _resultEffect.transform.localRotation.eulerAngles;
                rot.z += ROTATION_SPEED;
                _resultEffect.transform.localRotation = Quaternion.Euler(rot);

                // Elapsed time is summed from frame deltas, so time spent paused does not count.
                delta += Time.deltaTime;
                yield return null;
            }
        }
        else
        {
            // Failure branch. There is no round bonus and no completion bit, but gold for the
            // correct answers is still granted.
            _resultAvatar.JellykingEmotionDamage();

            if (SoundManager.instance != null)
            {
                SoundManager.instance.PlayFx(FX.QuizRoundFail, true);
            }

            // Per-question gold is granted here as well, so partial success still pays.
            if(resultGold > 0)
            {
                UserDataManager.instance.GainGold(resultGold);
                if (OnGameUIActionCommand != null)
                {
                    OnGameUIActionCommand(Action.UpdateUI);
                }
            }

            // The fail stamp is shown without the success highlight.
            ShowResultHighlight(false);
            ShowResultStampSucc(false);
            ShowResultStampFail(true);
        }

        // Runs after the spin on success and right away on failure.
        RemoveStat(QuizGameUIStat.QuizResult);

        if (SoundManager.instance != null)
        {
            // Restores full music volume after the result.
            SoundManager.instance.VolumeAdjust(BG.BGM_QUIZ, 1);
        }

        yield break;
    }

    /// <summary>
    /// Tween callback that applies the alpha to the back label.
    /// </summary>
    private void OnUpdateResultBtnBack(float value)
    {
        _resultBackto.alpha = value;
    }

    /// <summary>
    /// Keeps the back label blinking by starting a new fade from each completion. An alpha above
    /// 0.99 fades out; anything else fades in. The tween lives on the label's own object, so
    /// iTween.Stop(gameObject) on this object does not stop it.
    /// </summary>
    private void OnCompleteResultBtnBack()
    {
        if (_resultBackto != null)
        {
            float start = 0f;
            float end = 1f;

            // The alpha is snapped to exactly 1 or 0, so a tween that ended slightly short cannot
            // flip the next direction the wrong way.
            if (_resultBackto.alpha > 0.99f)
            {
                start = 1f;
                end = 0f;
                _resultBackto.alpha = 1f;
            }
            else
            {
                _resultBackto.alpha = 0f;
            }

            // Runs on the label's object while the callbacks go to this object.
            iTween.ValueTo(_resultBackto.gameObject, iTween.Hash(
                "from", start,
                "to", end,
                "time", BUTTON_BLINK_DURATION,
                "looptype", iTween.LoopType.none,
                "easetype", iTween.EaseType.linear,
                "onupdate", "OnUpdateResultBtnBack",
                "onupdatetarget", gameObject,
                "oncomplete", "OnCompleteResultBtnBack",
                "oncompletetarget", gameObject
                ));
        }
    }

    /// <summary>
    /// Formats an amount for the result label. The custom pattern "{0:###,#}" inserts group
    /// separators, so 60000 shows as 60,000 under a culture that uses commas.
    /// </summary>
    private void SetResultGoldAmount(uint gold)
    {
        // A missing table entry falls back to an English pattern.
        string format = StringTable.ExistString("str.msg.quiz.result.gain.gold") ? StringTable.Get("str.msg.quiz.result.gain.gold") : "{0:###,#} Golds";
        // A pattern made only of '#' prints nothing for zero, so the token is replaced with "{0}";
        // 0 then shows as "0 Golds". This works only if the table string contains exactly that
        // token.
        if(gold == 0)
        {
            format = format.Replace("{0:###,#}", "{0}");
        }
        // Formatting uses the current culture's group separator.
        _resultGoldTxt.text = string.Format(format, gold);
    }

    /// <summary>
    /// Sets the gold text and, on request, lines the icon up to the left of the text with a 3-unit
    /// gap, using the widths the labels report.
    /// </summary>
    private void SetResultGold(uint gold, bool bReposition = false)
    {
        SetResultGoldAmount(gold);
        // Only the first call in ResultEffect repositions, using the widest amount. Later updates
        // change the text alone.
        if(bReposition)
        {
            float txtWidth, iconWidth;

            txtWidth = _resultGoldTxt.width;
            iconWidth = _resultGoldIcon.width;

            Vector3 posTxt = _resultGoldTxt.transform.localPosition;
            posTxt.x = iconWidth / 2f;
            _resultGoldTxt.transform.localPosition = posTxt;

            Vector3 posIcon = _resultGoldIcon.transform.localPosition;
            // For example, an icon 40 wide and text 120 wide put the text at x = 20 and the icon
            // at 20 - 60 - 20 - 3 = -63.
            posIcon.x = posTxt.x - txtWidth / 2f - iconWidth / 2f - 3f;
            _resultGoldIcon.transform.localPosition = posIcon;
        }
    }

    /// <summary>
    /// Adds to the running total and shows it without repositioning.
    /// </summary>
    private void AddResultGold(uint gold)
    {
        _gainGolds += gold;
        SetResultGoldAmount(_gainGolds);
    }

    /// <summary>
    /// Spawns a coin over the star at position index in the client area and starts its animation.
    /// The range check keeps the index inside the coin array.
    /// </summary>
    private void AddCoin(int index)
    {
        if(_prefGold != null && index > -1 && index < _uiGolds.Length)
        {
            // The new coin replaces whatever the slot held. SetQuizGame clears the slots before
            // the next round.
            _uiGolds[index] = GameObject.Instantiate(_prefGold) as GameObject;
            _uiGolds[index].transform.parent = _quizGameClientArea.transform;
            // Placed in world space at the star, so the coin appears on top of the star it belongs
            // to.
            _uiGolds[index].transform.position = _resultStars[index].gameObject.transform.position;
            _uiGolds[index].transform.localScale = new Vector3(1, 1, 1);

            StartCoroutine(EffectAddCoin(_uiGolds[index]));
        }
    }

    /// <summary>
    /// Coin animation. It spins one full turn around y, flies to the centre anchor, waits, fades
    /// the sprite out and destroys the coin.
    /// </summary>
    private IEnumerator EffectAddCoin(GameObject go)
    {
        // The step is based on the target frame rate, so a full turn takes about targetFps frames.
        // At 30 fps that is 12 degrees per frame for 30 frames, about one second.
        float amountRotate = 360f / Constants.AppSetting._targetFps;
        float deltaRot = 0f;

        // The y angle is set from the running total rather than added to the current rotation, so
        // reading Euler angles back cannot build up drift.
        while(deltaRot < 360f)
        {
            Vector3 rot = go.transform.localRotation.eulerAngles;
            deltaRot += amountRotate;
            rot.y = deltaRot;

            go.transform.localRotation = Quaternion.Euler(rot);

            yield return null;
        }

        // The flight starts without waiting; the next wait covers its duration.
        iTween.MoveTo(go, iTween.Hash(
            "position", _posGoldCenter.transform.position,
            "time", GOLD_MOVE_DURATION,
            "isLocal", false,
            "easetype", iTween.EaseType.easeOutCubic
            ));

        // This matches the one-second flight, so the fade begins as the coin arrives.
        yield return new WaitForSeconds(GOLD_FADEOUT_DURATION);

        // The fade applies to the first UISprite under the coin. Without one, the coin is
        // destroyed with no fade.
        UISprite sprite = go.GetComponentInChildren<UISprite>();
        if(sprite != null)
        {
            // Alpha drops by 1/targetFps per frame, so the fade lasts about one second at the
            // target rate.
            float fadeAmount = 1f / Constants.AppSetting._targetFps;
            float alpha = 1f;
            while(alpha > 0f)
            {
                alpha -= fadeAmount;
                sprite.alpha = alpha;

                yield return null;
            }
        }

        // Destroy leaves the _uiGolds slot pointing at a destroyed object. Unity's overloaded null
        // check treats it as null, so SetQuizGame skips it.
        Destroy(go);
        go = null;

        yield break;
    }

    /// <summary>
    /// Sets the localised labels for the hint button, the answer title and the result back label,
    /// with English fallbacks when a table key is missing.
    /// </summary>
    private void SetButtonStrings()
    {
        UILabel hintBtn = _gameUiHint.transform.Find("txt").gameObject.GetComponent<UILabel>();
        if(hintBtn != null)
        {
            string str = StringTable.ExistString("str.btn.quiz.hint.title") ? StringTable.Get("str.btn.quiz.hint.title") : "Hint";
            hintBtn.text = str;
        }

        UILabel ansTitle = GameObject.Find("UI Root").transform.Find("ClientArea/QuizGame/Answer/ans").gameObject.GetComponent<UILabel>();
        if(ansTitle != null)
        {
            string str = StringTable.ExistString("str.msg.quiz.player.answer") ? StringTable.Get("str.msg.quiz.player.answer") : "Answer:";
            ansTitle.text = str;
        }

        UILabel backBtn = GameObject.Find("UI Root").transform.Find("BottomBar/QuizGame/Result/BtnBack").gameObject.GetComponent<UILabel>();
        if (backBtn != null)
        {
            string str = StringTable.ExistString("str.btn.quiz.back") ? StringTable.Get("str.btn.quiz.back") : "Back to";
            backBtn.text = str;
        }
    }

    /// <summary>
    /// Marks round roundNum as completed in the user's stat bits. Round r sets bit r - 1, so round
    /// 2 sets 2; a round of 0 or below is ignored.
    /// </summary>
    private void ModifyCompleteStatInUserData(int roundNum)
    {
        if(roundNum > 0)
        {
            int shiftStat = roundNum - 1;
            // Bits already set stay set, so recording the same round again changes nothing.
            uint statFlag = (uint)(1 << shiftStat);
            UserDataManager.instance.QuizCompleteStat |= statFlag;
        }
    }

    /// <summary>
    /// Same bit scheme as the completion stat, applied to the participation stat that StartQuiz
    /// updates.
    /// </summary>
    private void ModifyParticipateStatInUserData(int roundNum)
    {
        if(roundNum > 0)
        {
            int shiftStat = roundNum - 1;
            uint statFlag = (uint)(1 << shiftStat);
            UserDataManager.instance.QuizParticipateStat |= statFlag;
        }
    }

    /// <summary>
    /// Posts a system chat message about the completed round. It is skipped when the round number
    /// is not positive or when no chat name is available.
    /// </summary>
    private void SendSucceedMessage()
    {
        string userName = string.Empty;
        int userPhoto = 0;

        // GetUserNameToChat fills the name through an out parameter. The photo value is not used
        // here.
        if (_quizRoundNumber > 0 && UserDataManager.instance.GetUserNameToChat(out userName, out userPhoto))
        {
            uint statComplete = UserDataManager.instance.QuizCompleteStat;
            int completedRoundCount = 0;
            bool succ = false;
            // Counts only the first three rounds' bits. For example, a stat of 0b101 gives 2 and
            // leads to the single-round message.
            for(int i = 0; i < 3; ++i)
            {
                uint statFlag = (uint)(1 << i);
                succ = ((statComplete & statFlag) == statFlag) ? true : false;
                if(succ)
                {
                    ++completedRoundCount;
                }
            }

            string message;

            // With all three of the first rounds complete, the all-round message is used with the
            // player's name as {0}. Otherwise the message also carries the round number as {1}.
            if(completedRoundCount >= 3)
            {
                string strMsg = StringTable.ExistString("str.msg.quiz.chat.succeed.all.round") ? StringTable.Get("str.msg.quiz.chat.succeed.all.round") : "Congratulation {0}! Accomplished quiz all round";
                message = string.Format(strMsg, userName);
            }
            else
            {
                string strMsg = StringTable.ExistString("str.msg.quiz.chat.succeed.one.round") ? StringTable.Get("str.msg.quiz.chat.succeed.one.round") : "Congratulation {0}! Accomplished quiz round-{1}";
                message = string.Format(strMsg, userName, _quizRoundNumber);
            }
                     
            // Sent through the chat manager singleton.
            MonoBehaviourSingleton<JJChatManager>.Instance.SendSystemMessage(message);
        }
    }

    /// <summary>
    /// Handles both back buttons. It does nothing while a dialog is open, plays the click sound,
    /// and asks the owner once to return to the quiz main screen.
    /// </summary>
    private void OnBtnBack()
    {
        // Dialogs are tracked through PushDialog and PopDialog, which the hint dialogs also use.
        if(UserDataManager.instance.IsShowDialog())
        {
            return;
        }

        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayFx(FX.Button, true);
        }

        // The OnBack flag makes repeated taps send a single command until ActiveQuizGame or
        // ResetOnBack clears it.
        if(!IsOnBack() && OnGameUIActionCommand != null)
        {
            // Stops mark and bell tweens on this object before leaving. A NextQuestion already
            // queued with Invoke is not cancelled here.
            iTween.Stop(gameObject);
            AddStat(QuizGameUIStat.OnBack);
            OnGameUIActionCommand(Action.ChangeQuizGameToQuizMain);
        }
    }

    /// <summary>
    /// Offers a hint. If an ad is ready and the ad setting is nonzero, the player is asked to watch
    /// a video; otherwise they are asked to pay gold. Either dialog is pushed onto the user's
    /// dialog stack and popped when dismissed.
    /// </summary>
    private void OnBtnHint()
    {
        if (UserDataManager.instance.IsShowDialog())
        {
            return;
        }

        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayFx(FX.Button, true);
        }

        string strOk = StringTable.ExistString("str.ok") ? StringTable.Get("str.ok") : "Ok";
        string strCancel = StringTable.ExistString("str.cancel") ? StringTable.Get("str.cancel") : "Cancel";

        MsgSetting quizAdPerGameSet = GameDataManager.GetSetting("quiz_advertisement_in_game");
        // A missing setting counts as 1, which allows ads. Only an explicit 0 turns the ad path
        // off.
        int adPercentToAnnounce = quizAdPerGameSet != null ? quizAdPerGameSet.v_int : 1;
        // The ad path is chosen only when an ad is ready right now; otherwise the gold path is
        // offered.
        if (UnityAdManager.instance.IsAdvertisementReady() && adPercentToAnnounce != 0)
        {
            // The callback replaces any earlier one on the ad manager singleton. The hint is shown
            // only if the video finished, and the outcome is logged either way.
            UnityAdManager.instance.OnVideoResult = (finished) =>
                {
                    if(finished)
                    {
                        ShowHint(true);
                    }

                    SSUnityGameWebLog.Log("quiz_watch_ad",
                        "succeed", finished.ToString(),
                        "Hint", "True"
                    );
                };

            string strMsg = StringTable.ExistString("str.msg.quiz.show.movie.to.hint") ? StringTable.Get("str.msg.quiz.show.movie.to.hint") : "Are you sure watching video to get hint?";

            // Util.ShowDialog is expected to return the dialog object; its Dialog component is
            // checked before use.
            GameObject dlgObj = Util.ShowDialog("UI/Dialog_confirm", strMsg, strOk, strCancel);
            Dialog dlg = dlgObj.GetComponent<Dialog>();

            if(dlg != null)
            {
                // Pushed before the dismiss handler is set, and popped inside it, which keeps
                // IsShowDialog true while the dialog is open.
                UserDataManager.instance.PushDialog(dlg);
                dlg.OnDisMiss = (confirmed) =>
                {
                    UserDataManager.instance.PopDialog();
                    if(confirmed)
                    {
                        UnityAdManager.instance.ShowInterstitialAd();
                    }
                };
            }
        }
        else
        {
            // Cost of a hint, with a default of 5000 gold when the setting is missing.
            MsgSetting payToHint = GameDataManager.GetSetting("quiz_pay_to_hint");
            uint goldPay = (uint)((payToHint != null) ? payToHint.v_int : 5000);

            string strMsg = StringTable.ExistString("str.msg.quiz.pay.gold.to.hint") ? StringTable.Get("str.msg.quiz.pay.gold.to.hint") : "Are you sure paying {0} golds to get hint?";
            strMsg = string.Format(strMsg, goldPay);

            GameObject dlgObj = Util.ShowDialog("UI/Dialog_confirm", strMsg, strOk, strCancel);
            Dialog dlg = dlgObj.GetComponent<Dialog>();

            if(dlg != null)
            {
                UserDataManager.instance.PushDialog(dlg);
                dlg.OnDisMiss = (confirmed) =>
                {
                    UserDataManager.instance.PopDialog();
                    if(confirmed)
                    {
                        // The player's gold is checked when they confirm, not when the dialog
                        // opens.
                        if(UserDataManager.instance.IsPayable(goldPay))
                        {
                            UserDataManager.instance.PayGold(goldPay);
                            if (OnGameUIActionCommand != null)
                            {
                                OnGameUIActionCommand(Action.UpdateUI);
                            }

                            ShowHint(true);
                        }
                        else
                        {
                            // Reuses the strMsg variable captured by the closure for the "not
                            // enough money" notice.
                            strMsg = StringTable.ExistString("str.no.payable") ? StringTable.Get("str.no.payable") : "Not enough money";

                            GameObject dlgObjNoPayable = Util.ShowDialog("UI/Dialog_notice", strMsg);
                            Dialog dlgNoPayable = dlgObjNoPayable.GetComponent<Dialog>();

                            if(dlgNoPayable != null)
                            {
                                UserDataManager.instance.PushDialog(dlgNoPayable);
                                dlgNoPayable.OnDisMiss = (confirmed2) =>
                                {
                                    UserDataManager.instance.PopDialog();
                                };
                            }
                        }
                    }
                };
            }
        }
    }

    /// <summary>
    /// Also shows or hides the banner view held by the login manager singleton, when one exists.
    /// </summary>
    private void ShowAdvertisementArea(bool bShow)
    {
        if(_advArea != null && _advArea.activeSelf != bShow)
        {
            _advArea.SetActive(bShow);
        }

        // The banner is handled apart from the ad area object and even when that object is
        // missing.
        if(MonoBehaviourSingleton<LoginManager>.Instance.BannerView != null)
        {
            if(bShow)
                MonoBehaviourSingleton<LoginManager>.Instance.BannerView.Show();
            else
                MonoBehaviourSingleton<LoginManager>.Instance.BannerView.Hide();
        }
    }

    private void ShowGolds(bool bShow)
    {
        if(_gold != null && _gold.activeSelf != bShow)
        {
            _gold.SetActive(bShow);
        }
    }

    private void ShowGems(bool bShow)
    {
        if(_gem != null && _gem.activeSelf != bShow)
        {
            _gem.SetActive(bShow);
        }
    }

    /// <summary>
    /// When the chat controls are hidden, an open chat dialog is closed first so it does not stay
    /// on screen over the result.
    /// </summary>
    private void ShowChatControl(bool bShow)
    {
        // Closing happens only when hiding, and only if the dialog is currently active.
        if(!bShow && _chatDlg != null && _chatDlg.gameObject.activeSelf)
        {
            _chatDlg.OnClose();
        }

        if(_chatBar != null && _chatBar.activeSelf != bShow)
        {
            _chatBar.SetActive(bShow);
        }
    }

    /// <summary>
    /// Shows the question at round position index. A valid position resets the marks, hint and
    /// answer, sets both indices, updates the progress bar, starts the MC speech, typing, sound and
    /// caret, and enables the input. A position past the end raises FadeInResult, and a negative
    /// one does nothing.
    /// </summary>
    private void SetQuestion(int index)
    {
        _playerAvatar.JellykingEmotionNormal();

        // With an empty round, StartQuiz's call for position 0 goes straight to the FadeInResult
        // branch.
        if(index > -1 && index < _quizRoundIndice.Count)
        {
            // Maps a position to a question. For example, with indices [7, 2, 9], position 1 shows
            // question 2.
            int actual = _quizRoundIndice[index];
            if(actual > -1 && actual < _todayQuiz.Count)
            {
                string ownerFormat = StringTable.ExistString("str.msg.quiz.owner") ? StringTable.Get("str.msg.quiz.owner") : "{0}";

                ShowCorrectAnswerMark(false);
                ShowIncorrectAnswerMark(false);
                ShowHint(false);
                // The hint text is cleared and then filled with this question's hint while it
                // stays hidden.
                ResetAnswer();
                ResetHint();

                _idxCurrProc = index;
                _idxCurrQuiz = actual;

                // The hint is loaded now but shown only when OnBtnHint calls ShowHint(true).
                _gameHintTxt.text = _todayQuiz[actual].hint;
                if(!string.IsNullOrEmpty(_todayQuiz[actual].owner))
                {
                    _gameOwner.text = string.Format(ownerFormat, _todayQuiz[actual].owner);
                }
                else
                {
                    _gameOwner.text = string.Empty;
                }

                // Progress is 1-based, so the first question shows 1 of n.
                SetProgress(index + 1);

                // mc animation
                if (_animator != null)
                {
                    // The animator is enabled if needed before its parameter is set.
                    if (!_animator.enabled)
                    {
                        _animator.enabled = true;
                    }

                    if (_animator.GetInteger("status") != (int)AnimationMC.Speech)
                    {
                        _animator.SetInteger("status", (int)AnimationMC.Speech);
                    }
                }


                // Stops a typing coroutine still running from the previous question before the new
                // one starts.
                if (_coMcSpeech != null)
                {
                    StopCoroutine(_coMcSpeech);
                }
                _coMcSpeech = StartCoroutine(OnMcSpeech(_todayQuiz[actual].question));

                if (SoundManager.instance != null)
                {
                    // Stopping first restarts the sound from the beginning instead of layering it.
                    SoundManager.instance.StopFx(FX.QuizMcBlah);
                    SoundManager.instance.PlayFx(FX.QuizMcBlah, true);
                }

                // Restarts the caret blink for the new question.
                StartAllTimeCaret();

                // Re-enables the input that OnAnswerSubmit disabled after the previous answer.
                _gameAnswerInput.enabled = true;

                // Cancels any stop still pending from an earlier question so it cannot cut the new
                // speech short.
                CancelInvoke("StopMcSpeech");
                Invoke("StopMcSpeech", MC_SPEECH_DURATION);
            }
        }   
        else if(index >= _quizRoundIndice.Count)
        {
            // Reached after the last answered question through NextQuestion.
            if(OnGameUIActionCommand != null)
            {
                OnGameUIActionCommand(Action.FadeInResult);
            }
        }
    }

    /// <summary>
    /// Types the question one character every 0.05 seconds. For example, 40 characters take 2
    /// seconds, matching MC_SPEECH_DURATION; longer questions keep typing after the timed stop.
    /// When done, it stops the speech and clears its own handle.
    /// </summary>
    private IEnumerator OnMcSpeech(string question)
    {
        int proc = 0;
        // Length is read once; the loop appends one character per step until all are shown.
        int cntLiter = question.Length;
        _gameQuestionTxt.text = string.Empty;
        
        while(proc < cntLiter)
        {
            _gameQuestionTxt.text += question[proc++];

            // Each character waits a fixed 0.05 seconds, so the typing speed does not depend on
            // frame rate.
            yield return new WaitForSeconds(0.05f);
        }

        // Stops the MC animation and sound when typing ends, in case the timed stop has not yet
        // run.
        StopMcSpeech();
        _coMcSpeech = null;

        yield break;
    }

    private void ShowAllTimeCaret(bool bShow)
    {
        if(_gameAnswerCaret != null && _gameAnswerCaret.activeSelf != bShow)
        {
            _gameAnswerCaret.SetActive(bShow);
        }
    }

    /// <summary>
    /// Returns the MC animator to idle and stops the speech sound. Both happen only when an
    /// animator exists.
    /// </summary>
    private void StopMcSpeech()
    {

        if (_animator != null)
        {
            // mc animation
            if (_animator.GetInteger("status") != (int)AnimationMC.Normal)
            {
                _animator.SetInteger("status", (int)AnimationMC.Normal);
            }

            if (SoundManager.instance != null)
            {
                SoundManager.instance.StopFx(FX.QuizMcBlah);
            }
        }
    }

    private void ResetAnswer()
    {
        if(_gameAnswerTxt != null)
        {
            _gameAnswerTxt.text = string.Empty;
        }
    }

    private void ResetHint()
    {
        if(_gameHintTxt != null)
        {
            _gameHintTxt.text = string.Empty;
        }
    }

    /// <summary>
    /// Shows and fills the progress bar for the 1-based position proc. For example, 3 of 10 gives a
    /// fill of 0.3 and the text "3/10".
    /// </summary>
    private void SetProgress(int proc)
    {
        ShowProgress(true);

        if(_gameProgressBar != null && _gameProgressTxt != null)
        {
            // The count is never zero here, because SetQuestion reaches this only for a valid
            // position.
            float ratio = proc / (float)_quizRoundIndice.Count;
            string text = string.Format("{0}/{1}", proc, _quizRoundIndice.Count);

            _gameProgressBar.fillAmount = ratio;
            _gameProgressTxt.text = text;
        }
    }

    private void ShowProgress(bool bShow)
    {
        if(_gameProgress != null && _gameProgress.gameObject.activeSelf != bShow)
        {
            _gameProgress.gameObject.SetActive(bShow);
        }
    }

    /// <summary>
    /// Clears the blink flag, stops the blink coroutine and leaves the caret hidden while the field
    /// has focus.
    /// </summary>
    private void StopAllTimeCaret()
    {
        RemoveStat(QuizGameUIStat.CaretOn);

        if(_coCaretBlink != null)
        {
            StopCoroutine(_coCaretBlink);
        }

        ShowAllTimeCaret(false);
    }

    /// <summary>
    /// Restarts the blink from a known state: it stops any running blink, shows the caret and
    /// starts a new coroutine.
    /// </summary>
    private void StartAllTimeCaret()
    {
        RemoveStat(QuizGameUIStat.CaretOn);

        if(_coCaretBlink != null)
        {
            StopCoroutine(_coCaretBlink);
        }

        // StartCoroutine runs CaretBlink at once up to its first yield, and that first pass flips
        // the caret. So it starts hidden and first appears 0.5 seconds later.
        ShowAllTimeCaret(true);

        AddStat(QuizGameUIStat.CaretOn);
        // The handle is kept so that both the start and stop helpers can stop this coroutine.
        _coCaretBlink = StartCoroutine(CaretBlink());
    }

    /// <summary>
    /// Toggles the caret every half second while CaretOn is set. When the flag is cleared, the loop
    /// exits on its next wake.
    /// </summary>
    private IEnumerator CaretBlink()
    {
        while(IsStatOn(QuizGameUIStat.CaretOn))
        {
            ShowAllTimeCaret(!_gameAnswerCaret.activeSelf);
            yield return new WaitForSeconds(BLINK_INTERVAL);
        }

        yield break;
    }

    private void ShowBackBtn(bool bShow)
    {
        if(_resultBackto != null && _resultBackto.gameObject.activeSelf != bShow)
        {
            _resultBackto.gameObject.SetActive(bShow);
        }
    }
    // public
    public void Reset()
    {
        // Quiz Game
        _gainGolds = 0;

        // Clearing _status drops every flag at once, including Active, OnBack, CaretOn and
        // QuizResult, which also ends the blink and spin loops when they next check. _correctAns
        // is left for StartQuiz to clear.
        _status = QuizGameUIStat.None;
        _quizRoundNumber = 0;

        // Particle systems still running from a previous success are stopped.
        if(_particles != null)
        {
            for(int i = 0; i < _particles.Length; ++i)
            {
                if(_particles[i].isPlaying)
                {
                    _particles[i].Stop();
                }
            }
        }
    }

    /// <summary>
    /// Shows every quiz root and the gameplay UI, hides the result panel and background, and brings
    /// back the ad, currency and chat controls. It also clears OnBack so back presses work again.
    /// </summary>
    public void ActiveQuizGame()
    {
        if(_quizGameTopbar != null && !_quizGameTopbar.activeSelf)
        {
            _quizGameTopbar.SetActive(true);
        }

        if(_quizGameClientArea != null && !_quizGameClientArea.activeSelf)
        {
            _quizGameClientArea.SetActive(true);
        }

        if(_quizGameBottomBar != null && !_quizGameBottomBar.activeSelf)
        {
            _quizGameBottomBar.SetActive(true);
        }

        if(_quizGame != null && !_quizGame.activeSelf)
        {
            _quizGame.SetActive(true);
        }

        // The result panel and background are hidden before the gameplay UI is shown again.
        ShowResult(false);
        ShowResultBg(false);
        
        ShowAdvertisementArea(true);
        ShowGolds(true);
        ShowGems(true);
        ShowChatControl(true);

        ShowGameUi(true);

        // OnBack is cleared here so the next back press goes through.
        RemoveStat(QuizGameUIStat.OnBack);
        AddStat(QuizGameUIStat.Active);
    }

    /// <summary>
    /// Hides the quiz roots and clears the Active flag. The ad, currency and chat controls are not
    /// changed here.
    /// </summary>
    public void DeactiveQuizGame()
    {
        if(_quizGameTopbar != null && _quizGameTopbar.activeSelf)
        {
            _quizGameTopbar.SetActive(false);
        }

        if(_quizGameClientArea != null && _quizGameClientArea.activeSelf)
        {
            _quizGameClientArea.SetActive(false);
        }

        if(_quizGameBottomBar != null && _quizGameBottomBar.activeSelf)
        {
            _quizGameBottomBar.SetActive(false);
        }

        if(_quizGame != null && _quizGame.activeSelf)
        {
            _quizGame.SetActive(false);
        }

        // Only the Active flag is cleared; other flags stay as they are.
        RemoveStat(QuizGameUIStat.Active);
    }

    public bool IsActiveQuizGame()
    {
        return IsStatOn(QuizGameUIStat.Active);
    }

    /// <summary>
    /// Sets one alpha for the category, question and owner labels and all three progress parts, so
    /// the owner can fade them together. None of them is checked for null.
    /// </summary>
    public void SetClientAreaAlpha(float alpha)
    {
        _gameCategoryTxt.alpha = alpha;
        _gameQuestionTxt.alpha = alpha;
        _gameOwner.alpha = alpha;

        _gameProgress.alpha = alpha;
        _gameProgressTxt.alpha = alpha;
        _gameProgressBar.alpha = alpha;
    }

    /// <summary>
    /// Lines up UI widgets with anchor objects in the 3D scene using both cameras. The question
    /// panel and the answer panel are placed relative to the client area, and the category and
    /// owner labels relative to the question group.
    /// </summary>
    public void SetUIPosition(Camera mainCam, Camera uiCam)
    {
        GameObject quizRoot = GameObject.Find("Root/QuizScene");
        GameObject clientArea = GameObject.Find("UI Root/ClientArea");
        GameObject questionGroup = GameObject.Find("UI Root/ClientArea/QuizGame/Question");

        // mc position
        if (quizRoot != null && clientArea != null)
        {
            GameObject posMcSpeech = GameObject.Find("Root/QuizScene/QuizGame/MC/posSets/posMcSpeech");
            GameObject questionUi = GameObject.Find("UI Root/ClientArea/QuizGame/Question");
            if (posMcSpeech != null && questionUi != null)
            {
                // Puts the question panel at the MC's speech anchor.
                questionUi.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, questionUi, posMcSpeech, clientArea);
            }

            GameObject posMcCategory = GameObject.Find("Root/QuizScene/QuizGame/MC/posSets/posMcCategory");
            GameObject mcQuestion = GameObject.Find("UI Root/ClientArea/QuizGame/Question/category");
            
            if (posMcCategory != null && mcQuestion != null)
            {
                // The category label is placed inside the question group, so its position is
                // relative to that group.
                mcQuestion.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, mcQuestion, posMcCategory, questionGroup);
            }

            GameObject posMcOwner = GameObject.Find("Root/QuizScene/QuizGame/MC/posSets/posOwner");
            GameObject mcOwnder = GameObject.Find("UI Root/ClientArea/QuizGame/Question/owner");
            if (posMcOwner != null && mcOwnder != null)
            {
                mcOwnder.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, mcOwnder, posMcOwner, questionGroup);
            }

            // player position
            GameObject posPlayerAnswer = GameObject.Find("Root/QuizScene/QuizGame/Player/posSets/posPlayerSpeech");
            GameObject answerUi = GameObject.Find("UI Root/ClientArea/QuizGame/Answer");
            if (posPlayerAnswer != null && answerUi != null)
            {
                answerUi.transform.localPosition = Util.GetAppropriatePosition(mainCam, uiCam, answerUi, posPlayerAnswer, clientArea);

                // 해상도 스케일이 적용되어 있다면 ui는 스케일이 적용되어 있지 않아서 보정해줌
                if (_quizGameClientArea.transform.localScale.y < 1.0f)
                {
                    // For example, with a scale of 0.889, a y of -300 becomes -337.5.
                    Vector3 answerPos = answerUi.transform.localPosition;
                    answerPos.y = answerPos.y / _quizGameClientArea.transform.localScale.y;
                    answerUi.transform.localPosition = answerPos;
                }
            }
        }
    }

    /// <summary>
    /// Prepares a round. It clears the indices and EndRound, enables the input, restores the gold
    /// counter, destroys leftover coins, picks distinct random question indices, colours the
    /// background and category, sets the round number, re-skins both avatars and stores the
    /// question list. It must be called before StartQuiz.
    /// </summary>
    public void SetQuizGame(List<MsgQuizData> todayQuiz, int round, string cateName, string clrBg)
    {
        int cntQuestion = QUESTION_COUNT;
        int actualQuestion;

        // The list is cleared so indices from the previous round are not reused.
        _quizRoundIndice.Clear();
        RemoveStat(QuizGameUIStat.EndRound);

        // Re-enabled here as well as in SetQuestion, so a round starts with a usable field.
        _gameAnswerInput.enabled = true;

        // reset gold position
        _gold.transform.localPosition = _posGoldOrg.transform.localPosition;

        // delete gold
        for(int i = 0; i < _uiGolds.Length; ++i)
        {
            // A destroyed coin compares equal to null and is skipped.
            if(_uiGolds[i] != null)
            {
                Destroy(_uiGolds[i]);
            }
        }

        // The number of questions per round comes from a setting, with QUESTION_COUNT as the
        // default.
        MsgSetting qNumInRound = GameDataManager.GetSetting("quiz_number_in_round");
        actualQuestion = todayQuiz.Count;
        cntQuestion = qNumInRound != null ? qNumInRound.v_int : QUESTION_COUNT;
        // Draws indices until the round count or the list size is reached, dropping repeats. For
        // example, 25 questions with a setting of 10 give 10 distinct indices, and 6 questions
        // give all 6 in random order.
        while(_quizRoundIndice.Count < cntQuestion && _quizRoundIndice.Count < actualQuestion)
        {
            int random = UnityEngine.Random.Range(0, actualQuestion);

            // Repeats are rejected, so each question appears at most once in a round.
            if(_quizRoundIndice.FindIndex(x => x == random) < 0)
            {
                _quizRoundIndice.Add(random);
            }
        }

        if (_colorBg != null)
        {
            Color color = Color.black;
            // The colour string is parsed by ColorRef, and each 0–255 component is divided by 255
            // for Unity's 0–1 range. Alpha stays at 1, from Color.black.
            _colorBg.SetColorByDecimal(clrBg);

            // For example, a red component of 255 gives 1.0.
            color.r = _colorBg.GetRed() / 255f;
            color.g = _colorBg.GetGreen() / 255f;
            color.b = _colorBg.GetBlue() / 255f;

            if (_gameBgSprite != null)
            {
                _gameBgSprite.color = color;
            }

            if (_gameCategoryTxt != null)
            {
                _gameCategoryTxt.text = cateName;
                _gameCategoryTxt.color = color;
            }
        }

        // Stored for the stat bits and the chat message. A value of 0 or below disables both.
        _quizRoundNumber = round;
        _playerAvatar.ChangeAvatarInCollected(UserDataManager.instance.SelectedAvatar);
        _resultAvatar.ChangeAvatarInCollected(UserDataManager.instance.SelectedAvatar);

        // The player avatar is scaled to 1.4 for every round.
        _playerAvatar.gameObject.transform.localScale = new Vector3(1.4f, 1.4f, 1);

        // Stored last. SetQuestion reads this list through the indices chosen above.
        _todayQuiz = todayQuiz;
    }

    /// <summary>
    /// Starts a prepared round. It clears the correct-answer mask, shows position 0, marks
    /// participation for the round, starts the quiz music, makes the client area fully opaque and
    /// logs the start.
    /// </summary>
    public void StartQuiz()
    {
        // Clears the correct-answer bits from any earlier round.
        _correctAns = 0;

        // Set to -1 so an answer submitted before SetQuestion finishes is ignored by
        // OnSubmitAnswer.
        _idxCurrQuiz = -1;
        _idxCurrProc = 0;
        
        SetQuestion(_idxCurrProc);
        // Participation is recorded at the start, whether or not the round is finished.
        ModifyParticipateStatInUserData(_quizRoundNumber);

        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayBG(BG.BGM_QUIZ);
        }

        // Brings the question and progress widgets back to full opacity.
        SetClientAreaAlpha(1f);

        SSUnityGameWebLog.Log("quiz_start",
            "quiz_cate", _gameCategoryTxt.text
        );
    }

    /// <summary>
    /// Logs a quit with the number of questions reached and the number answered correctly. It
    /// changes no state.
    /// </summary>
    public void QuitQuiz()
    {
        int doCount;
        int flag;
        int correctCount = 0;

        for(int i = 0; i < QUESTION_COUNT; ++i)
        {
            flag = 1 << i;
            bool isCorrect = (_correctAns & flag) == flag ? true : false;
            if(isCorrect)
            {
                ++correctCount;
            }
        }

        // The position is 0-based, so quitting on the third question logs a count of 3.
        doCount = _idxCurrProc + 1;

        SSUnityGameWebLog.Log("quiz_quit",
            "quiz_cate", _gameCategoryTxt.text,
            "do_count", doCount.ToString(),
            "correct_count", correctCount.ToString()
        );
    }

    /// <summary>
    /// True from the end of the star tally until the next SetQuizGame.
    /// </summary>
    public bool IsEndRound()
    {
        return IsStatOn(QuizGameUIStat.EndRound);
    }

    /// <summary>
    /// Tells the owner whether a return to the quiz main screen is already under way.
    /// </summary>
    public bool IsOnBack()
    {
        return IsStatOn(QuizGameUIStat.OnBack);
    }

    /// <summary>
    /// Lets the owner block OnBtnBack from outside, for example during its own transition.
    /// </summary>
    public void SetOnBack()
    {
        AddStat(QuizGameUIStat.OnBack);
    }

    public void ResetOnBack()
    {
        RemoveStat(QuizGameUIStat.OnBack);
    }


    // status
    private bool IsStatOn(QuizGameUIStat checkStat)
    {
        // True if any of the given bits is set. With _status = Active | CaretOn (0x5), checking
        // Active | QuizResult gives true.
        return ((_status & checkStat) != 0) ? true : false;
    }

    /// <summary>
    /// True only if all of the given bits are set. The same example gives false, because QuizResult
    /// is clear.
    /// </summary>
    private bool IsStatMultiOn(QuizGameUIStat checkStat)
    {
        return ((_status & checkStat) == checkStat) ? true : false;
    }

    /// <summary>
    /// Setting a bit that is already set changes nothing.
    /// </summary>
    private void AddStat(QuizGameUIStat add)
    {
        _status |= add;
    }

    /// <summary>
    /// Clears only the given bits and leaves the others as they are.
    /// </summary>
    private void RemoveStat(QuizGameUIStat del)
    {
        _status &= ~(del);
    }

    private void ResetStat()
    {
        _status = QuizGameUIStat.None;
    }
}
