/*
 * Drives the player character of a vertical jumping game. Each frame, Update calls Movement, which
 * picks one motion mode: the normal jump curve, the jetpack phases, free fall, or the
 * squash-and-stretch bounce after landing. That mode writes an offset into _posMove, measured from
 * the position snapshot in _objectBase.Position. OnMoveJellyking then turns the offset into a
 * wrapped or clamped position, scrolls the map, runs hit tests and updates the score. Hits,
 * pickups, scrolling and damage reach the owner only through the OnJellykingActionCommand
 * delegate, as reused message objects tagged with an Action. State is split between the private
 * _status bits here and flags on UserDataManager.instance, and timed power-ups end themselves
 * through Invoke by method name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JellyBubble;

/// <summary>
/// Awake finds the body, its child parts and the scene's MainGameObject by name, so these names
/// must match the scene hierarchy. STAT_PLAYING, set by SetPlaying or OnResurrection, gates all
/// jump motion.
/// </summary>
public class Jellyking : MonoBehaviour
{
    /// <summary>
    /// Tag written into the act field of a reused message object before each
    /// OnJellykingActionCommand call. The listener uses it to tell which other fields matter:
    /// ScrollMap and ForwardJellyking use scrollVal (ScrollMap also moveVal), GainItem and
    /// HitGround use bo, and OnDamage carries the damage in scrollVal.
    /// </summary>
    public enum Action
    {
        ScrollMap,
        ForwardJellyking,
        TurnOver,
        Hittest,
        HittestSingle,
        HittestForMagnet,
        HitGround,
        GainItem,
        OnDamage,
        OnFever,
        RecallInit,
        OnGameOver,
        OnNinja,
        OffNinja,
    }

    /// <summary>
    /// Single callback signature for every message. The objects passed are fields of this class
    /// that are reused on every call, so a listener that keeps one sees it overwritten by the next
    /// call.
    /// </summary>
    public delegate void JellykingActionCommand(DelegateRef refData);

    /// <summary>
    /// Indexes into _jumpProperties behind the public Jump* properties. Count sizes that array, so
    /// new entries must go before it.
    /// </summary>
    private enum JumpProperty
    {
        Length,
        Duration,
        Scale,
        Distance,
        MagnetRadius,

        Count
    }

    private enum Costume {
        None,
        Ninja,
        Jetpack,

        Count
    }

    /// <summary>
    /// Slot numbers for both _jellyParts and _animators, and Count sizes both arrays. Awake fills
    /// only some slots: Body gets only an animator (the root object's own), Costume stays empty,
    /// and Eyes, EyeLeft and EyeRight get objects but no animator.
    /// </summary>
    private enum JellyPart
    {
        Body,
        Eye,
        Eyes,
        EyeLeft,
        EyeRight,
        Mouth,
        Costume,
        Effect,
        Effect_stack1,

        Count
    }

    /// <summary>
    /// Values written to the integer "status" parameter of the Eye animator. The animator receives
    /// the number, not the name, so reordering the members changes which animation state is chosen.
    /// </summary>
    private enum AnimationEye
    {
        Normal,
        Up,
        Close,
        Die,
        Yum,
        Damage,
        Fall,
    }

    /// <summary>
    /// Integer "status" values for the Mouth animator, used the same way as AnimationEye.
    /// </summary>
    private enum AnimationMouth
    {
        Normal,
        Smile,
        O,
        Grumpy,
        Yum,
        Damage,
    }

    /// <summary>
    /// Integer "status" values shared by the Body animator (Normal, Ninja, Jetpack, NinjaFadeout)
    /// and by the Effect and Effect_stack1 animators (Overwhelming and Magnet, with their fade-out
    /// states).
    /// </summary>
    private enum AnimationCostume
    {
        Normal,
        Ninja,
        Jetpack,
        Overwhelming,
        NinjaFadeout,
        OverwhelmingFadeout,
        Magnet,
        MagnetFadeout,
    }

    private enum JellyColor
    {
        Normal,
        Overwhelming,

        Count
    }

    private const float _NONPOWER_AREA = 0.7f;

    private const int _MAX_PET = 999;
    private const int _MAX_PET_TRAJ = 240;

    /// <summary>
    /// Seconds of warning state before a timed power-up ends; OnFadeoutGiant also uses it as the
    /// total blink time. A power-up whose duration leaves less than this before the warning goes
    /// straight to its fade-out handling.
    /// </summary>
    private const float _FADEOUT_DURATION = 2f;
    /// <summary>
    /// Used in two places: OnHitMap leaves the body sunk 0.05 units into a platform after snapping
    /// it up, and OnFadeoutGiant changes alpha by this step each frame.
    /// </summary>
    private const float _HIT_MAP_MARGINE = 0.05f;
    /// <summary>
    /// Share of an item's or enemy's bounding area that the overlap must exceed before OnHitItem or
    /// OnHitEnemy react. For example, a 1 by 1 object needs an overlap area above 0.125, so 0.4 by
    /// 0.4 (0.16) counts but 0.3 by 0.3 (0.09) does not.
    /// </summary>
    private const float _critHitRatio = 0.125f;

    // 내부 값...
    private float _jumpDuration;
    /// <summary>
    /// The underscore values are what the motion code actually uses for the current jump, while the
    /// Jump* properties hold the configured values. Boost, jetpack and item jumps overwrite
    /// _jumpScale and _jumpDuration directly, and OnNormalJump copies the configured ones back.
    /// _jumpLength is refreshed from JumpLength at the start of every jumping frame in Movement.
    /// </summary>
    private float _magnetRadius;
    private float _jumpScale = 1f;
    private float _jumpLength = 1f;

    /// <summary>
    /// Time.time stamps that anchor the interpolation curves. _tmStart marks the current jump or
    /// jetpack phase, _tmBounce the landing squash (zero means no bounce is running), and _tmReact
    /// the knock-back push.
    /// </summary>
    private float _tmStart;
    private float _tmBounce;
    private float _tmReact;

    /// <summary>
    /// Map distances compared with MapProp.RunningLine. The gain line is where the jetpack was
    /// picked up and the goal line is where the climb should end. ChangedStage restarts the jetpack
    /// while the goal still lies far enough ahead.
    /// </summary>
    private float _jetpackGainLine;
    private float _jetpackGoalLine;

    /// <summary>
    /// Face part offsets from the current avatar's shop entry, in hundredths of a unit. Every
    /// emotion change sets the part's local position to the offset times 0.01, so an offset of 12
    /// places the part 0.12 units from the body centre.
    /// </summary>
    private float _offsetxEye;
    private float _offsetyEye;
    private float _offsetxMouth;
    private float _offsetyMouth;

    // add. basement, stage
    private float _tmElapsedStage = 0f;

    // own
    private GameObject _mainObject;
    /// <summary>
    /// The character's own map object. Its Position is the snapshot that _posMove is added to, its
    /// BBox is the collision box, and its Children list holds the pets.
    /// </summary>
    private BaseObject _objectBase;
    private Constants _commonDef;

    // character
    private GameObject _jellyking;
    private GameObject[] _jellyParts;
    /// <summary>
    /// Scene object at Root/Pets. Pets are parented to it whenever they are not following a
    /// platform, and after the character dies.
    /// </summary>
    private GameObject _petRepo;

    private Animator[] _animators;

    private TrailRenderer _trailRenderer;

    // ref. main
    private MapProperty           _propMap;
    /// <summary>
    /// Visible area in world units. It sets the spawn height, the side wrap or clamp limits, the
    /// death line (its centre) and the game-over line (its bottom).
    /// </summary>
    private Rectanglef            _rectClient;
    private Dictionary<int, MapTerrain> _terrains;

    // movement
    private Vector3f _posMove;
    /// <summary>
    /// How much of _reactVec has already been added to _posMove. Only the difference from this
    /// value is applied each frame.
    /// </summary>
    private Vector3f _posPrevReact;
    /// <summary>
    /// Position at the end of the last OnMoveJellyking. IsHitJellykingBottomPart uses it as last
    /// frame's height.
    /// </summary>
    private Vector3f _posPrevMove;
    /// <summary>
    /// A y above zero means rising, below zero means falling, and exactly zero means holding at the
    /// peak. The x keeps the last horizontal input, negative for left and non-negative for right,
    /// and picks the direction of the death spin.
    /// </summary>
    private Vector3f _dirJellyking;

    /// <summary>
    /// Three scalar control values, (0, 1, 1) after Reset, that CalcFreeFallAmount hands to
    /// Util.EvaluateBezierPoint3.
    /// </summary>
    private Vector3f _ctrl_pts;

    /// <summary>
    /// _scaleOrg is the rest scale: the common map scale, or 2 while giant. _scaleTarget is the
    /// squashed scale of the current landing. The Obj pair plays the same role for the flower being
    /// pressed during a boost bounce.
    /// </summary>
    private Vector3f _scaleOrg;
    private Vector3f _scaleTarget;
    private Vector3f _scaleObjOrg;
    private Vector3f _scaleObjTarget;
    /// <summary>
    /// Knock-back vector built in OnReact from the edge tests. It is scaled by 0.75 there and then
    /// applied gradually by OnMoveJellyking.
    /// </summary>
    private Vector3f _reactVec;

    private Vector3f _tmpVec;

    // color
    private Color _orgColor = new Color(1f, 1f, 1f, 1f);

    // property
    private float[] _jumpProperties;

    // temp
    private Vector3f  _tmpPos;
    /// <summary>
    /// Scratch objects shared by many methods to avoid allocating every frame. Any call may
    /// overwrite them, so no method should expect a value in _tmpPos or _tmpSize to survive another
    /// call. OnBounceMotion's finishing branch relies on _tmpSize.y still holding what its own
    /// previous frame stored.
    /// </summary>
    private Vector3f  _tmpSize;
    private Rectanglef _tmpRect;
    private Rectanglef _tmpRectComp;
    private HMatrixf  _tmpHMat;

    /// <summary>
    /// Handle of the running scale tween. The tween nulls it when it ends, and Reset and
    /// OnResurrection stop it if it is set.
    /// </summary>
    private Coroutine _scaleTweenCoroutine;

    /// <summary>
    /// The flower being squashed during a boost bounce. It starts as an empty BaseObject whose
    /// Object is unset, so the pressure methods skip it until a flower is hit. It becomes null when
    /// the release finishes.
    /// </summary>
    private BaseObject _lastPressureObj;

    /// <summary>
    /// Reused message objects for the callback. _si carries scroll values and plain actions, _hoi
    /// carries an object that was hit, and _hi and _hmi are queries whose results the listener
    /// writes back.
    /// </summary>
    private ScrollInfo _si = new ScrollInfo();
    private HitObjectInfo _hoi = new HitObjectInfo();
    private HittestInfo _hi = new HittestInfo();
    private HittestMagnetInfo _hmi = new HittestMagnetInfo();

    /// <summary>
    /// Filled by the listener during a Hittest query with each hit object and its overlap area.
    /// </summary>
    private HitObject _tmpXObjsEx;

    /// <summary>
    /// Lent to the magnet query as its output list, and filled by OnHitItem with pickups whose type
    /// is from PotionSmall to Ninja for OnReact. Each user clears it when done, so it starts every
    /// query empty.
    /// </summary>
    private BetterList<BaseObject> _tmpObjs;

    // Pet
    private BaseObject _petBase;

    // for fit collider
    private Sprite _spriteNormal;
    /// <summary>
    /// _spriteNormal is the avatar sprite to return to after a costume. _prevSprite is the sprite
    /// shown when a costume swap began; Update compares against it to see when the animator has
    /// replaced the sprite.
    /// </summary>
    private Sprite _prevSprite;
    private SpriteRenderer _spriteRenderer;

    // callback
    public JellykingActionCommand OnJellykingActionCommand;

    public BaseObject Object
    {
        get { return _objectBase; }
    }

    public Rectanglef RectClient
    {
        get { return _rectClient; }
        set { _rectClient = value; }
    }

    public Dictionary<int, MapTerrain> Terrains
    {
        get { return _terrains; }
        set { _terrains = value; }
    }

    public MapProperty MapProp
    {
        get { return _propMap; }
        set { _propMap = value; }
    }

    /// <summary>
    /// Stored in _jumpProperties, so Awake must allocate that array before any of these setters
    /// run.
    /// </summary>
    public float JumpLength
    {
        get { return _jumpProperties[(int)JumpProperty.Length]; }
        set { _jumpProperties[(int)JumpProperty.Length] = value; }
    }

    public float JumpDuration
    {
        get { return _jumpProperties[(int)JumpProperty.Duration]; }
        set { _jumpProperties[(int)JumpProperty.Duration] = value; }
    }

    public float JumpScale
    {
        get { return _jumpProperties[(int)JumpProperty.Scale]; }
        set { _jumpProperties[(int)JumpProperty.Scale] = value; }
    }

    public float JumpDistance
    {
        get { return _jumpProperties[(int)JumpProperty.Distance]; }
        set { _jumpProperties[(int)JumpProperty.Distance] = value; }
    }

    public float MagnetRadius
    {
        get { return _jumpProperties[(int)JumpProperty.MagnetRadius]; }
        set { _jumpProperties[(int)JumpProperty.MagnetRadius] = value; }
    }

    /// <summary>
    /// Allocates every vector and scratch object and looks up the scene parts. It runs before
    /// Start, so nothing here can rely on Reset having run. Missing child parts only leave their
    /// slots null.
    /// </summary>
    private void Awake()
    {
        _objectBase = new BaseObject();
        _posMove = new Vector3f();
        _posPrevReact = new Vector3f();
        _posPrevMove = new Vector3f();
        _dirJellyking = new Vector3f();
        _scaleOrg = new Vector3f();
        _scaleTarget = new Vector3f();
        _scaleObjOrg = new Vector3f();
        _scaleObjTarget = new Vector3f();
        _reactVec = new Vector3f();
        _ctrl_pts = new Vector3f();
        _jellyParts = new GameObject[(int)JellyPart.Count];
        _animators = new Animator[(int)JellyPart.Count];
        _tmpPos = new Vector3f();
        _tmpSize = new Vector3f();
        _tmpVec = new Vector3f();
        _tmpRect = new Rectanglef();
        _tmpRectComp = new Rectanglef();
        _tmpHMat = new HMatrixf();
        _lastPressureObj = new BaseObject();
        _si = new ScrollInfo();
        _hoi = new HitObjectInfo();
        _hi = new HittestInfo();
        _hmi = new HittestMagnetInfo();
        _tmpXObjsEx = new HitObject();
        _tmpObjs = new BetterList<BaseObject>();

        _jumpProperties = new float[(int)JumpProperty.Count];

        // Looks up an object by this object's own name, so that name must be unique in the scene.
        // The child lookups below build paths from the same name, for example "<name>/Eyes/Left".
        _jellyking = GameObject.Find(this.gameObject.name);
        if (_jellyking != null)
        {
            _animators[(int)JellyPart.Body] = _jellyking.gameObject.GetComponent<Animator>();

            _jellyParts[(int)JellyPart.Effect] = GameObject.Find(string.Format("{0}/{1}", this.gameObject.name, "Effect"));
            if (_jellyParts[(int)JellyPart.Effect] != null)
            {
                _animators[(int)JellyPart.Effect] = _jellyParts[(int)JellyPart.Effect].gameObject.GetComponent<Animator>();
            }

            _jellyParts[(int)JellyPart.Effect_stack1] = GameObject.Find(string.Format("{0}/{1}", this.gameObject.name, "Effect_stack1"));
            if (_jellyParts[(int)JellyPart.Effect_stack1] != null)
            {
                _animators[(int)JellyPart.Effect_stack1] = _jellyParts[(int)JellyPart.Effect_stack1].gameObject.GetComponent<Animator>();
            }

            _jellyParts[(int)JellyPart.Eye] = GameObject.Find(string.Format("{0}/{1}", this.gameObject.name, "Eye"));
            if (_jellyParts[(int)JellyPart.Eye] != null)
            {
                _animators[(int)JellyPart.Eye] = _jellyParts[(int)JellyPart.Eye].gameObject.GetComponent<Animator>();
            }

            _jellyParts[(int)JellyPart.Mouth] = GameObject.Find(string.Format("{0}/{1}", this.gameObject.name, "Mouth"));
            if (_jellyParts[(int)JellyPart.Mouth] != null)
            {
                _animators[(int)JellyPart.Mouth] = _jellyParts[(int)JellyPart.Mouth].gameObject.GetComponent<Animator>();
            }

            _jellyParts[(int)JellyPart.Eyes] = GameObject.Find(string.Format("{0}/{1}", this.gameObject.name, "Eyes"));

            _jellyParts[(int)JellyPart.EyeLeft] = GameObject.Find(string.Format("{0}/{1}", this.gameObject.name, "Eyes/Left"));
            _jellyParts[(int)JellyPart.EyeRight] = GameObject.Find(string.Format("{0}/{1}", this.gameObject.name, "Eyes/Right"));
        }

        _spriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();

        _petRepo = GameObject.Find("Root/Pets");
        _trailRenderer = _jellyking.gameObject.GetComponent<TrailRenderer>();

        _mainObject = GameObject.Find("MainGameObject");
        if (_mainObject != null)
        {
            _commonDef = _mainObject.GetComponent<Constants>();
        }

        // property default value
        JumpLength = 0f;
        JumpDuration = 0f;
        JumpScale = 0f;
        JumpDistance = 0f;
        MagnetRadius = 0f;

        _scaleTweenCoroutine = null;

        // When game data is loaded but no avatar is chosen yet (uid 0), the default costume is
        // selected and recorded as collected. This lets the ChangeAvatarInCollected call inside
        // Reset find it.
        if (GameDataManager.instance.IsLoadGameData() && UserDataManager.instance.SelectedAvatar == 0)
        {
            Protocol.MsgShopCostume costume = GameDataManager.GetCostume("shop.costumenone");
            UserDataManager.instance.SelectedAvatar = costume.uid;
            UserDataManager.instance.CollectAvatar(costume, 0u);
            UserDataManager.instance.UpdateDeservedAvatar();
        }
    }

    // Use this for initialization
    void Start()
    {
        // Without the root body or MainGameObject nothing can move, so setup stops here. Reset
        // runs after every Awake, so it can read the Constants component found on MainGameObject.
        if (_mainObject == null || _jellyking == null)
        {
            throw new System.InvalidProgramException("Can't get primitive objects");
        }

        this.Reset();
    }

    private void StopJumpingTEST()
    {
        // test 코드입니다.
        UserDataManager.instance.AddStat(UserDataManager.UserStat.BubbleAll);

        // STAT_ON_BOOST이 꺼지면 아래것도 꺼지자...
        if (UserDataManager.instance.IsStatMultiOn(UserDataManager.UserStat.BubbleAll) && OnJellykingActionCommand != null)
        {
            _si.act = Action.OnFever;

            OnJellykingActionCommand(_si);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Movement();

        // sprite 교체가 있는 경우 collider도 갱신 시킨다.
        if (IsStatOn(STAT_FIT_COLLIDER) && _spriteRenderer != null)
        {
            // OnChangeSprite records the sprite at the moment a costume starts. Once the renderer
            // shows a different sprite, the collider is fitted to it and the flag is cleared, so
            // the refit happens once for each costume change.
            if (!_spriteRenderer.sprite.Equals(_prevSprite))
            {
                FitColliderSize();

                // sprite change가 flag가 off되는 경우 collider사이즈 갱신이 필요하므로 엉뚱한 곳에서 off되는 것을 방지
                RemoveStat(STAT_FIT_COLLIDER);
            }
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
    }

    // private function
    private void Movement()
    {
        // frame stop일 경우, 아무것도 하지 말자.
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseGame))
        {
            return;
        }

        // The first matching mode wins. NOJUMP only applies input movement; otherwise jetpack,
        // then free fall, then the normal jump while no bounce is running, then the landing
        // bounce. In the jetpack, free fall and normal modes, PauseJumping freezes the vertical
        // curve but OnMoveJellyking still runs. Horizontal input, wrapping, scrolling and hit
        // tests therefore continue.
        if (_dirJellyking != null && IsStatOn(STAT_PLAYING))
        {
            if (IsStatOn(STAT_JELLYKING_NOJUMP))
            {
                OnMoveJellyking();
            }
            else
            {
                _jumpLength = JumpLength;

                if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack))
                {
                    if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseJumping))
                    {
                        JetpackMotion();
                    }

                    OnMoveJellyking();
                }
                else if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.FreeFall))
                {
                    if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseJumping))
                    {
                        FreeFall();
                    }

                    OnMoveJellyking();
                }
                else if (!IsStatOn(STAT_ON_BOUNCE))
                {
                    if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseJumping))
                    {
                        NormalJump();
                    }

                    OnMoveJellyking();
                }
                else
                {
                    // Boost landings use the longer elastic delay (0.3 s default) and normal
                    // landings 0.12 s. The release half runs at 40% of that, so a normal release
                    // takes 0.12 * 0.4 = 0.048 s.
                    float elasticDelay;
                    if (IsStatOn(STAT_ON_BOOST))
                    {
                        elasticDelay = _commonDef != null ? _commonDef.charConfig._boostJumpDelay : 0.3f;
                    }
                    else
                    {
                        elasticDelay = _commonDef != null ? _commonDef.charConfig._normalJumpDelay : 0.12f;
                    }

                    // The squash phase presses the character and, during a boost, the flower under
                    // it. The release phase restores both, and ReleaseBouncePressure starts the
                    // next upward jump when it finishes.
                    if (IsStatOn(STAT_BOUNCE_PRESSURE))
                    {
                        if (IsStatOn(STAT_ON_BOOST))
                        {
                            OnObjectPressure(elasticDelay);
                        }

                        OnBounceMotion(elasticDelay);
                    }
                    else
                    {
                        if (IsStatOn(STAT_ON_BOOST))
                        {
                            ReleaseObjectPressure(elasticDelay * 0.4f);
                        }

                        ReleaseBouncePressure(elasticDelay * 0.4f);
                    }
                }
            }
        }
        else
        {
            // While not playing, _tmStart keeps tracking the clock, so the first jump curve starts
            // at zero when play begins.
            _tmStart = Time.time;
        }

        // During a stage change this relaunches the character upward every frame unless a boost is
        // climbing or jumping is paused. ForceGoingUp restarts the jump timer and clears the
        // offset each time it runs.
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.StageChanging) && !IsStatOn(STAT_BOOST_FIRE) && !UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseJumping))
        {
            // 지형 변경시에 강제 점프되는 부분이 모두 boost인 것은 아님.
            ForceGoingUp();
        }
    }

    /// <summary>
    /// Three-phase climb driven by UserDataManager flags: acceleration, then a uniform climb until
    /// the map has run far enough, then deceleration and the turn to falling. Each timed phase
    /// lasts a third of _jumpDuration, for example 1 s with the 3 s default that OnJetpack sets.
    /// </summary>
    private void JetpackMotion()
    {
        double amount;
        float duration = _jumpDuration / 3f;
        float value;

        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpackDeaccel))         // decceleration
        {
            amount = Util.GetInterpRatio(_tmStart, duration, false);
            value = (float) amount;
            _posMove.y = value * _jumpLength * _jumpScale;

            // 소멸 애니메이션 순간 중복 발생을 피하기 위해 조금 일찍 제거
            if (amount > 0.7f && UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack))
            {
                StopJetpack();
            }

            // When deceleration ends, the normal jump values return, the jetpack and long-jump
            // flags are cleared, and OnTurnOver starts the fall from the current point.
            if (amount >= 1)
            {
                RemoveAllJetPackStat();

                StopItemJump();
                OnTurnOver();
            }
        }
        else if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpackUniMotion))     // uniform
        {
            float line = _jetpackGoalLine - (_jumpLength * _jumpScale);

            // JumpDistanceReduceRate
            amount = CalcFreeFallAmount(duration);
            value = (float) (amount);
            // This phase adds a fixed step each frame instead of setting the height from the
            // timer, so the climb speed follows the frame rate.
            _posMove.y += value * _jumpLength * _jumpScale;

            if (MapProp.RunningLine >= line)
            {
                DeaccelJetpack();
            }
        }
        else if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpackAccel))     // acceleration
        {
            amount = Util.GetInterpRatio(_tmStart, duration, true);
            value = amount > -1 ? (float) (1 + amount) : 1;

            _posMove.y = value * _jumpLength * _jumpScale;

            if (value >= 1)
            {
                UniformMotionJetpack();
            }
        }
    }

    /// <summary>
    /// Adds one downward free-fall step to the offset each frame. There is no timer, so the fall
    /// continues until something removes the FreeFall flag or the game ends.
    /// </summary>
    private void FreeFall()
    {
        double alpha = CalcFreeFallAmount(_jumpDuration);
        _posMove.y += (float) (alpha * _jumpLength * _jumpScale * -1);
    }

    /// <summary>
    /// Maps the jump timer to a height. The direction's sign decides whether Util.GetInterpRatio is
    /// asked for the rising or the falling form. The branches treat 0 to 1 as rising, 0 to -1 as
    /// falling, and values at or beyond either end as finished.
    /// </summary>
    private void NormalJump()
    {
        double writhingVal;
        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
        float stayDuration = _commonDef != null ? _commonDef.charConfig._fallLatencyOnPeak : 0;

        bool isNegativeDir = _dirJellyking.y < -epsilon ? true : false;
        writhingVal = Util.GetInterpRatio(_tmStart, _jumpDuration, isNegativeDir);

        // At the top, item and boost jumps end, the configured scale and duration return, and the
        // height is pinned to a full jump. The character then either holds at the peak for the
        // configured latency (direction y set to 0) or turns to fall at once. While holding, y is
        // 0, so both y > epsilon tests fail and neither action repeats.
        if (writhingVal >= 1)
        {
            StopItemJump();
            StopBoost();

            OnNormalJump();

            _posMove.y = _jumpLength * _jumpScale;

            if (stayDuration > epsilon && _dirJellyking.y > epsilon)
            {
                StartToStayOnPeak(stayDuration);
            }
            else if (_dirJellyking.y > epsilon)
            {
                OnTurnOver();
            }
        }
        else if (writhingVal <= -1)
        {
            double alpha = CalcFreeFallAmount(_jumpDuration);
            _posMove.y += (float) (alpha * _jumpLength * _jumpScale * -1);
        }
        else if (writhingVal > 0 && writhingVal < 1)
        {
            _posMove.y = (float) (writhingVal * _jumpLength * _jumpScale);

            // A boost starts to decelerate once 70% of its rise is done. This swaps BOOST_FIRE for
            // BOOST_DEACCEL and restores the normal face.
            if (writhingVal > 0.7 && IsStatOn(STAT_BOOST_FIRE))
            {
                DeaccelBoost();
            }
        }
        else if (writhingVal < 0 && writhingVal > -1)
        {
            // Falling phase: writhingVal goes from -1 toward 0, so (1 + writhingVal) grows the
            // downward offset from zero toward a full jump.
            _posMove.y = (float) ((1 + writhingVal) * _jumpLength * _jumpScale * -1);
        }
        else
        {
            // A ratio of exactly 0, such as the first frame of a curve, leaves no vertical offset.
            _posMove.y = 0;
        }
    }

    /// <summary>
    /// Returns the character to its start state. It stops running coroutines, places the body on
    /// the bottom of the client area, and restores parts, pets, status bits, UserDataManager state,
    /// avatar and costume. It then sets jump defaults of length 4, duration 0.43 and scale 1.
    /// UserDataManager.instance.Reset runs before the avatar change, so the avatar is read from the
    /// state after that reset.
    /// </summary>
    public void Reset()
    {
        float scale = _commonDef != null ? _commonDef.mapConfig._commonScale : 1.0f;

        // StopCoroutine with a name stops only coroutines started with that name, which matches
        // the StartCoroutine(string) calls used for these two.
        StopCoroutine("StartJellykingRotate");
        StopCoroutine("StartPetFollow");
        if (_scaleTweenCoroutine != null)
        {
            StopCoroutine(_scaleTweenCoroutine);
        }

        _scaleOrg.Set(scale, scale, 1f);
        _scaleObjOrg.Set(scale, scale, 1f);

        if (_jellyking != null)
        {
            // reposition
            if (RectClient != null)
            {
                // The centre is placed half the renderer height above the bottom edge, so the
                // sprite's base rests on that edge.
                _tmpPos.Set(0f, RectClient.Bottom() + (_jellyking.GetComponent<Renderer>().bounds.size.y / 2f), 0f);
                _jellyking.transform.localPosition = _tmpPos.Vec;
            }

            RevertColorNormal();

            _jellyking.transform.localScale = _scaleOrg.Vec;
            _jellyking.transform.localRotation = Quaternion.identity;
            if (_objectBase != null)
            {
                _objectBase.Object = this.gameObject;
                _objectBase.Position.Set(_jellyking.transform.position);
                _objectBase.BBox.Set(_jellyking.GetComponent<Renderer>().bounds.min, _jellyking.GetComponent<Renderer>().bounds.max);
                _objectBase.Layer = LayerMask.NameToLayer("Jellyking");
            }

            if (_jellyParts != null)
            {
                if (_jellyParts[(int)JellyPart.Effect] != null)
                {
                    _jellyParts[(int)JellyPart.Effect].GetComponent<Renderer>().enabled = false;
                }

                if (_jellyParts[(int)JellyPart.Eye] != null)
                {
                    _jellyParts[(int)JellyPart.Eye].SetActive(true);
                }

                if (_jellyParts[(int)JellyPart.Mouth] != null)
                {
                    _jellyParts[(int)JellyPart.Mouth].SetActive(true);
                }

                if (_jellyParts[(int)JellyPart.Eyes] != null)
                {
                    _jellyParts[(int)JellyPart.Eyes].SetActive(false);
                }
            }

            RevertEmotion();
            RevertTrail();

            _offsetyEye = 0;
            _offsetyMouth = 0;

            _spriteNormal = null;
            _prevSprite = null;
        }

        ResetPet();
        ResetStat();

        // collection avatar and costume
        UserDataManager.instance.UpdateDeservedAvatar();

        // jellyking status reset...
        UserDataManager.instance.Reset();
        ChangeAvatarInCollected(UserDataManager.instance.SelectedAvatar);
        OnRevertCostume();

        _posMove.Set(0f, 0f, 0f);
        _reactVec.Set(0f, 0f, 0f);

        _tmStart = 0f;
        _tmBounce = 0f;
        _tmReact = 0f;
        _tmElapsedStage = 0f;

        _jetpackGainLine = 0f;
        _jetpackGoalLine = 0f;

        // Starts in the rising direction. The curve control values (0, 1, 1) are what
        // CalcFreeFallAmount evaluates.
        _dirJellyking.Set(0f, 1f, 0f);
        _ctrl_pts.Set(0f, 1f, 1f);

        JumpLength = 4f;
        JumpDuration = 0.43f;
        JumpScale = 1f;

        _jumpDuration = JumpDuration;
        _jumpScale = JumpScale;
        _magnetRadius = MagnetRadius;
    }

    /// <summary>
    /// Moves the offset left by moveAmount unless OnFreezing is on (set by a sideways knock-back),
    /// and always records the direction as non-positive, so both 0.2 and -0.2 store -0.2. Input is
    /// ignored while not playing or while Transparency is on, which is set when the character is
    /// forced to fall.
    /// </summary>
    public void OnLeft(float moveAmount)
    {
        // frame stop일 경우, 아무것도 하지 말자.
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseGame))
        {
            return;
        }

        if (IsStatOn(STAT_PLAYING) && !UserDataManager.instance.IsStatOn(UserDataManager.UserStat.Transparency))
        {
            if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnFreezing))
            {
                _posMove.x -= moveAmount;
            }

            _dirJellyking.x = moveAmount > 0 ? -moveAmount : moveAmount;
        }
    }

    /// <summary>
    /// Mirror of OnLeft: the offset moves right and the stored x is the absolute value of
    /// moveAmount.
    /// </summary>
    public void OnRight(float moveAmount)
    {
        // frame stop일 경우, 아무것도 하지 말자.
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseGame))
        {
            return;
        }

        if (IsStatOn(STAT_PLAYING) && !UserDataManager.instance.IsStatOn(UserDataManager.UserStat.Transparency))
        {
            if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnFreezing))
            {
                _posMove.x += moveAmount;
            }

            _dirJellyking.x = moveAmount > 0 ? moveAmount : -moveAmount;
        }
    }

    /// <summary>
    /// Snapshots the current world position as the base that _posMove is added to. Callers then
    /// clear _posMove, so the next curve is measured from this point.
    /// </summary>
    public void OnMove()
    {
        _objectBase.Position.Set(_jellyking.transform.position);
    }

    /// <summary>
    /// Forced fall with Transparency, which also switches off hit tests in OnMoveJellyking and
    /// horizontal input, so nothing can stop the drop.
    /// </summary>
    public void StartForceToFall()
    {
        if (IsStatOn(STAT_PLAYING))
        {
            if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.Transparency))
            {
                UserDataManager.instance.AddStat(UserDataManager.UserStat.Transparency);
            }

            StartFreeFall();
        }
    }

    /// <summary>
    /// Each gain method checks its own item type and returns false for any other type. Gold pays
    /// its reward, then relaunches the character with a long item jump unless a jetpack or boost
    /// already carries it up. It returns false if the reward cannot be read.
    /// </summary>
    public bool OnGainGold(MapItem mi)
    {
        if (mi != null && mi.Type == BaseObject.ObjectType.Gold)
        {
            uint revenue = 0;

            if (mi.GetReward(ref revenue))
            {
                UserDataManager.instance.GainGold(revenue);

                if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack) && !IsStatOn(STAT_BOOST_FIRE))
                {
                    ForceGoingUp();
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Heals by the reward and caps at MaxHP, so HP 90 plus 20 with a maximum of 100 ends at 100.
    /// The epsilon test keeps tiny rounding excess from counting as overflow. The character
    /// relaunches upward unless a jetpack, fever or boost is active.
    /// </summary>
    public bool OnGainPotion(MapItem mi)
    {
        if (mi != null && mi.Type == BaseObject.ObjectType.PotionSmall)
        {
            float revenue = 0f;
            float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

            if (mi.GetReward(ref revenue))
            {
                UserDataManager.instance.HP += revenue;
                if ((UserDataManager.instance.HP - UserDataManager.instance.MaxHP) > epsilon)
                {
                    UserDataManager.instance.HP = UserDataManager.instance.MaxHP;
                }

                if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack) && !UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnFever) && !IsStatOn(STAT_BOOST_FIRE))
                {
                    ForceGoingUp();
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// An empty-jump bubble ends any jetpack and always relaunches upward with a surprised face.
    /// </summary>
    public bool OnGainJump(MapItem mi)
    {
        if (mi != null && mi.Type == BaseObject.ObjectType.EmptyJump)
        {
            StopJetpack();

            ChangeEmotionUp();
            ForceGoingUp();

            return true;
        }

        return false;
    }

	/// <summary>
	/// Returns true only when this bubble's bit was not held yet. A repeat bubble still relaunches
	/// the character but reports false. When the bits in BubbleAll are all set, OnFever is sent to
	/// the listener.
	/// </summary>
	public bool OnGainBubble(MapItem mi)
    {
        if (mi != null && mi.Type >= BaseObject.ObjectType.Bubble_J && mi.Type <= BaseObject.ObjectType.Bubble_Y)
        {
            int bubbleStat = STAT_BOOST_FIRE;
            int offsetIndex = (int)mi.Type - (int)BaseObject.ObjectType.Bubble_J;

            // Bubble colours map to consecutive stat bits starting at STAT_BOOST_FIRE. Bubble_J
            // keeps the base bit, and each later bubble type shifts it one bit further left. This
            // relies on the bubble enum values being contiguous and on the shifted bits matching
            // UserDataManager.UserStat values.
            bubbleStat <<= offsetIndex;

            if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack) && !UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnFever) && !IsStatOn(STAT_BOOST_FIRE))
            {
			    ForceGoingUp();
            }

            // For example, the third bubble type in the range gives 0x100 << 2 = 0x400 as its stat
            // bit.
            if (!UserDataManager.instance.IsStatOn((UserDataManager.UserStat)bubbleStat))
            {
                UserDataManager.instance.AddStat((UserDataManager.UserStat)bubbleStat);

                // STAT_ON_BOOST이 꺼지면 아래것도 꺼지자...
                if (UserDataManager.instance.IsStatMultiOn(UserDataManager.UserStat.BubbleAll) && OnJellykingActionCommand != null)
                {
                    _si.act = Action.OnFever;

                    OnJellykingActionCommand(_si);
                }

                 return true;
            }
        }

        return false;
    }

	/// <summary>
	/// The boost item is consumed (returns true) even when a jetpack, fever or active boost stops
	/// it from taking effect. Otherwise OnTurnOver(false) starts a rise from the current point and
	/// OnBoost applies the boost scale and duration.
	/// </summary>
	public bool OnGainBoost(MapItem mi)
    {
        if (mi != null && mi.Type == BaseObject.ObjectType.Boost)
        {
            if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack) && !UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnFever) && !IsStatOn(STAT_BOOST_FIRE))
            {
                OnTurnOver(false);
                OnBoost();

				UserDataManager.instance.GainedBerryCount ++;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// While a start item is running and ninja is already on, the pickup is refused with false, so
    /// the start item's timer is not replaced. A failed reward read becomes -1, which OnNinja turns
    /// into the configured duration.
    /// </summary>
    public bool OnGainNinja(MapItem mi)
    {
        if (mi != null && mi.Type == BaseObject.ObjectType.Ninja)
        {
            float duration = -1f;

            if (IsStatOn(STAT_PERFORM_STARTITEM) && UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnNinja))
            {
                return false;
            }

            if (!mi.GetReward(ref duration))
            {
                duration = -1f;
            }

            OnNinja(duration);

            UserDataManager.instance.GainedNinjaCount ++;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Same guard and fallback as OnGainNinja, for the overwhelming power-up.
    /// </summary>
    public bool OnGainOverwhelming(MapItem mi)
    {
        if (mi != null && mi.Type == BaseObject.ObjectType.Overwhelming)
        {
            float duration = -1f;

            if (IsStatOn(STAT_PERFORM_STARTITEM) && UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnOverwhelming))
            {
                return false;
            }

            if (!mi.GetReward(ref duration))
            {
                duration = -1f;
            }

            OnOverwhelming(duration);

            UserDataManager.instance.GainedOverwhelmingCount ++;

            return true;
        }

        return false;
    }

    public bool OnGainJetpack(MapItem mi)
    {
        if (mi != null && mi.Type == BaseObject.ObjectType.Jetpack)
        {
            float line = 50f;

            if (!mi.GetReward(ref line))
            {
                line = 50f;
            }

            // 비행 중일 경우 착지 위치 연장
            if (UserDataManager.instance.IsStatOn((UserDataManager.UserStat.OnJetpack)))
            {
                if (_jetpackGoalLine < MapProp.RunningLine + line)
                {
                    _jetpackGoalLine = MapProp.RunningLine + line;
                }
            }
            else
            {
                _jetpackGainLine = MapProp.RunningLine;
                _jetpackGoalLine = _jetpackGainLine + line;

                OnJetpack();
            }

            UserDataManager.instance.GainedJetpackCount ++;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Giant has no start-item guard; a repeat pickup restarts its timers and tween.
    /// </summary>
    public bool OnGainGiant(MapItem mi)
    {
        if (mi != null && mi.Type == BaseObject.ObjectType.Giant)
        {
            float duration = -1f;

            if (!mi.GetReward(ref duration))
            {
                duration = -1f;
            }

            OnGiant(duration);

            return true;
        }

        return false;
    }

    /// <summary>
    /// The guard tests this class's own STAT_MAGNET bit, since magnet state is not kept in
    /// UserDataManager.
    /// </summary>
    public bool OnGainMagnet(MapItem mi)
    {
        if (mi != null && mi.Type == BaseObject.ObjectType.Magnet)
        {
            float duration = -1f;

            if (IsStatOn(STAT_PERFORM_STARTITEM) && IsStatOn(STAT_MAGNET))
            {
                return false;
            }

            if (!mi.GetReward(ref duration))
            {
                duration = -1f;
            }

            OnMagnet(duration);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Subtracts the damage and returns true while more than epsilon HP remain. At zero or below,
    /// HP is clamped to 0, the character turns to fall, and it is forced into free fall.
    /// </summary>
    public bool OnDamage(float damage)
    {
        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
        UserDataManager.instance.HP -= damage;
        if (UserDataManager.instance.HP > epsilon)
        {
            return true;
        }
        else
        {
            UserDataManager.instance.HP = 0f;
            OnTurnOver();

            // 바로 추락
            StartForceToFall();

            return false;
        }
    }

    public void OnFever()
    {
        UserDataManager.instance.AddStat(UserDataManager.UserStat.OnFever);
    }

    /// <summary>
    /// Clearing fever also clears every collected bubble bit, so a new set must be gathered for the
    /// next fever.
    /// </summary>
    public void StopFever()
    {
        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.OnFever);
        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.BubbleAll);
    }

    // =================================================================================================
    // Immune damage
    // =================================================================================================
    public void StartImmuneDamage()
    {
        // Invulnerability after a hit lasts the time_immune_damage setting, or 1.5 s if it is
        // absent. With 1.5 s, remainTime is -0.5, below the 2 s fade length, so the warning look
        // starts at once. Only durations of 4 s or more get a steady phase first.
        Protocol.MsgSetting immuneDamageSetting = GameDataManager.GetSetting("time_immune_damage");
        float duration = immuneDamageSetting != null ? immuneDamageSetting.v_float : 1.5f;
        float remainTime = duration - _FADEOUT_DURATION;

        if (remainTime < _FADEOUT_DURATION)
        {
            FadeoutImmuneDamage();
        }
        else
        {
            this.CancelInvoke("FadeoutImmuneDamage");
            this.Invoke("FadeoutImmuneDamage", remainTime);
        }

        UserDataManager.instance.AddStat(UserDataManager.UserStat.ImmuneDamage);
        this.CancelInvoke("StoppingImmuneDamage");
        this.Invoke("StoppingImmuneDamage", duration);

        OnChangeCostume();
    }

    /// <summary>
    /// Shows the damage face for 0.5 s. Cancelling first means a repeated hit restarts the half
    /// second instead of stacking timers.
    /// </summary>
    public void StartDamageEmotion()
    {
        this.CancelInvoke("StoppingDamageEmotion");
        this.Invoke("StoppingDamageEmotion", 0.5f);

        ChangeEmotionDamage();
    }

    public void JellykingBounce()
    {
        OnBounce();
    }

    // fever종료시 STAT_ON_BOOST flag값이 off되면서 기본 jumpDuration 값으로 refresh되므로, Now 붙은 함수를 통해서 duration 값을 갱신해 줌.
    // flag값이 off가 되지 않을 경우, 갱신해 줄 필요 없음.
    public void OnUpdateJumpDurationNow(float duration)
    {
        // Keeps the same fraction of the jump done while changing its length. For example, 0.2 s
        // into a 0.43 s jump is a ratio of about 0.465; with a new duration of 0.86, _tmStart
        // moves to 0.4 s ago, so the height does not jump.
        float ratio = Time.time - _tmStart;
        ratio /= _jumpDuration;

        JumpDuration = duration;
        _jumpDuration = duration;

        _tmStart = Time.time - (ratio * duration);
    }

    /// <summary>
    /// The given position is treated as the bottom of the character: half the renderer height is
    /// added before moving, and the base snapshot is refreshed.
    /// </summary>
    public void Reposition(Vector3f position)
    {
        _tmpPos.Set(position.Vec);
        _tmpPos.y += (_jellyking.GetComponent<Renderer>().bounds.size.y / 2f);
        _jellyking.transform.position = _tmpPos.Vec;

        OnMove();
    }

    /// <summary>
    /// With STAT_NO_HIT_ITEM set, HittestNormal skips every hit query. Only ResetStat, called from
    /// Reset and OnResurrection, clears it.
    /// </summary>
    public void JellykingNohitItem()
    {
        AddStat(STAT_NO_HIT_ITEM);
    }

    // transform
    public void JellykingEmotionYum()
    {
        ChangeEmotionYum();
    }

    public void JellykingEmotionNormal()
    {
        RevertEmotion();
    }

    public void JellykingEmotionDamage()
    {
        ChangeEmotionDamage();
    }

    public void JellykingPuaseJump()
    {
        UserDataManager.instance.AddStat(UserDataManager.UserStat.PauseJumping);
    }

    public void JellykingDismissPuaseJump()
    {
        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.PauseJumping);
    }

    // basement, stage
    public void OnStageChanging()
    {
        // Entering a stage change ends all movement power-ups, shows the yum face and turns the
        // trail on. While StageChanging is set, Movement keeps relaunching upward, and OnBoost and
        // DeaccelBoost leave the face alone.
        UserDataManager.instance.AddStat(UserDataManager.UserStat.StageChanging);

        // for stage end
        RemoveAllJetPackStat();
        StopOverwhelming();
        StopBoost();
        StopNinja();

        OnRevertCostume();      // revert intermidate image
        RevertEmotion();
        JellykingEmotionYum();
        SetTrail();
    }

    public void ChangedStage()
    {
        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.StageChanging);

        // for stage start
        if (IsStatOn(STAT_BOOST_FIRE))
        {
            ChangeEmotionUp();
        }
        else
        {
            JellykingEmotionNormal();
        }

        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

        // best record
        if (_tmElapsedStage > epsilon)
        {
            // _tmElapsedStage holds the stage start time, so starting at 100 s and changing at 160
            // s gives 60 s. That is stored as best if no record exists (a negative value) or if it
            // is faster. The current time then becomes the next stage's start.
            _tmElapsedStage = Time.time - _tmElapsedStage;
            if ((UserDataManager.instance.BestRecordSec < -epsilon) || (_tmElapsedStage < UserDataManager.instance.BestRecordSec))
            {
                UserDataManager.instance.BestRecordSec = _tmElapsedStage;
            }

            _tmElapsedStage = Time.time;
        }

        if (UserDataManager.instance.MaxStage < UserDataManager.instance.CurrentStage)
        {
            UserDataManager.instance.MaxStage = UserDataManager.instance.CurrentStage;
        }

        // StartItem 처리. 발동가능한 부분이 단일 시점에 있어야 함.

        // jet pack
        float jetpackGoalLine = _jetpackGoalLine - (_jumpLength * _jumpScale * 2f);
        // A jetpack whose goal is still more than two jump heights ahead resumes after the change.
        // For example, goal 150 with length 5 and scale 3 needs RunningLine below 120. If a goal
        // was set but no longer has room, only the start-item mark is cleared.
        if (jetpackGoalLine > MapProp.RunningLine)
        {
            OnJetpack();

            if (SoundManager.instance != null)
            {
                SoundManager.instance.PlayFx(FX.TakeRocket, true);
            }
        }
        else if (jetpackGoalLine > epsilon)
        {
            if (IsStatOn(STAT_PERFORM_STARTITEM))
            {
                RemoveStat(STAT_PERFORM_STARTITEM);
            }
        }
    }

    /// <summary>
    /// Only sets a flag. The recall is requested from the listener at the next OnTurnOver or
    /// ForceGoingUp, and OnRecallInit clears it.
    /// </summary>
    public void ReserveRecallInit()
    {
        if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.RecallInit))
        {
            UserDataManager.instance.AddStat(UserDataManager.UserStat.RecallInit);
        }
    }

    /// <summary>
    /// Shifts the body and every pet vertically by translate.y, keeps x, refreshes the base
    /// snapshot and turns the trail off. Children are cast to Pet here, so only pets may be added
    /// to that list.
    /// </summary>
    public void OnRecallInit(Vector3f translate)
    {
        _tmpPos.Set
        (
            _jellyking.transform.position.x,
            translate.Vec.y + _jellyking.transform.position.y,
            0f
        );

        _jellyking.transform.position = _tmpPos.Vec;
        OnMove();

        RevertTrail();

        foreach (BaseObject bo in _objectBase.Children)
        {
            Pet pet = (Pet)bo;

            pet.RecallInit(translate);
        }

        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.RecallInit);
    }

    /// <summary>
    /// Maps each pet bubble to its pet type and takes a pooled instance, up to _MAX_PET. A new pet
    /// is given the last platform landed on (_petBase) as its parent reference. GainedPetCount
    /// grows on every call, including when the limit or a null fetch adds no pet.
    /// </summary>
    public void AddPet(MapItem mi)
    {
        if (_objectBase.Children.size < _MAX_PET)
        {
            BaseObject.ObjectType type = BaseObject.ObjectType.None;

            if (mi.Type == BaseObject.ObjectType.Bubble_Pet1)
            {
                type = BaseObject.ObjectType.Pet1;
            }
            else if (mi.Type == BaseObject.ObjectType.Bubble_Pet2)
            {
                type = BaseObject.ObjectType.Pet2;
            }
            else if (mi.Type == BaseObject.ObjectType.Bubble_Pet3)
            {
                type = BaseObject.ObjectType.Pet3;
            }
            else if (mi.Type == BaseObject.ObjectType.Bubble_Pet4)
            {
                type = BaseObject.ObjectType.Pet4;
            }
            else if (mi.Type == BaseObject.ObjectType.Bubble_Pet5)
            {
                type = BaseObject.ObjectType.Pet5;
            }
            else if (mi.Type == BaseObject.ObjectType.Bubble_Pet6)
            {
                type = BaseObject.ObjectType.Pet6;
            }
            else if (mi.Type == BaseObject.ObjectType.Bubble_Pet7)
            {
                type = BaseObject.ObjectType.Pet7;
            }
            else if (mi.Type == BaseObject.ObjectType.Bubble_Pet8)
            {
                type = BaseObject.ObjectType.Pet8;
            }
            else if (mi.Type == BaseObject.ObjectType.Bubble_Pet9)
            {
                type = BaseObject.ObjectType.Pet9;
            }
            else if (mi.Type == BaseObject.ObjectType.Bubble_Pet10)
            {
                type = BaseObject.ObjectType.Pet10;
            }

            Pet newPet = (Pet)GameDataManager.instance.FetchObject(type);

            if (newPet != null)
            {
                BaseObject parent = null;

                parent = _petBase;

                newPet.Object.transform.parent = _petRepo.transform;
                newPet.Set(type, _jellyking.transform.position, RectClient, parent, this._objectBase);
                _objectBase.Children.Add(newPet);

                // When a pet reports it lost its parent, it is put back under the pets root if it
                // is not already there.
                newPet.OnPetActionCommand = (Pet.Action act, Pet ownSelf) =>
                {
                    if (act == Pet.Action.LostParent)
                    {
                        if (ownSelf.Object.transform.parent != _petRepo.transform)
                        {
                            ownSelf.Object.transform.parent = _petRepo.transform;
                        }
                    }
                };
            }
        }

        UserDataManager.instance.GainedPetCount ++;
    }

    /// <summary>
    /// Loads the avatar sprite from Resources at "Char/Avatar/&lt;imageName without .png&gt;",
    /// moves the face parts to the entry's offsets and refits the collider. It returns false only
    /// when the entry is null or there is no SpriteRenderer.
    /// </summary>
    private bool ChangeAvatar(Protocol.MsgShopCostume msc)
    {
        if (msc != null)
        {
            string n = msc.imageName.Replace(".png", string.Empty);
            string path = string.Format("Char/Avatar/{0}", n);
            Bounds bound;

            if (_spriteRenderer != null)
            {
                bound = _spriteRenderer.bounds;
                _spriteRenderer.sprite = Resources.Load(path, typeof(Sprite)) as Sprite;

                // Moves the body by half the height change so its bottom stays in place; a sprite
                // 0.2 units taller raises the centre by 0.1.
                Bounds newBound = _spriteRenderer.bounds;
                _tmpPos.Set(_jellyking.transform.position);
                float sizeDiff = newBound.size.y - bound.size.y;
                _tmpPos.y += (sizeDiff / 2f);

                _jellyking.transform.position = _tmpPos.Vec;

                _offsetxEye = msc.offsetx_eye;
                _offsetyEye = msc.offsety_eye;
                _offsetxMouth = msc.offsetx_mouth;
                _offsetyMouth = msc.offsety_mouth;

                // Recorded so ChangeSpriteNormal can return to this sprite after a costume
                // animation has replaced it.
                _spriteNormal = _spriteRenderer.sprite;

                _tmpPos.Set(_offsetxEye * 0.01f, _offsetyEye * 0.01f, 0f);
                _jellyParts[(int)JellyPart.Eye].transform.localPosition = _tmpPos.Vec;

                _tmpPos.Set(_offsetxMouth * 0.01f, _offsetyMouth * 0.01f, 0f);
                _jellyParts[(int)JellyPart.Mouth].transform.localPosition = _tmpPos.Vec;

                FitColliderSize();

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Silently ignores uids with no shop entry.
    /// </summary>
    public void ChangeAvatar(uint avatarUid)
    {
        Protocol.MsgShopCostume msc = GameDataManager.instance.GetCostume(avatarUid);

        if (msc != null)
        {
            ChangeAvatar(msc);
        }
    }

    /// <summary>
    /// Returns true only when the uid is collected and has a shop entry. In every other case it
    /// loads the default "shop.costumenone" avatar and returns false.
    /// </summary>
    public bool ChangeAvatarInCollected(uint avatarUid)
    {
        uint term;

        bool result = false;

        if (UserDataManager.instance.CollectedAvatars.TryGetValue(avatarUid, out term))
        {
            Protocol.MsgShopCostume msc = GameDataManager.instance.GetCostume(avatarUid);

            if (msc != null)
            {
                ChangeAvatar(msc);
                return true;
            }
        }

        Protocol.MsgShopCostume nskin = GameDataManager.GetCostume("shop.costumenone");
        ChangeAvatar(nskin.uid);

        return result;
    }

    /// <summary>
    /// Sets both the material colour and the SpriteRenderer colour to opaque white, which undoes
    /// the giant blink's alpha changes.
    /// </summary>
    public void RevertColorNormal()
    {
        if (_spriteRenderer != null)
        {
            _jellyking.GetComponent<Renderer>().material.color = _orgColor;
            _spriteRenderer.color = _orgColor;
        }
    }

    /// <summary>
    /// Marks a costume start. Update refits the collider once the sprite differs from the one
    /// recorded here.
    /// </summary>
    private void OnChangeSprite()
    {
        if (_spriteRenderer != null)
        {
            _prevSprite = _spriteRenderer.sprite;
            AddStat(STAT_FIT_COLLIDER);
        }
    }

    /// <summary>
    /// Only acts when a costume sprite is showing. It restores the avatar sprite and schedules a
    /// collider refit.
    /// </summary>
    private void ChangeSpriteNormal()
    {
        if (_spriteRenderer != null)
        {
            if (!_spriteRenderer.sprite.Equals(_spriteNormal))
            {
                _prevSprite = _spriteRenderer.sprite;
                _spriteRenderer.sprite = _spriteNormal;
                AddStat(STAT_FIT_COLLIDER);
            }
        }
    }

    /// <summary>
    /// Casts a ray straight down from the body centre, half the collider height long, against the
    /// Map, Item and Enemy layers over the full depth range.
    /// </summary>
    private RaycastHit2D Hittest()
    {
        float maxDistance, minDepth, distance;
        int layerMask;
        Vector2 dir;

        dir = new Vector2();
        dir.Set(0f, -1f);
        distance = (_jellyking.GetComponent<Collider2D>().bounds.size.y / 2f);

        // Bit shift the index of the layer (8) to get a bit mask
        layerMask = (1 << LayerMask.NameToLayer("Map")) | (1 << LayerMask.NameToLayer("Item")) | (1 << LayerMask.NameToLayer("Enemy"));

        // Does the ray intersect any objects excluding the player layer
        maxDistance = float.PositiveInfinity;
        minDepth = float.NegativeInfinity;

        return Physics2D.Raycast(_jellyking.transform.position, dir, distance, layerMask, minDepth, maxDistance);
    }

    /// <summary>
    /// One frame of positioning: adds any knock-back, wraps or clamps x, lets ScrollMap shift the
    /// map, and moves the body. During free fall it also checks for death (body at or above the
    /// client centre) and game over (body below the bottom). It finishes with hit tests, the score,
    /// and the position record used by the bottom-hit test.
    /// </summary>
    private void OnMoveJellyking()
    {
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnReact))
        {
            double writhingVal;
            float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
            float duration = _commonDef != null ? _commonDef.charConfig._reactionDuration : 0.5f;

            bool isNegativeDir = _dirJellyking.y < -epsilon ? true : false;
            // The knock-back curve runs forward over reactionDuration (0.5 s default), and each
            // frame only the change since last frame is added. With a push of (0.6, 0) and ratios
            // 0.5 then 0.75, x moves 0.3 and then 0.15. The applied share is recorded only while
            // not falling.
            writhingVal = Util.GetInterpRatio(_tmReact, duration, false);

            if (writhingVal >= 1)
            {
                ResetReact();
            }

            _tmpPos.Set(_reactVec.Vec * (float) writhingVal);

            _posMove.x += _tmpPos.x - _posPrevReact.x;
            _posMove.y += _tmpPos.y - _posPrevReact.y;

            if (!isNegativeDir)
            {
                _posPrevReact.Set(_tmpPos.Vec);
            }
        }

        // The side check fixes _posMove.x first, so ScrollMap measures the wrapped position. Both
        // leave the final position in _tmpPos.
        CaptureJellyking(ref _tmpPos, ref _posMove, _objectBase.Position);
        ScrollMap(ref _tmpPos, ref _posMove, _objectBase.Position);

        _jellyking.transform.position = _tmpPos.Vec;

        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.FreeFall) && _rectClient != null)
        {
            // In free fall the snapshot is renewed and the offset cleared each frame, so
            // FreeFall's per-frame step moves the body by exactly one step from where it is.
            OnMove();
            _posMove.Reset();

            // 제니 탈락 지점
            if (_jellyking.transform.position.y >= RectClient.Center().y)
            {
                // 제니 사망 처리
                if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.JellykingDead))
                {
                    UserDataManager.instance.AddStat(UserDataManager.UserStat.JellykingDead);

                    OnJellykingDie();

                    // 개별적인 투명화 작업은 지속. 연출을 위해
                    if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.JellykingDisappear))
                    {
                        UserDataManager.instance.AddStat(UserDataManager.UserStat.JellykingDisappear);
                    }
                }
            }
            else if (_jellyking.transform.position.y < RectClient.Bottom())
            {
                UserDataManager.instance.RemoveStat(UserDataManager.UserStat.Transparency);

                // 게임 종료
                OnGameOver();
            }
        }

        if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.Transparency))
        {
            // The magnet query runs first because it borrows _tmpObjs and empties it, leaving the
            // list free for OnHitItem in HittestNormal.
            if (IsStatOn(STAT_MAGNET))
            {
                HittestForMagnet();
            }

            HittestNormal();
        }

        UpdateScore();

        _posPrevMove.Set(_jellyking.transform.position.x, _jellyking.transform.position.y, 0f);
    }

    /// <summary>
    /// Sends a box query for the collider bounds and dispatches each hit by layer to OnHitMap,
    /// OnHitItem or OnHitEnemy. It does nothing without a listener or with STAT_NO_HIT_ITEM set.
    /// </summary>
    private void HittestNormal()
    {
        if (OnJellykingActionCommand != null)
        {
            float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
            bool isNegativeDir = _dirJellyking.y < -epsilon ? true : false;

            if (!IsStatOn(STAT_NO_HIT_ITEM))
            {
                // Platforms are only tested while falling, so a rising character passes up through
                // them.
                if (isNegativeDir)
                {
                    _hi.layerMask = (1 << LayerMask.NameToLayer("Map")) | (1 << LayerMask.NameToLayer("Item")) | (1 << LayerMask.NameToLayer("Enemy"));
                }
                else
                {
                    _hi.layerMask = (1 << LayerMask.NameToLayer("Item")) | (1 << LayerMask.NameToLayer("Enemy"));
                }

                _hi.act = Action.Hittest;
                _hi.queryBBox = _jellyking.GetComponent<Collider2D>().bounds;
                _hi.hitObjsEx = _tmpXObjsEx;

                OnJellykingActionCommand(_hi);

                if (_hi.result)
                {
                    for (int i = 0; i < _tmpXObjsEx.size; i++)
                    {
                        xInfo xi = _tmpXObjsEx[i];

                        if (xi.xObj.Layer == LayerMask.NameToLayer("Map") && isNegativeDir)
                        {
                            OnHitMap(xi.xObj, xi.xArea.Vec);
                        }
                        else if (xi.xObj.Layer == LayerMask.NameToLayer("Item"))
                        {
                            OnHitItem(xi.xObj, xi.xArea.Vec);
                        }
                        else if (xi.xObj.Layer == LayerMask.NameToLayer("Enemy"))
                        {
                            OnHitEnemy(xi.xObj, xi.xArea.Vec);
                        }
                    }

                    // _tmpObjs holds the items OnHitItem collected this frame. A non-empty list
                    // starts the knock-back reaction, which also empties it.
                    if (_tmpObjs.size > 0)
                    {
                        OnReact();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Asks the listener for items within _magnetRadius of the collider box and tells each one to
    /// home in on this transform; the items are cast to MapItem. The list is emptied afterwards so
    /// HittestNormal starts with it empty.
    /// </summary>
    private void HittestForMagnet()
    {
        _hmi.act = Action.HittestForMagnet;
        _hmi.queryBBox = _jellyking.GetComponent<Collider2D>().bounds;
        _hmi.hitObjs = _tmpObjs;
        _hmi.radius = _magnetRadius;

        OnJellykingActionCommand(_hmi);

        if (_hmi.result)
        {
            foreach (BaseObject bo in _tmpObjs)
            {
                MapItem mi = (MapItem)bo;

                mi.OnMagnet(base.transform);
            }
        }

        _tmpObjs.Clear();
    }

    /// <summary>
    /// Returns one frame's share of the curve. The step is 1 / fps / duration, so at 60 fps and
    /// 0.43 s the input is about 0.0388, evaluated with the (0, 1, 1) control values. It uses the
    /// target fps, not the measured frame time.
    /// </summary>
    private double CalcFreeFallAmount(float halfJumpDuration)
    {
        Vector3 pts = _ctrl_pts.Vec;
        float fps = Constants.AppSetting._targetFps;

        float unit = 1f / fps / halfJumpDuration;

        return Util.EvaluateBezierPoint3(unit, pts);
    }

    /// <summary>
    /// Starts a new jump phase from the current point. It snapshots the position, sets the
    /// direction down by default or up, restarts the timer and clears the offset. It then tells the
    /// listener TurnOver, followed by RecallInit if one is pending.
    /// </summary>
    private void OnTurnOver(bool isDirGravity = true)
    {
        OnMove();

        if (isDirGravity)
        {
            _dirJellyking.y = -1f;
        }
        else
        {
            _dirJellyking.y = 1f;
        }
        _tmStart = Time.time;

        _posMove.Reset();

        if (OnJellykingActionCommand != null)
        {
            _si.act = Action.TurnOver;

            OnJellykingActionCommand(_si);

            if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.RecallInit))
            {
                _si.act = Action.RecallInit;

                OnJellykingActionCommand(_si);
            }
        }
    }

    /// <summary>
    /// Like OnTurnOver(false), but it only sets the direction up when the character is not already
    /// rising, so holding at the peak (y 0) also turns upward. It switches to the long item jump
    /// and sends TurnOver and any pending RecallInit.
    /// </summary>
    private void ForceGoingUp()
    {
        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

        OnMove();

        if (_dirJellyking.y < epsilon)
        {
            _dirJellyking.y = 1f;
        }
        _tmStart = Time.time;

        _posMove.Reset();

        OnItemJump();

        if (OnJellykingActionCommand != null)
        {
            _si.act = Action.TurnOver;

            OnJellykingActionCommand(_si);

            if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.RecallInit))
            {
                _si.act = Action.RecallInit;

                OnJellykingActionCommand(_si);
            }
        }
    }

    /// <summary>
    /// Holds at the top: with direction y 0, NormalJump pins the height and does not turn over
    /// until StoppingStayOnPeak fires after stayDuration.
    /// </summary>
    private void StartToStayOnPeak(float stayDuration)
    {
        this.CancelInvoke("StoppingStayOnPeak");
        this.Invoke("StoppingStayOnPeak", stayDuration);

        _dirJellyking.y = 0f;
    }

    private void StoppingStayOnPeak()
    {
        OnTurnOver();
    }

    /// <summary>
    /// Copies the configured scale and duration back into the active values after a boost, jetpack
    /// or item jump.
    /// </summary>
    private void OnNormalJump()
    {
        _jumpScale = JumpScale;
        _jumpDuration = JumpDuration;
    }

    /// <summary>
    /// Long item jump whose duration grows with its length. With defaults, 0.43 * 5 / 4 * 1.1 =
    /// 0.59125 s for a 5-unit jump. Setting JumpLength here lasts until StopItemJump restores the
    /// normal length at the next peak.
    /// </summary>
    private void OnItemJump()
    {
        float jumpLengthLong;
        float jumpLengthNormal;
        float jumpDuration;

        Protocol.MsgSetting jumpLengthNormalSetting = GameDataManager.GetSetting("jump_length_normal");
        Protocol.MsgSetting jumpLengthLongSetting = GameDataManager.GetSetting("jump_length_long");
        Protocol.MsgSetting jumpDurationSetting = GameDataManager.GetSetting("jump_duration");

        jumpLengthNormal = jumpLengthNormalSetting != null ? jumpLengthNormalSetting.v_float : 4f;
        jumpLengthLong = jumpLengthLongSetting != null ? jumpLengthLongSetting.v_float : 5f;
        jumpDuration = jumpDurationSetting != null ? jumpDurationSetting.v_float : 0.43f;

        _jumpScale = JumpScale;
        _jumpDuration = (jumpDuration * jumpLengthLong / jumpLengthNormal) * 1.1f;

        UserDataManager.instance.AddStat(UserDataManager.UserStat.LongJump);
        JumpLength = jumpLengthLong;

        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack))
        {
            UserDataManager.instance.RemoveStat(UserDataManager.UserStat.OnJetpack);
        }
    }

    /// <summary>
    /// While giant is on, the giant jump values set by OnHitMap stay in place.
    /// </summary>
    private void StopItemJump()
    {
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.LongJump))
        {
            UserDataManager.instance.RemoveStat(UserDataManager.UserStat.LongJump);
        }

        if (!IsStatOn(STAT_GIANT))
        {
            Protocol.MsgSetting jumpLengthSetting = GameDataManager.GetSetting("jump_length_normal");
            Protocol.MsgSetting jumpDurationSetting = GameDataManager.GetSetting("jump_duration");

            JumpLength = jumpLengthSetting != null ? jumpLengthSetting.v_float : 4f;
            JumpDuration = jumpDurationSetting != null ? jumpDurationSetting.v_float : 0.43f;
        }
    }

    /// <summary>
    /// End of invulnerability. Both flags are cleared and the costume is rebuilt without the effect
    /// layer.
    /// </summary>
    private void StoppingImmuneDamage()
    {
        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.ImmuneDamage);
        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.ImmuneDamageFadeout);

        OnRevertCostume();
    }

    private void FadeoutImmuneDamage()
    {
        UserDataManager.instance.AddStat(UserDataManager.UserStat.ImmuneDamageFadeout);

        OnChangeCostume();
    }

    private void StoppingDamageEmotion()
    {
        RevertEmotion();
    }

    /// <summary>
    /// Boost uses scale 4 and duration 0.85 s by default. With length 4, the peak is 16 units above
    /// the launch point.
    /// </summary>
    private void OnBoost()
    {
        Protocol.MsgSetting boostScaleSetting = GameDataManager.GetSetting("boost_scale");
        Protocol.MsgSetting boostDurationSetting = GameDataManager.GetSetting("boost_duration");

        float boostScale = boostScaleSetting != null ? boostScaleSetting.v_float : 4f;
        float boostDuration = boostDurationSetting != null ? boostDurationSetting.v_float : 0.85f;

        StopItemJump();
        RemoveAllJetPackStat();

        AddStat(STAT_BOOST_FIRE);
        _jumpScale = boostScale;
        _jumpDuration = boostDuration;

        if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.StageChanging))
        {
            ChangeEmotionUp();
        }
    }

    /// <summary>
    /// Second boost phase. STAT_ON_BOOST still matches, so bounce timing and enemy immunity
    /// continue until StopBoost runs at the peak.
    /// </summary>
    private void DeaccelBoost()
    {
        if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.StageChanging))
        {
            RevertEmotion();
        }

        RemoveStat(STAT_BOOST_FIRE);
        AddStat(STAT_BOOST_DEACCEL);
    }

    /// <summary>
    /// STAT_ON_BOOST covers both phase bits, so this clears fire and deceleration together.
    /// </summary>
    private void StopBoost()
    {
        if (IsStatOn(STAT_ON_BOOST))
		{
            RemoveStat(STAT_ON_BOOST);
		}
    }

    /// <summary>
    /// Timed power-up: duration from the reward, or the ninja_duration setting (7 s by default).
    /// With 7 s, the fade warning is invoked at 5 s and the stop at 7 s. A repeat pickup cancels
    /// and reschedules both timers and clears the fade flag, so the steady look returns.
    /// </summary>
    private void OnNinja(float duration = -1f)
    {
        if (duration <= 0)
        {
            Protocol.MsgSetting ninjaDurationSetting = GameDataManager.GetSetting("ninja_duration");

            duration = ninjaDurationSetting != null ? ninjaDurationSetting.v_float : 7f;
        }

        float remainTime = duration - _FADEOUT_DURATION;
        if (remainTime < _FADEOUT_DURATION)
        {
            FadeoutNinja();
        }
        else
        {
            this.CancelInvoke("FadeoutNinja");
            this.Invoke("FadeoutNinja", remainTime);
        }

        this.CancelInvoke("StopNinja");
        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.NinjaFadeout);
        this.Invoke("StopNinja", duration);

        UserDataManager.instance.AddStat(UserDataManager.UserStat.OnNinja);

        if (OnJellykingActionCommand != null)
        {
            _si.act = Action.OnNinja;

            OnJellykingActionCommand(_si);
        }

        OnChangeCostume();
    }

    /// <summary>
    /// Does nothing unless ninja is on, so the stage change and free fall can call it freely. It
    /// cancels both timers, clears the flags and any start-item mark, notifies OffNinja and
    /// rebuilds the costume.
    /// </summary>
    private void StopNinja()
    {
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnNinja))
        {
            this.CancelInvoke("FadeoutNinja");
            this.CancelInvoke("StopNinja");

            UserDataManager.instance.RemoveStat(UserDataManager.UserStat.OnNinja);
            UserDataManager.instance.RemoveStat(UserDataManager.UserStat.NinjaFadeout);

            if (IsStatOn(STAT_PERFORM_STARTITEM))
            {
                RemoveStat(STAT_PERFORM_STARTITEM);
            }

            if (OnJellykingActionCommand != null)
            {
                _si.act = Action.OffNinja;

                OnJellykingActionCommand(_si);
            }

            OnRevertCostume();
        }
    }

    /// <summary>
    /// Switches to the warning look once; cancelling its own timer keeps a direct call and the
    /// scheduled one from both running.
    /// </summary>
    private void FadeoutNinja()
    {
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnNinja))
        {
            this.CancelInvoke("FadeoutNinja");
            UserDataManager.instance.AddStat(UserDataManager.UserStat.NinjaFadeout);

            OnChangeCostume();
        }
    }

    /// <summary>
    /// Same timer pattern as OnNinja, using superjelly_duration (7 s by default), with no listener
    /// message.
    /// </summary>
    private void OnOverwhelming(float duration = -1f)
    {
        if (duration <= 0)
        {
            Protocol.MsgSetting superJellyDuration = GameDataManager.GetSetting("superjelly_duration");

            duration = superJellyDuration != null ? superJellyDuration.v_float : 7f;
        }

        float remainTime = duration - _FADEOUT_DURATION;
        if (remainTime < _FADEOUT_DURATION)
        {
            FadeoutOverwhelming();
        }
        else
        {
            this.CancelInvoke("FadeoutOverwhelming");
            this.Invoke("FadeoutOverwhelming", remainTime);
        }

        this.CancelInvoke("StopOverwhelming");
        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.OverwhelmingFadeout);
        this.Invoke("StopOverwhelming", duration);
        UserDataManager.instance.AddStat(UserDataManager.UserStat.OnOverwhelming);

        OnChangeCostume();
    }

    private void StopOverwhelming()
    {
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnOverwhelming))
        {
            this.CancelInvoke("FadeoutOverwhelming");
            this.CancelInvoke("StopOverwhelming");

            UserDataManager.instance.RemoveStat(UserDataManager.UserStat.OnOverwhelming);
            UserDataManager.instance.RemoveStat(UserDataManager.UserStat.OverwhelmingFadeout);

            if (IsStatOn(STAT_PERFORM_STARTITEM))
            {
                RemoveStat(STAT_PERFORM_STARTITEM);
            }

            OnRevertCostume();
        }
    }

    private void FadeoutOverwhelming()
    {
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnOverwhelming))
        {
            this.CancelInvoke("FadeoutOverwhelming");
            UserDataManager.instance.AddStat(UserDataManager.UserStat.OverwhelmingFadeout);

            OnChangeCostume();
        }
    }

    /// <summary>
    /// Jetpack uses length 5 by default, scale 3 and the configured duration (3 s by default), so a
    /// full phase height is 15 units. It starts the acceleration phase and ends any boost.
    /// </summary>
    private void OnJetpack()
    {
        Protocol.MsgSetting jumplengthlongSetting = GameDataManager.GetSetting("jump_length_long");
        float duration = _commonDef != null ? _commonDef.charConfig._jetpackDuration : 3f;
        float scale = 3f;

        JumpLength = jumplengthlongSetting != null ? jumplengthlongSetting.v_float : 5f;
        _jumpScale = scale;
        _jumpDuration = duration;

        AccelJetpack();

        StopBoost();

        OnChangeCostume();
    }

    /// <summary>
    /// Clears the jetpack flag and costume. Deceleration calls it early, and jump items and bubbles
    /// call it to end a flight.
    /// </summary>
    private void StopJetpack()
    {
        UserDataManager.instance.RemoveStat((UserDataManager.UserStat.OnJetpack));
        if (IsStatOn(STAT_PERFORM_STARTITEM))
        {
            RemoveStat(STAT_PERFORM_STARTITEM);
        }
        OnRevertCostume();
    }

    private void RemoveAllJetPackStat()
    {
        OnNormalJump();

        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.OnJetpack);
    }

    /// <summary>
    /// Starts the acceleration phase moving upward with a fresh timer.
    /// </summary>
    private void AccelJetpack()
    {
        OnTurnOver(false);

        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.OnJetpack);
        UserDataManager.instance.AddStat(UserDataManager.UserStat.OnJetpackAccel);
    }

    private void UniformMotionJetpack()
    {
        OnTurnOver(false);

        UserDataManager.instance.AddStat(UserDataManager.UserStat.OnJetpackUniMotion);
    }

    /// <summary>
    /// Deceleration restarts the timer upward and drops the jetpack costume.
    /// </summary>
    private void DeaccelJetpack()
    {
        OnTurnOver(false);

        UserDataManager.instance.AddStat(UserDataManager.UserStat.OnJetpackDeaccel);
        OnRevertCostume();
    }

    /// <summary>
    /// Doubles the rest scale and tweens to it over 30 frames, with the same fade and stop timers
    /// as the other power-ups (giant_duration, 7 s by default). Giant jump values are applied by
    /// OnHitMap on each landing.
    /// </summary>
    private void OnGiant(float duration = -1f)
    {
        if (duration <= 0)
        {
            Protocol.MsgSetting giantDurationSetting = GameDataManager.GetSetting("giant_duration");

            duration = giantDurationSetting != null ? giantDurationSetting.v_float : 7f;
        }

        float remainTime = duration - _FADEOUT_DURATION;
        if (remainTime < _FADEOUT_DURATION)
        {
            FadeoutGiant();
        }
        else
        {
            this.CancelInvoke("FadeoutGiant");
            this.Invoke("FadeoutGiant", remainTime);
        }

        this.CancelInvoke("StopGiant");
        RemoveStat(STAT_GIANT_FADEOUT);
        this.Invoke("StopGiant", duration);
        AddStat(STAT_GIANT);

        _scaleOrg.Set(2f, 2f, 1f);

        _scaleTweenCoroutine = StartCoroutine(JellykingTweenScale());
    }

    /// <summary>
    /// Runs even when giant is already off, so it always tweens back to the common scale and
    /// restores full colour.
    /// </summary>
    private void StopGiant()
    {
        float scale = _commonDef != null ? _commonDef.mapConfig._commonScale : 1.0f;

        if (IsStatOn(STAT_GIANT))
        {
            this.CancelInvoke("FadeoutGiant");
            this.CancelInvoke("StopGiant");
            StopCoroutine("OnFadeoutGiant");

            RemoveStat(STAT_GIANT);
            RemoveStat(STAT_GIANT_FADEOUT);
        }

        _scaleOrg.Set(scale, scale, 1f);

        RevertColorNormal();

        _scaleTweenCoroutine = StartCoroutine(JellykingTweenScale());
    }

    private void FadeoutGiant()
    {
        if (IsStatOn(STAT_GIANT))
        {
            this.CancelInvoke("FadeoutGiant");
            AddStat(STAT_GIANT_FADEOUT);

            StartCoroutine(OnFadeoutGiant());
        }
    }

    /// <summary>
    /// Blinks for up to _FADEOUT_DURATION seconds in cycles of about 0.2 s each: alpha falls by
    /// 0.05 per frame until below 0.2, rises back to 1, then pauses. It ends early once
    /// STAT_GIANT_FADEOUT is cleared and always finishes at full colour.
    /// </summary>
    private IEnumerator OnFadeoutGiant()
    {
        float duration = _FADEOUT_DURATION;
        float delta = 0f;

        RevertColorNormal();

        while (delta < duration && IsStatOn(STAT_GIANT_FADEOUT))
        {
            float tmpDelta = 0f;

            while (tmpDelta < 0.2f && IsStatOn(STAT_GIANT_FADEOUT))
            {
                Color srcColor = _jellyking.GetComponent<Renderer>().material.color;

                if (srcColor.a < 0.2f || delta >= duration)
                {
                    break;
                }

                srcColor.a -= _HIT_MAP_MARGINE;
                _jellyking.GetComponent<Renderer>().material.color = srcColor;
                delta += Time.deltaTime;
                tmpDelta += Time.deltaTime;

                yield return null;
            }

            tmpDelta = 0f;

            while (tmpDelta < 0.2f && IsStatOn(STAT_GIANT_FADEOUT))
            {
                Color srcColor = _jellyking.GetComponent<Renderer>().material.color;

                if (srcColor.a >= 1f || delta >= duration)
                {
                    break;
                }

                srcColor.a += _HIT_MAP_MARGINE;
                _jellyking.GetComponent<Renderer>().material.color = srcColor;
                delta += Time.deltaTime;
                tmpDelta += Time.deltaTime;

				yield return null;
            }

            tmpDelta = 0f;

            while (tmpDelta < 0.2f && IsStatOn(STAT_GIANT_FADEOUT))
            {
                delta += Time.deltaTime;
                tmpDelta += Time.deltaTime;
                if (delta >= duration)
                {
                    break;
                }

                yield return null;
            }
        }

        RevertColorNormal();

        yield break;
    }

    /// <summary>
    /// Linear scale change over 30 frames. From 1 to 2, each frame adds about 0.0333. Each frame
    /// also raises the body by half the height gained, so its bottom stays on the ground. The last
    /// step sets _scaleOrg exactly to remove rounding drift.
    /// </summary>
    private IEnumerator JellykingTweenScale()
    {
        float scaleFromX = _jellyking.transform.localScale.x;
        float scaleFromY = _jellyking.transform.localScale.y;
        float scaleToX = _scaleOrg.x;
        float scaleToY = _scaleOrg.y;

        float xStepPerFrame = (scaleToX - scaleFromX) / 30f;
        float yStepPerFrame = (scaleToY - scaleFromY) / 30f;

        float scaleX = scaleFromX;
        float scaleY = scaleFromY;

        Renderer renderer = Util.GetObjectRenderer(_jellyking.gameObject);

        for (int i = 0; i < 30; i++)
        {
            float yInc = renderer.bounds.size.y;

            scaleX += xStepPerFrame;
            scaleY += yStepPerFrame;

            _tmpVec.Set(scaleX, scaleY, 1f);

            _jellyking.transform.localScale = _tmpVec.Vec;

            yInc = renderer.bounds.size.y - yInc;
            _tmpPos.Set(_jellyking.transform.localPosition);
            _tmpPos.y += (yInc / 2f);
            _jellyking.transform.localPosition = _tmpPos.Vec;

            yield return null;
        }

        _jellyking.transform.localScale = _scaleOrg.Vec;

        _scaleTweenCoroutine = null;

        yield break;
    }

    /// <summary>
    /// Same timer pattern using magnet_duration (15 s by default): warning at 13 s, stop at 15 s.
    /// </summary>
    private void OnMagnet(float duration = -1f)
    {
        if (duration <= 0)
        {
            Protocol.MsgSetting magnetDurationSetting = GameDataManager.GetSetting("magnet_duration");

            duration = magnetDurationSetting != null ? magnetDurationSetting.v_float : 15f;
        }

        float remainTime = duration - _FADEOUT_DURATION;
        if (remainTime < _FADEOUT_DURATION)
        {
            FadeoutMagnet();
        }
        else
        {
            this.CancelInvoke("FadeoutMagnet");
            this.Invoke("FadeoutMagnet", remainTime);
        }

        this.CancelInvoke("StopMagnet");
        RemoveStat(STAT_MAGNET_FADEOUT);
        this.Invoke("StopMagnet", duration);
        AddStat(STAT_MAGNET);
        OnChangeCostume();
    }

    private void StopMagnet()
    {
        if (IsStatOn(STAT_MAGNET))
        {
            this.CancelInvoke("FadeoutMagnet");
            this.CancelInvoke("StopMagnet");
            RemoveStat(STAT_MAGNET);
            RemoveStat(STAT_MAGNET_FADEOUT);

            if (IsStatOn(STAT_PERFORM_STARTITEM))
            {
                RemoveStat(STAT_PERFORM_STARTITEM);
            }

            OnRevertCostume();
        }
    }

    private void FadeoutMagnet()
    {
        if (IsStatOn(STAT_MAGNET))
        {
            this.CancelInvoke("FadeoutMagnet");
            AddStat(STAT_MAGNET_FADEOUT);

            OnChangeCostume();
        }
    }

    /// <summary>
    /// Copies the world bounds of the body into the map box.
    /// </summary>
    private void FitBoundingBox()
    {
        Bounds bounds = Util.GetObjectBound(_jellyking.gameObject);

        _objectBase.BBox.Set(bounds.min, bounds.max);
    }

    /// <summary>
    /// Rebuilds the look from the current flags. The body animator shows the jetpack first, then
    /// the ninja warning, then ninja, and hides the eye and mouth for full-body costumes. The
    /// Effect layer shows overwhelming or immunity, its warning taking precedence, and
    /// Effect_stack1 shows the magnet. Active flags are only ever turned on here; OnRevertCostume
    /// turns the others off.
    /// </summary>
    private void OnChangeCostume()
    {
        if (_animators[(int)JellyPart.Body] != null && _animators[(int)JellyPart.Body].gameObject.activeSelf)
        {
            if (_jellyParts[(int)JellyPart.Effect].gameObject.activeSelf)
            {
                _tmpVec.Set(0f, 0f, 0f);
                _jellyParts[(int)JellyPart.Effect].transform.localPosition = _tmpVec.Vec;
            }

            if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack))
            {
                if (_animators[(int)JellyPart.Body].GetInteger("status") != (int)AnimationCostume.Jetpack)
                {
                    OnChangeSprite();

                    _animators[(int)JellyPart.Body].enabled = true;
                    _animators[(int)JellyPart.Body].SetInteger("status", (int)AnimationCostume.Jetpack);

                    if (_jellyParts[(int)JellyPart.Eye].gameObject.activeSelf)
                    {
                        _jellyParts[(int)JellyPart.Eye].gameObject.SetActive(false);
                    }

                    if (_jellyParts[(int)JellyPart.Mouth].gameObject.activeSelf)
                    {
                        _jellyParts[(int)JellyPart.Mouth].gameObject.SetActive(false);
                    }
                }

                if (_jellyParts[(int)JellyPart.Effect].gameObject.activeSelf)
                {
                    _tmpVec.Set(0f, 0.35f, 0f);
                    _jellyParts[(int)JellyPart.Effect].transform.localPosition = _tmpVec.Vec;
                }
            }
            else if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.NinjaFadeout))
            {
                if (_animators[(int)JellyPart.Body].GetInteger("status") != (int)AnimationCostume.NinjaFadeout)
                {
                    _animators[(int)JellyPart.Body].enabled = true;
                    _animators[(int)JellyPart.Body].SetInteger("status", (int)AnimationCostume.NinjaFadeout);
                }
            }
            else if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnNinja))
            {
                if (_animators[(int)JellyPart.Body].GetInteger("status") != (int)AnimationCostume.Ninja)
                {
                    OnChangeSprite();

                    _animators[(int)JellyPart.Body].SetInteger("status", (int)AnimationCostume.Ninja);
                    _animators[(int)JellyPart.Body].enabled = true;

                    if (_jellyParts[(int)JellyPart.Eye].gameObject.activeSelf)
                    {
                        _jellyParts[(int)JellyPart.Eye].gameObject.SetActive(false);
                    }

                    if (_jellyParts[(int)JellyPart.Mouth].gameObject.activeSelf)
                    {
                        _jellyParts[(int)JellyPart.Mouth].gameObject.SetActive(false);
                    }
                }
            }
        }

        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OverwhelmingFadeout) || UserDataManager.instance.IsStatOn(UserDataManager.UserStat.ImmuneDamageFadeout))
        {
            if (_jellyParts != null && _jellyParts[(int)JellyPart.Effect] != null && _animators != null && _animators[(int)JellyPart.Effect] != null)
            {
                _jellyParts[(int)JellyPart.Effect].GetComponent<Renderer>().enabled = true;
                _animators[(int)JellyPart.Effect].enabled = true;
                _animators[(int)JellyPart.Effect].SetInteger("status", (int)AnimationCostume.OverwhelmingFadeout);
            }
        }
        else if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnOverwhelming) || UserDataManager.instance.IsStatOn(UserDataManager.UserStat.ImmuneDamage))
        {
            if (_jellyParts != null && _jellyParts[(int)JellyPart.Effect] != null && _animators != null && _animators[(int)JellyPart.Effect] != null)
            {
                _jellyParts[(int)JellyPart.Effect].GetComponent<Renderer>().enabled = true;
                _animators[(int)JellyPart.Effect].enabled = true;
                _animators[(int)JellyPart.Effect].SetInteger("status", (int)AnimationCostume.Overwhelming);
            }
        }

        if (IsStatOn(STAT_MAGNET_FADEOUT))
        {
            if (_jellyParts != null && _jellyParts[(int)JellyPart.Effect_stack1] != null && _animators != null && _animators[(int)JellyPart.Effect_stack1] != null)
            {
                _jellyParts[(int)JellyPart.Effect_stack1].GetComponent<Renderer>().enabled = true;
                _animators[(int)JellyPart.Effect_stack1].enabled = true;
                _animators[(int)JellyPart.Effect_stack1].SetInteger("status", (int)AnimationCostume.MagnetFadeout);
            }
        }
        else if (IsStatOn(STAT_MAGNET))
        {
            if (_jellyParts != null && _jellyParts[(int)JellyPart.Effect_stack1] != null && _animators != null && _animators[(int)JellyPart.Effect_stack1] != null)
            {
                _jellyParts[(int)JellyPart.Effect_stack1].GetComponent<Renderer>().enabled = true;
                _animators[(int)JellyPart.Effect_stack1].enabled = true;
                _animators[(int)JellyPart.Effect_stack1].SetInteger("status", (int)AnimationCostume.Magnet);
            }
        }

        RevertColorNormal();
        // Every costume change ends by restoring full colour and the rest scale.
        _jellyking.transform.localScale = _scaleOrg.Vec;
    }

    /// <summary>
    /// Turns off what is no longer active: the body animator goes back to Normal unless ninja is
    /// on, and the effect layers are hidden when their flags are clear. It then calls
    /// OnChangeCostume, so any power-up still running is shown again.
    /// </summary>
    private void OnRevertCostume()
    {
        if (_jellyParts == null || _animators == null)
        {
            return;
        }

        if (_animators[(int)JellyPart.Body] != null && _animators[(int)JellyPart.Body].gameObject.activeSelf)
        {
            _animators[(int)JellyPart.Body].enabled = false;

            if (UserDataManager.instance.IsStatOn((UserDataManager.UserStat.OnJetpack)) || UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpackDeaccel))
            {
                if (_animators[(int)JellyPart.Body].GetInteger("status") != (int)AnimationCostume.Normal)
                {
                    _animators[(int)JellyPart.Body].SetInteger("status", (int)AnimationCostume.Normal);

                    if (!_jellyParts[(int)JellyPart.Eye].gameObject.activeSelf)
                    {
                        _jellyParts[(int)JellyPart.Eye].gameObject.SetActive(true);
                    }

                    if (!_jellyParts[(int)JellyPart.Mouth].gameObject.activeSelf)
                    {
                        _jellyParts[(int)JellyPart.Mouth].gameObject.SetActive(true);
                    }

                    ChangeSpriteNormal();
                }
            }

            if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnNinja) && _animators[(int)JellyPart.Body].GetInteger("status") != (int)AnimationCostume.Normal)
            {
                _animators[(int)JellyPart.Body].SetInteger("status", (int)AnimationCostume.Normal);

                if (!_jellyParts[(int)JellyPart.Eye].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Eye].gameObject.SetActive(true);
                }

                if (!_jellyParts[(int)JellyPart.Mouth].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Mouth].gameObject.SetActive(true);
                }

                ChangeSpriteNormal();
            }
        }

        if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnOverwhelming) &&
            !UserDataManager.instance.IsStatOn(UserDataManager.UserStat.ImmuneDamage) &&
            _jellyParts[(int)JellyPart.Effect] != null && _animators[(int)JellyPart.Effect] != null)
        {
            _jellyParts[(int)JellyPart.Effect].GetComponent<Renderer>().enabled = false;
            _animators[(int)JellyPart.Effect].enabled = false;
            _animators[(int)JellyPart.Effect].SetInteger("status", (int)AnimationCostume.Normal);
            _tmpVec.Set(0f, 0f, 0f);
            _jellyParts[(int)JellyPart.Effect].transform.localPosition = _tmpVec.Vec;
        }

        if (!IsStatOn(STAT_MAGNET) && _jellyParts[(int)JellyPart.Effect_stack1] != null && _animators[(int)JellyPart.Effect_stack1] != null)
        {
            _jellyParts[(int)JellyPart.Effect_stack1].GetComponent<Renderer>().enabled = false;
            _animators[(int)JellyPart.Effect_stack1].enabled = false;
            _animators[(int)JellyPart.Effect_stack1].SetInteger("status", (int)AnimationCostume.Normal);
        }

        OnChangeCostume();
    }

    /// <summary>
    /// Each emotion method sets a status only when it differs from the current one, and only on an
    /// active part. After changing it, the part is placed back at the avatar offset.
    /// </summary>
    private void ChangeEmotionDie()
    {
        if (_animators != null)
        {
            if (_animators[(int)JellyPart.Eye] != null && _animators[(int)JellyPart.Eye].gameObject.activeSelf && _animators[(int)JellyPart.Eye].GetInteger("status") != (int)AnimationEye.Die)
            {
                _animators[(int)JellyPart.Eye].SetInteger("status", (int)AnimationEye.Die);

                if (_jellyParts[(int)JellyPart.Eye].gameObject.activeSelf)
                {
                    _tmpVec.Set(_offsetxEye * 0.01f, _offsetyEye * 0.01f, 0f);
                    _jellyParts[(int)JellyPart.Eye].transform.localPosition = _tmpVec.Vec;
                }
            }

            if (_animators[(int)JellyPart.Mouth] != null && _animators[(int)JellyPart.Mouth].gameObject.activeSelf && _animators[(int)JellyPart.Mouth].GetInteger("status") != (int)AnimationMouth.Grumpy)
            {
                _animators[(int)JellyPart.Mouth].SetInteger("status", (int)AnimationMouth.Grumpy);

                if (_jellyParts[(int)JellyPart.Mouth].gameObject.activeSelf)
                {
                    _tmpVec.Set(_offsetxMouth * 0.01f, _offsetyMouth * 0.01f, 0f);
                    _jellyParts[(int)JellyPart.Mouth].transform.localPosition = _tmpVec.Vec;
                }
            }
        }
    }

    private void ChangeEmotionUp()
    {
        if (_animators != null)
        {
            if (_animators[(int)JellyPart.Eye] != null && _animators[(int)JellyPart.Eye].gameObject.activeSelf && _animators[(int)JellyPart.Eye].GetInteger("status") != (int)AnimationEye.Up)
            {
                _animators[(int)JellyPart.Eye].SetInteger("status", (int)AnimationEye.Up);

                if (_jellyParts[(int)JellyPart.Eye].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Eye].transform.localPosition = new Vector3(_offsetxEye * 0.01f, _offsetyEye * 0.01f, 0f);
                }
            }

            if (_animators[(int)JellyPart.Mouth] != null && _animators[(int)JellyPart.Mouth].gameObject.activeSelf && _animators[(int)JellyPart.Mouth].GetInteger("status") != (int)AnimationMouth.O)
            {
                _animators[(int)JellyPart.Mouth].SetInteger("status", (int)AnimationMouth.O);

                if (_jellyParts[(int)JellyPart.Mouth].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Mouth].transform.localPosition = new Vector3(_offsetxMouth * 0.01f, _offsetyMouth * 0.01f, 0f);
                }
            }
        }
    }

    private void ChangeEmotionYum()
    {
        if (_animators != null)
        {
            if (_animators[(int)JellyPart.Eye] != null && _animators[(int)JellyPart.Eye].gameObject.activeSelf && _animators[(int)JellyPart.Eye].GetInteger("status") != (int)AnimationEye.Yum)
            {
                _animators[(int)JellyPart.Eye].SetInteger("status", (int)AnimationEye.Yum);

                if (_jellyParts[(int)JellyPart.Eye].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Eye].transform.localPosition = new Vector3(_offsetxEye * 0.01f, _offsetyEye * 0.01f, 0f);
                }
            }

            if (_animators[(int)JellyPart.Mouth] != null && _animators[(int)JellyPart.Mouth].gameObject.activeSelf && _animators[(int)JellyPart.Mouth].GetInteger("status") != (int)AnimationMouth.Yum)
            {
                _animators[(int)JellyPart.Mouth].SetInteger("status", (int)AnimationMouth.Yum);

                if (_jellyParts[(int)JellyPart.Mouth].gameObject.activeSelf)
                {
                    // The yum mouth sits 0.08 units higher than its usual offset.
                    _jellyParts[(int)JellyPart.Mouth].transform.localPosition = new Vector3(_offsetxMouth * 0.01f, _offsetyMouth * 0.01f + 0.08f, 0f);
                }
            }
        }
    }

    private void ChangeEmotionClose()
    {
        if (_animators != null)
        {
            if (_animators[(int)JellyPart.Eye] != null && _animators[(int)JellyPart.Eye].gameObject.activeSelf && _animators[(int)JellyPart.Eye].GetInteger("status") != (int)AnimationEye.Close)
            {
                _animators[(int)JellyPart.Eye].SetInteger("status", (int)AnimationEye.Close);

                if (_jellyParts[(int)JellyPart.Eye].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Eye].transform.localPosition = new Vector3(_offsetxEye * 0.01f, _offsetyEye * 0.01f, 0f);
                }
            }

            if (_animators[(int)JellyPart.Mouth] != null && _animators[(int)JellyPart.Mouth].gameObject.activeSelf && _animators[(int)JellyPart.Mouth].GetInteger("status") != (int)AnimationMouth.Grumpy)
            {
                _animators[(int)JellyPart.Mouth].SetInteger("status", (int)AnimationMouth.Grumpy);

                if (_jellyParts[(int)JellyPart.Mouth].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Mouth].transform.localPosition = new Vector3(_offsetxMouth * 0.01f, _offsetyMouth * 0.01f, 0f);
                }
            }
        }
    }

    private void ChangeEmotionDamage()
    {
        if (_animators != null)
        {
            if (_animators[(int)JellyPart.Eye] != null && _animators[(int)JellyPart.Eye].gameObject.activeSelf && _animators[(int)JellyPart.Eye].GetInteger("status") != (int)AnimationEye.Damage)
            {
                _animators[(int)JellyPart.Eye].SetInteger("status", (int)AnimationEye.Damage);

                if (_jellyParts[(int)JellyPart.Eye].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Eye].transform.localPosition = new Vector3(_offsetxEye * 0.01f, _offsetyEye * 0.01f, 0f);
                }
            }

            if (_animators[(int)JellyPart.Mouth] != null && _animators[(int)JellyPart.Mouth].gameObject.activeSelf && _animators[(int)JellyPart.Mouth].GetInteger("status") != (int)AnimationMouth.Damage)
            {
                _animators[(int)JellyPart.Mouth].SetInteger("status", (int)AnimationMouth.Damage);

                if (_jellyParts[(int)JellyPart.Mouth].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Mouth].transform.localPosition = new Vector3(_offsetxMouth * 0.01f, _offsetyMouth * 0.01f, 0f);
                }
            }
        }
    }

    /// <summary>
    /// Swaps the single Eye part for the Eyes group, which has no animator, and shows a grumpy
    /// mouth. OnJellykingDie, Reset and OnResurrection swap back.
    /// </summary>
    private void ChangeEmotionDizzy()
    {
        if (_jellyParts[(int)JellyPart.Eye] != null && _jellyParts[(int)JellyPart.Eyes] != null)
        {
            if (_jellyParts[(int)JellyPart.Eye].activeSelf)
            {
                _jellyParts[(int)JellyPart.Eye].SetActive(false);
            }

            if (!_jellyParts[(int)JellyPart.Eyes].activeSelf)
            {
                _jellyParts[(int)JellyPart.Eyes].SetActive(true);
                _jellyParts[(int)JellyPart.Eyes].transform.localPosition = new Vector3(_offsetxEye * 0.01f, _offsetyEye * 0.01f, 0f);
            }
        }

        if (_animators != null)
        {
            if (_animators[(int)JellyPart.Mouth] != null && _animators[(int)JellyPart.Mouth].gameObject.activeSelf && _animators[(int)JellyPart.Mouth].GetInteger("status") != (int)AnimationMouth.Grumpy)
            {
                _animators[(int)JellyPart.Mouth].SetInteger("status", (int)AnimationMouth.Grumpy);

                if (_jellyParts[(int)JellyPart.Mouth].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Mouth].transform.localPosition = new Vector3(_offsetxMouth * 0.01f, _offsetyMouth * 0.01f, 0f);
                }
            }
        }
    }

    private void RevertEmotion()
    {
        if (_animators != null)
        {
            if (_animators[(int)JellyPart.Eye] != null && _animators[(int)JellyPart.Eye].gameObject.activeSelf && _animators[(int)JellyPart.Eye].GetInteger("status") != (int)AnimationEye.Normal)
            {
                _animators[(int)JellyPart.Eye].SetInteger("status", (int)AnimationEye.Normal);

                if (_jellyParts[(int)JellyPart.Eye].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Eye].transform.localPosition = new Vector3(_offsetxEye * 0.01f, _offsetyEye * 0.01f, 0f);
                }
            }

            if (_animators[(int)JellyPart.Mouth] != null && _animators[(int)JellyPart.Mouth].gameObject.activeSelf && _animators[(int)JellyPart.Mouth].GetInteger("status") != (int)AnimationMouth.Normal)
            {
                _animators[(int)JellyPart.Mouth].SetInteger("status", (int)AnimationMouth.Normal);

                if (_jellyParts[(int)JellyPart.Mouth].gameObject.activeSelf)
                {
                    _jellyParts[(int)JellyPart.Mouth].transform.localPosition = new Vector3(_offsetxMouth * 0.01f, _offsetyMouth * 0.01f, 0f);
                }
            }
        }
    }

    private void SetTrail()
    {
        if (_trailRenderer != null && !_trailRenderer.enabled)
        {
            _trailRenderer.enabled = true;
        }
    }

    private void RevertTrail()
    {
        if (_trailRenderer != null && _trailRenderer.enabled)
        {
            _trailRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Keeps x inside the client area by rewriting posMove.x. In seamless mode an exit wraps to the
    /// other side: with edges -3 and 3 and width 1, moving from -3.4 by -0.2 gives -3.6, past -3.5.
    /// The new offset is 6 + 3.4 - 3.6 + 1 = 6.8, placing the body at 3.4. Otherwise x is clamped
    /// to the edges.
    /// </summary>
    private void CaptureJellyking(ref Vector3f posOut, ref Vector3f posMove, Vector3f posOrig)
    {
        bool seamless = _commonDef != null ? _commonDef.mapConfig._isSeamlessMode : true;

        posOut.Set(posOrig.Vec + posMove.Vec);

        if (RectClient == null) return;
        if (seamless) // Seamless map moving
        {
            float sizeOffset = _jellyking.GetComponent<Renderer>().bounds.size.x / 2f;

            if (posOut.x < RectClient.Left() - sizeOffset)
            {
                posMove.x = RectClient.Width() - posOrig.x + posOut.x + _jellyking.GetComponent<Renderer>().bounds.size.x;
                posOut.Set(posOrig.Vec + posMove.Vec);
            }
            else if (posOut.x > RectClient.Right() + sizeOffset)
            {
                posMove.x = posOut.x - RectClient.Width() - posOrig.x - _jellyking.GetComponent<Renderer>().bounds.size.x;
                posOut.Set(posOrig.Vec + posMove.Vec);
            }
        }
        else // No seamless map moving
        {
            if (posOut.x < RectClient.Left())
            {
                posMove.x = RectClient.Left() - posOrig.x;
                posOut.Set(posOrig.Vec + posMove.Vec);
            }
            else if (posOut.x > RectClient.Right())
            {
                posMove.x = RectClient.Right() - posOrig.x;
                posOut.Set(posOrig.Vec + posMove.Vec);
            }
        }
    }

    /// <summary>
    /// Above the centre line while rising, the listener scrolls by a non-positive diff: from centre
    /// 5 and y 5.3, the diff is -0.3. Below the bottom line while not rising, it scrolls by a
    /// positive diff, 1.5 times faster unless dead. Nothing scrolls once the character has
    /// disappeared.
    /// </summary>
    private void ScrollMap(ref Vector3f posOut, ref Vector3f posMove, Vector3f posOrig)
    {
        if (OnJellykingActionCommand != null && _propMap != null)
        {
            float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
            float diff = 0f;

            posOut.Set(posOrig.Vec + posMove.Vec);
            _si.moveVal = 0f;
            _si.act = Action.ScrollMap;

            if (_dirJellyking.y > epsilon && posOut.y >= _propMap.CenterLine)
            {
                diff = _propMap.CenterLine - posOut.y;

                _si.scrollVal = diff;
                _si.moveVal = diff;

                OnJellykingActionCommand(_si);
            }
            else if (_dirJellyking.y < epsilon && posOut.y < _propMap.BottomLine)
            {
                if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.JellykingDisappear))
                {
                    diff = _propMap.BottomLine - posOut.y;

                    _si.moveVal = diff;
                    if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.JellykingDead))
                    {
                        _si.scrollVal = diff * 1.5f;
                    }
                    else
                    {
                        _si.scrollVal = diff;
                    }

                    OnJellykingActionCommand(_si);
                }
            }
        }
    }

    /// <summary>
    /// Score only grows while rising above the best running line so far. The value is the distance
    /// times _RUNNING_MULT, rounded to the nearest integer by the +0.5. After a resurrection,
    /// scoring waits until the centre line is back at BaseLocalLine, and then marks the
    /// resurrection as used.
    /// </summary>
    private void UpdateScore()
    {
        float delta = Constants.GeneralConstants._singleFloatEpsilonPico;

        if (OnJellykingActionCommand != null && RectClient != null)
        {
            if (_dirJellyking.y > delta)
            {
                float dy = _jellyking.GetComponent<Renderer>().bounds.center.y - RectClient.Bottom();
                float mult = Constants.GeneralConstants._RUNNING_MULT;

                if (IsStatOn(STAT_RESURRECTION) && _propMap.CenterLine >= _propMap.BaseLocalLine)
                {
                    RemoveStat(STAT_RESURRECTION);
                    AddStat(STAT_DID_RESURRECTION);
                }

                if (!IsStatOn(STAT_RESURRECTION) && (_propMap.BaseLine + dy > _propMap.RunningLine))
                {
                    float scaledDy;
                    scaledDy = _propMap.BaseLine + dy;

                    UserDataManager.instance.Score = (uint) (Mathf.Abs(scaledDy) * mult + 0.5f);

                    _si.scrollVal = scaledDy;
                    _si.act = Action.ForwardJellyking;

                    OnJellykingActionCommand(_si);
                }
            }

        }
    }

    /// <summary>
    /// Landing only counts when IsHitJellykingBottomPart accepts it. The body is lifted out of the
    /// platform, leaving 0.05 units of overlap, any knock-back ends and the bounce starts. On a new
    /// platform, every pet reserves it and starts following.
    /// </summary>
    private void OnHitMap(BaseObject xObj, Vector3 areaOverlap)
    {
        if (_tmpPos != null && IsHitJellykingBottomPart(xObj))
        {
            _tmpPos.Set
            (
                    _jellyking.transform.position.x,
                    _jellyking.transform.position.y + areaOverlap.y - _HIT_MAP_MARGINE,
                _jellyking.transform.position.z
            );

            _jellyking.transform.position = _tmpPos.Vec;

            if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnReact))
            {
                ResetReact();
            }

            OnBounce();

            // NOTE. discussions. pet follow to map behavior
            if (!xObj.Equals(_petBase))
            {
                if (_objectBase.Children.size > 0)
                {
                    foreach (BaseObject bo in _objectBase.Children)
                    {
                        Pet pet = (Pet)bo;

                        pet.ReserveFollow(xObj);
                    }

                    StartCoroutine("StartPetFollow");
                }

                _petBase = xObj;
            }

            // giant mode
            if (IsStatOn(STAT_GIANT))
            {
                Protocol.MsgSetting giantJumpLengthSetting = GameDataManager.GetSetting("jump_length_giant");
                Protocol.MsgSetting giantJumpDurationSetting = GameDataManager.GetSetting("jump_duration_giant");

                JumpLength = giantJumpLengthSetting != null ? giantJumpLengthSetting.v_float : 5f;
                JumpDuration = giantJumpDurationSetting != null ? giantJumpDurationSetting.v_float : 0.688f;

                _jumpDuration = JumpDuration;
            }

            if (OnJellykingActionCommand != null)
            {
                _hoi.bo = xObj;
                _hoi.act = Action.HitGround;
                OnJellykingActionCommand(_hoi);
            }
        }
    }

    /// <summary>
    /// Bubbles always count. Gold counts only when it touches the middle band. A flower counts only
    /// when landed on: it lifts the body, starts a boost and becomes the pressed object. Items from
    /// PotionSmall to Ninja are also queued for the knock-back reaction. Every counted hit is
    /// reported as GainItem and ends free fall.
    /// </summary>
    private void OnHitItem(BaseObject xObj, Vector3 areaOverlap)
    {
        if (xObj != null && OnJellykingActionCommand != null)
        {
            float objAreaTotal;
            float areaOverlapTotal;
            Bounds boundsObj;

            boundsObj = Util.GetObjectBound(xObj.Object);

            objAreaTotal = boundsObj.size.x * boundsObj.size.y;
            areaOverlapTotal = areaOverlap.x * areaOverlap.y;

            if ((objAreaTotal * _critHitRatio) < areaOverlapTotal)
            {
                bool hitResult = true;

                if (xObj.Type >= BaseObject.ObjectType.Bubble_J && xObj.Type <= BaseObject.ObjectType.Bubble_Y)
                {
                    // no  check yet
                }
                // gold
                else if (xObj.Type == BaseObject.ObjectType.Gold)
                {
                    hitResult = false;

                    if (IsHitJellykingMiddlePart(xObj))
                    {
                        hitResult = true;
                    }
                }
                // flower
                else if (xObj.Type == BaseObject.ObjectType.Flower)
                {
                    hitResult = false;

                    if (IsHitJellykingBottomPart(xObj))
                    {
                        _tmpPos.Set
                        (
                            _jellyking.transform.position.x,
                            _jellyking.transform.position.y + areaOverlap.y,
                            _jellyking.transform.position.z
                        );

                        _jellyking.transform.position = _tmpPos.Vec;

                        OnBoost();

                        // 부스트를 타서 받은 보틀 카운트
                        UserDataManager.instance.GainedBoostCount ++;

                        _lastPressureObj = xObj;
                        OnBounce();

                        hitResult = true;
                    }
                }
                else if (xObj.Type >= BaseObject.ObjectType.PotionSmall && xObj.Type <= BaseObject.ObjectType.Ninja)
                {
                    _tmpObjs.Add(xObj);
                }

                if (hitResult)
                {
                    _hoi.bo = xObj;
                    _hoi.act = Action.GainItem;
                    OnJellykingActionCommand(_hoi);

                    StopFreeFall();
                }
            }
        }
    }

    /// <summary>
    /// While overwhelming, jetpacking, boosting or giant, an enemy is knocked away up and to the
    /// side facing away from the character. Otherwise a spike only hurts when the character falls
    /// onto it with its bottom part, and other enemies always hurt. Damage is passed to the
    /// listener as OnDamage with a sound.
    /// </summary>
    private void OnHitEnemy(BaseObject xObj, Vector3 areaOverlap)
    {
        if (xObj != null && OnJellykingActionCommand != null)
        {
            float objAreaTotal;
            float areaOverlapTotal;
            Bounds boundsObj;

            boundsObj = Util.GetObjectBound(xObj.Object);

            objAreaTotal = boundsObj.size.x * boundsObj.size.y;
            areaOverlapTotal = areaOverlap.x * areaOverlap.y;

            if ((objAreaTotal * _critHitRatio) < areaOverlapTotal)
            {
                MapEnemy me = (MapEnemy)xObj;

                if (me != null)
                {
                    if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnOverwhelming) || UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnJetpack) || IsStatOn(STAT_ON_BOOST) || IsStatOn(STAT_GIANT))
                    {
                        // 충돌한 방향을 전달해 준다
                        if (xObj.Object != null && _jellyking != null)
                        {
                            _tmpPos.Set(boundsObj.center - _jellyking.GetComponent<Renderer>().bounds.center);
                            _tmpPos.Normalize();

                            if (_tmpPos.x > 0)
                            {
                                _tmpPos.Set(0.5f, 0.5f, 0f);
                            }
                            else
                            {
                                _tmpPos.Set(-0.5f, 0.5f, 0f);
                            }
                        }
                        else
                        {
                            _tmpPos.Set(0.5f, 0.5f, 0f);
                        }

                        me.RemoveEnemy(_tmpPos);
                    }
                    else
                    {
                        bool filterSpike = true;
                        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

                        if (xObj.Type == BaseObject.ObjectType.EnemySpike)
                        {
                            // 위쪽방향 or hit not botton 일 경우, fall through (아무것도 안함)
                            if (_dirJellyking.y > epsilon || !IsHitJellykingBottomPart(xObj))
                            {
                                filterSpike = false;
                            }
                        }

                        if (filterSpike)
                        {
                            float damage = 0f;

                            if (me.GetDamage(ref damage))
                            {
                                _si.scrollVal = damage;
                                _si.act = Action.OnDamage;

                                if (xObj.Type == BaseObject.ObjectType.EnemyGhost)
                                {
                                    if (SoundManager.instance != null)
                                    {
                                        SoundManager.instance.PlayFx(FX.Damage1, true);
                                    }
                                }
                                else if (xObj.Type == BaseObject.ObjectType.EnemySpike)
                                {
                                    if (SoundManager.instance != null)
                                    {
                                        SoundManager.instance.PlayFx(FX.Damage2, true);
                                    }
                                }

                                OnJellykingActionCommand(_si);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Checks whether the object's box meets a band around the character's renderer centre, built
    /// with the scale and translation set on _tmpHMat below.
    /// </summary>
    private bool IsHitJellykingMiddlePart(BaseObject xObj)
    {
        if (_tmpRect != null && _tmpRectComp != null && _tmpPos != null && _tmpHMat != null)
        {
            Bounds boundsObj;

            boundsObj = Util.GetObjectBound(xObj.Object);

            // object (local)
            _tmpPos.Set(0f, 0f, 0f);
            _tmpRectComp.Set(_tmpPos.Vec, boundsObj.size.x, boundsObj.size.y);

            _tmpHMat.SetScale(1f, 0.3f, 1f);

            _tmpHMat.MakeIdentity();
            _tmpHMat.SetTranslation
            (
                boundsObj.center.x,
                boundsObj.center.y,
                0f
            );

            _tmpRectComp.Transform(_tmpHMat);

            // jellyking (local)
            _tmpRect.Set(_tmpPos.Vec, _jellyking.GetComponent<Renderer>().bounds.size.x, _jellyking.GetComponent<Renderer>().bounds.size.y);

            // middle part (local)

            _tmpHMat.MakeIdentity();
            _tmpHMat.SetScale(0.8f, 0.3f, 1f);
            _tmpHMat.SetTranslation
            (
                _jellyking.GetComponent<Renderer>().bounds.center.x,
                _jellyking.GetComponent<Renderer>().bounds.center.y,
                0f
            );

            _tmpRect.Transform(_tmpHMat);

            if (_tmpRect.IsIntersect(_tmpRectComp))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Never true while rising. The character box is narrowed by 12% of its width on each side. The
    /// object's top must lie between the character's bottom and last frame's height, lowered by
    /// half the height when the base snapshot is within half a height. The object must also overlap
    /// horizontally, so a fast fall cannot skip past a thin platform.
    /// </summary>
    private bool IsHitJellykingBottomPart(BaseObject xObj)
    {
        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

        if (_dirJellyking.y > epsilon)
        {
            return false;
        }

        if (_tmpRect != null && _tmpRectComp != null && _tmpPos != null && _tmpHMat != null)
        {
            Bounds boundsObj;
            float jellyBottom;
            float posMoveY;
            float diff;
            float halfHeight;
            float heightOffset;

            boundsObj = Util.GetObjectBound(xObj.Object);

            // bottom part jellyking (local)
            heightOffset = _jellyking.GetComponent<Renderer>().bounds.size.x * 0.12f;
            _tmpRect.Set(_jellyking.GetComponent<Renderer>().bounds.min.x + heightOffset, _jellyking.GetComponent<Renderer>().bounds.min.y,
                _jellyking.GetComponent<Renderer>().bounds.max.x - heightOffset, _jellyking.GetComponent<Renderer>().bounds.max.y);

            // object (local)
            _tmpRectComp.Set(boundsObj.min, boundsObj.max);

            jellyBottom = _tmpRect.Bottom();
            posMoveY = _posPrevMove.y;

            diff = Mathf.Abs(_jellyking.transform.position.y - _objectBase.Position.y);
            halfHeight = _jellyking.GetComponent<Renderer>().bounds.size.y / 2f;

            if (diff < halfHeight)
            {
                posMoveY -= halfHeight;
            }

            if (_tmpRect.Left() < _tmpRectComp.Right() && _tmpRect.Right() > _tmpRectComp.Left() && (_tmpRectComp.Top() >= jellyBottom && _tmpRectComp.Top() <= posMoveY))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Works out the squash. If one free-fall step times twice the jump height gives 0.6 against a
    /// body 1 unit tall, scaleY would be 0.4. The clamp raises that to 0.55. Width widens to 1/0.85
    /// of rest, about 1.18 times. The bounce starts in the pressure phase with a jump sound.
    /// </summary>
    private void OnBounce()
    {
        double alpha;
        float sizeY;
        float scaleY;

        float halfJumpDuration = JumpDuration;

        alpha = CalcFreeFallAmount(halfJumpDuration);
        sizeY = (float) (alpha * _jumpLength * _jumpScale * 2f);
        // axis Y로 용량이 커짐으로써 Y축은 압축...
        scaleY = 1f - (sizeY / _jellyking.GetComponent<Renderer>().bounds.size.y);
        if (scaleY < 0.55f) // 비율을 일정 수준으로 유지시키기 위해
        {
            scaleY = 0.55f;
            sizeY = _jellyking.GetComponent<Renderer>().bounds.size.y - (scaleY * _jellyking.GetComponent<Renderer>().bounds.size.y);
        }

        _scaleTarget.Set(_scaleOrg.x / 0.85f, _scaleOrg.y * scaleY, 1f);
        _scaleObjTarget.Set(_scaleObjOrg.x / 0.85f, _scaleObjOrg.y * scaleY, 1f);

        AddStat(STAT_BOUNCE_PRESSURE);
        _tmBounce = Time.time;

        if (SoundManager.instance != null)
        {
            if (IsStatOn(STAT_GIANT))
            {
                SoundManager.instance.PlayFx(FX.JumpHigh, true);
            }
            else
            {
                SoundManager.instance.PlayFx(FX.Jump, true);
            }
        }
    }

    /// <summary>
    /// Squash phase: the ratio runs from 1 down to 0 and the scale moves from rest to target. The
    /// body is lowered by half the height lost, so its bottom stays on the surface. When done, the
    /// exact target is set and the timer restarts for the release phase.
    /// </summary>
    private void OnBounceMotion(float elasticDuration)
    {
        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

        if (_tmBounce > epsilon)
        {
            float elem;
            float heightPrior;
            float heightDiff;
            double writhingVal = 1 - Util.GetInterpRatio(_tmBounce, elasticDuration, false);

            if (writhingVal <= 0)
            {
                heightPrior = _tmpSize.y;
                _jellyking.transform.localScale = _scaleTarget.Vec;
                _tmBounce = Time.time;

                RemoveStat(STAT_BOUNCE_PRESSURE);
                AddStat(STAT_BOUNCE_RELEASE);
            }
            else
            {
                _tmpSize.Set(_jellyking.transform.localScale);
                heightPrior = _tmpSize.y;

                heightDiff = _scaleOrg.y - _scaleTarget.y;
                _tmpSize.y = _scaleTarget.y + (float) (heightDiff * writhingVal);

                heightDiff = _scaleTarget.x - _scaleOrg.x;
                _tmpSize.x = _scaleTarget.x - (float) (heightDiff * writhingVal);

                _jellyking.transform.localScale = _tmpSize.Vec;
            }

            elem = _objectBase.BBox.Height() * (heightPrior - _jellyking.transform.localScale.y);
            _tmpPos.Set(_jellyking.transform.position);
            _tmpPos.y -= elem / 2f;
            _jellyking.transform.position = _tmpPos.Vec;
        }
    }

    /// <summary>
    /// Release phase: the scale moves back from target to rest and the body rises by half the
    /// height regained. When done, the rest scale is restored, the timer clears and
    /// OnTurnOver(false) starts the next jump.
    /// </summary>
    private void ReleaseBouncePressure(float elasticDuration)
    {
        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

        if (_tmBounce > epsilon)
        {
            float elem;
            float heightPrior;
            float heightDiff;

            // The release curve uses the flag set to true. Values run from -1 toward 0, and the +1
            // below maps them to 0..1 for the lerp.
            double writhingVal = Util.GetInterpRatio(_tmBounce, elasticDuration, true);

            if (writhingVal <= -1)
            {
                heightPrior = _jellyking.transform.localScale.y;
                _jellyking.transform.localScale = _scaleOrg.Vec;
                _scaleTarget.Set(_scaleOrg.Vec);
                _tmBounce = 0;

                RemoveStat(STAT_BOUNCE_RELEASE);

                OnTurnOver(false);
            }
            else
            {
                writhingVal += 1;
                _tmpSize.Set(_jellyking.transform.localScale);
                heightPrior = _tmpSize.y;

                heightDiff = _scaleOrg.y - _scaleTarget.y;
                _tmpSize.y = _scaleTarget.y + (float) (heightDiff * writhingVal);

                heightDiff = _scaleTarget.x - _scaleOrg.x;
                _tmpSize.x = _scaleTarget.x - (float) (heightDiff * writhingVal);

                _jellyking.transform.localScale = _tmpSize.Vec;
            }

            elem = _objectBase.BBox.Height() * (_jellyking.transform.localScale.y - heightPrior);
            _tmpPos.Set(_jellyking.transform.position);
            _tmpPos.y += elem / 2f;
            _jellyking.transform.position = _tmpPos.Vec;
        }
    }

    /// <summary>
    /// Presses the flower the same way as the body, in step with the character's squash. The
    /// flower's centre drops by half its height loss, its top by the full amount, so the character
    /// is lowered by the full amount to stay on top.
    /// </summary>
    private void OnObjectPressure(float elasticDuration)
    {
        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

        if (_lastPressureObj != null && _lastPressureObj.Object != null)
        {
            if (_tmBounce > epsilon)
            {
                float elem;
                float heightPrior;
                float heightDiff;
                double writhingVal = 1 - Util.GetInterpRatio(_tmBounce, elasticDuration, false);

                if (writhingVal <= 0)
                {
                    heightPrior = _lastPressureObj.Object.transform.localScale.y;
                    _lastPressureObj.Object.transform.localScale = _scaleObjTarget.Vec;
                }
                else
                {
                    _tmpSize.Set(_lastPressureObj.Object.transform.localScale);
                    heightPrior = _tmpSize.y;

                    heightDiff = _scaleObjOrg.y - _scaleObjTarget.y;
                    _tmpSize.y = _scaleObjTarget.y + (float) (heightDiff * writhingVal);

                    heightDiff = _scaleObjTarget.x - _scaleObjOrg.x;
                    _tmpSize.x = _scaleObjTarget.x - (float) (heightDiff * writhingVal);

                    _lastPressureObj.Object.transform.localScale = _tmpSize.Vec;
                }

                elem = _lastPressureObj.BBox.Height() * (heightPrior - _lastPressureObj.Object.transform.localScale.y);
                _tmpPos.Set(_lastPressureObj.Object.transform.position);
                _tmpPos.y -= elem / 2f;
                _lastPressureObj.Object.transform.position = _tmpPos.Vec;

                _tmpPos.Set(_jellyking.transform.position);
                _tmpPos.y -= elem;
                _jellyking.transform.position = _tmpPos.Vec;
            }
        }
    }

    /// <summary>
    /// Restores the flower's shape and lifts the character with its top. On completion the flower
    /// is released (set to null) and the boost sound plays.
    /// </summary>
    private void ReleaseObjectPressure(float elasticDuration)
    {
        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

        if (_lastPressureObj != null && _lastPressureObj.Object != null)
        {
            if (_tmBounce > epsilon)
            {
                float elem;
                float heightPrior;
                float heightDiff;

                double writhingVal = Util.GetInterpRatio(_tmBounce, elasticDuration, true);

                bool newpressure = false;

                if (writhingVal <= -1)
                {
                    heightPrior = _lastPressureObj.Object.transform.localScale.y;
                    _lastPressureObj.Object.transform.localScale = _scaleObjOrg.Vec;

                    newpressure = true;
                }
                else
                {
                    writhingVal += 1;
                    _tmpSize.Set(_lastPressureObj.Object.transform.localScale);
                    heightPrior = _tmpSize.y;

                    heightDiff = _scaleObjOrg.y - _scaleObjTarget.y;
                    _tmpSize.y = _scaleObjTarget.y + (float) (heightDiff * writhingVal);

                    heightDiff = _scaleObjTarget.x - _scaleObjOrg.x;
                    _tmpSize.x = _scaleObjTarget.x - (float) (heightDiff * writhingVal);

                    _lastPressureObj.Object.transform.localScale = _tmpSize.Vec;
                }

                elem = _lastPressureObj.BBox.Height() * (_lastPressureObj.Object.transform.localScale.y - heightPrior);
                _tmpPos.Set(_lastPressureObj.Object.transform.position);
                _tmpPos.y += elem / 2f;
                _lastPressureObj.Object.transform.position = _tmpPos.Vec;

                _tmpPos.Set(_jellyking.transform.position);
                _tmpPos.y += elem;
                _jellyking.transform.position = _tmpPos.Vec;

                if (newpressure)
                {
                    _lastPressureObj = null;

                    if (SoundManager.instance != null)
                    {
                        SoundManager.instance.PlayFx(FX.TakeBoost, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts the fall from the current point, ends ninja and overwhelming, and shows the dizzy
    /// face.
    /// </summary>
    private void StartFreeFall()
    {
        UserDataManager.instance.AddStat(UserDataManager.UserStat.FreeFall);

        OnMove();

        _posMove.Reset();

        StopNinja();
        StopOverwhelming();
        ChangeEmotionDizzy();
    }

    private void StopFreeFall()
    {
        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.FreeFall);
    }

    /// <summary>
    /// Spins 180 / (fps / 2) degrees per frame through the rigidbody, clockwise when the last input
    /// was to the right. It stops at 180 degrees or game over.
    /// </summary>
    private IEnumerator StartJellykingRotate()
    {
        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
        float fps = Constants.AppSetting._targetFps;
        float slicedDegree = 180f / (fps * 0.5f); // 180 degree에서 fps / 2 만큼 시간을 두고 돌아가는 size... 1초를 초당 60 프레임으로 설정했다면 30 프레임동안 180 degree가 증가...

        if (_dirJellyking.x > epsilon)
        {
            slicedDegree *= -1;
        }

        while (_jellyking.GetComponent<Rigidbody2D>() != null && UserDataManager.instance.IsStatOn(UserDataManager.UserStat.GameOver) == false)
        {
            if (Mathf.Abs(_jellyking.GetComponent<Rigidbody2D>().rotation) < 180f)
            {
                _jellyking.GetComponent<Rigidbody2D>().MoveRotation(_jellyking.GetComponent<Rigidbody2D>().rotation + slicedDegree);
            }
            else
            {
                break;
            }

            yield return null;
        }

        yield break;
    }

    /// <summary>
    /// Moves the body below the screen, stops play and marks the game over.
    /// </summary>
    private void OnGameOver()
    {
        if (_jellyking != null)
        {
            _tmpPos.Set(_jellyking.transform.position);

            _tmpPos.y = _rectClient.Bottom() - _jellyking.GetComponent<Renderer>().bounds.size.y;
            _jellyking.transform.position = _tmpPos.Vec;
        }

        RemoveStat(STAT_PLAYING);

        if (IsStatOn(STAT_PERFORM_STARTITEM))
        {
            RemoveStat(STAT_PERFORM_STARTITEM);
        }

        UserDataManager.instance.ResetStartItem();
        UserDataManager.instance.AddStat(UserDataManager.UserStat.GameOver);
    }

    /// <summary>
    /// Death: normal eyes come back for the die face, the spin starts, the dead count rises, and
    /// the pets are detached and moved 10 units above the top. The listener gets OnGameOver.
    /// </summary>
    private void OnJellykingDie()
    {
        if (_jellyParts[(int)JellyPart.Eye] != null && _jellyParts[(int)JellyPart.Eyes] != null)
        {
            if (!_jellyParts[(int)JellyPart.Eye].activeSelf)
            {
                _jellyParts[(int)JellyPart.Eye].SetActive(true);
            }

            if (_jellyParts[(int)JellyPart.Eyes].activeSelf)
            {
                _jellyParts[(int)JellyPart.Eyes].SetActive(false);
            }
        }

        if (SoundManager.instance != null)
        {
            SoundManager.instance.PlayFx(FX.Fall, true);
        }

        ChangeEmotionDie();
        StartCoroutine("StartJellykingRotate");

        UserDataManager.instance.DeadCount ++;

        _tmpPos.Set(0f, this._rectClient.Top() + 10f, 0f);

        foreach (BaseObject bo in _objectBase.Children)
        {
            bo.Object.transform.parent = _petRepo.transform;
            bo.Object.transform.position = _tmpPos.Vec;
        }

        if (OnJellykingActionCommand != null)
        {
            _si.act = Action.OnGameOver;

            OnJellykingActionCommand(_si);
        }
    }

    /// <summary>
    /// Reaction to items queued by OnHitItem, skipped while one is running. The edge tests below
    /// compare the character with the union box of those items. If all four edge midpoints are
    /// outside while all four corners are inside, it relaunches upward instead of pushing.
    /// Otherwise a downward push turns it to fall, or pauses jumping during a stage change, and a
    /// sideways push inside the screen freezes input until the push ends.
    /// </summary>
    private void OnReact()
    {
        if (!UserDataManager.instance.IsStatOn(UserDataManager.UserStat.OnReact))
        {
            bool needUp = false;
            float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

            Renderer jellyRenderer = _jellyking.GetComponent<Renderer>() != null ? _jellyking.GetComponent<Renderer>() : _jellyking.GetComponentInChildren<Renderer>();

            _tmpRect.Set(jellyRenderer.bounds.min, jellyRenderer.bounds.max);

            _tmpRectComp.Reset();

            foreach (BaseObject bo in _tmpObjs)
            {
                Renderer boRenderer = bo.Object.GetComponent<Renderer>() != null ? bo.Object.GetComponent<Renderer>() : bo.Object.GetComponentInChildren<Renderer>();

                _tmpRectComp.Expand(boRenderer.bounds.min);
                _tmpRectComp.Expand(boRenderer.bounds.max);
            }

            // 닿는 shape쪽의 edge에 하나의 지점이라도 추가로 닿는가? > true
            // edge중 하나의 지점이라도 떨어져 있는 edge가 있는가?
            if (GetCastNormalCenter(jellyRenderer, ref _reactVec) == 0)
            {
                if (GetCastNormalCorner(jellyRenderer, ref _reactVec) == 4)
                {
                    needUp = true;
                }
            }

            if (_tmpRect.IsIntersect(_tmpRectComp))
            {
                if (needUp)
                {
                    ForceGoingUp();
                }
                else
                {
                    _reactVec.Set(_reactVec.Vec * 0.75f);

                    if (Mathf.Abs(_reactVec.x) > 0 || Mathf.Abs(_reactVec.y) > 0)
                    {
                        if (_reactVec.y < 0)
                        {
                            if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.StageChanging))
                            {
                                UserDataManager.instance.AddStat(UserDataManager.UserStat.PauseJumping);
                            }
                            else
                            {
                                RemoveAllJetPackStat();
                                OnRevertCostume();

                                OnTurnOver();
                            }
                        }

                        if (Mathf.Abs(_reactVec.x) > epsilon)
                        {
                            if (RectClient.IsInside(jellyRenderer.bounds.center))
                            {
                                UserDataManager.instance.AddStat(UserDataManager.UserStat.OnFreezing);
                            }
						}

						_tmReact = Time.time;
                        _posPrevReact.Set(0f, 0f, 0f);

                        UserDataManager.instance.AddStat(UserDataManager.UserStat.OnReact);
                    }
                }
            }
        }

		_tmpObjs.Clear();
    }

    /// <summary>
    /// Ends a knock-back: clears the push, input freeze and any paused jump.
    /// </summary>
    private void ResetReact()
    {
        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.OnReact);

        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.OnFreezing);
        if (UserDataManager.instance.IsStatOn(UserDataManager.UserStat.PauseJumping))
        {
            UserDataManager.instance.RemoveStat(UserDataManager.UserStat.PauseJumping);
        }
        _tmReact = 0;
        _posPrevReact.Set(0f, 0f, 0f);
        _reactVec.Set(0f, 0f, 0f);
    }

    /// <summary>
    /// Tests the four edge midpoints of the character box against _tmpRectComp. Each point outside
    /// adds its outward unit normal and the count of points inside is returned. Callers pass
    /// _reactVec, so the reset and the sums act on the same vector. For example, only the top
    /// midpoint outside gives (0, 1) and returns 3.
    /// </summary>
    private int GetCastNormalCenter(Renderer jellyRenderer, ref Vector3f reactVec)
    {
        int i;
        int result = 0;

        reactVec.Set(0f, 0f, 0f);

        for (i = 0; i < 4; i++)
        {
            switch (i)
            {
                case 0:
                    _tmpPos.Set(jellyRenderer.bounds.center.x, jellyRenderer.bounds.min.y, 0f);
                    _tmpVec.Set(0, -1f, 0f);
                    break;
                case 1:
                    _tmpPos.Set(jellyRenderer.bounds.max.x, jellyRenderer.bounds.center.y, 0f);
                    _tmpVec.Set(1f, 0f, 0f);
                    break;
                case 2:
                    _tmpPos.Set(jellyRenderer.bounds.center.x, jellyRenderer.bounds.max.y, 0f);
                    _tmpVec.Set(0, 1f, 0f);
                    break;
                case 3:
                    _tmpPos.Set(jellyRenderer.bounds.min.x, jellyRenderer.bounds.center.y, 0f);
                    _tmpVec.Set(-1f, 0f, 0f);
                    break;
            }

            if (_tmpRectComp.IsOutside(_tmpPos.Vec))
            {
                _reactVec.Set(_reactVec.Vec + _tmpVec.Vec);
                result++;
            }
        }

        return 4 - result;
    }

    /// <summary>
    /// Same test at the four corners, adding half-diagonal directions such as (-0.5, -0.5) for the
    /// lower left. It likewise returns the number of corners inside.
    /// </summary>
    private int GetCastNormalCorner(Renderer jellyRenderer, ref Vector3f reactVec)
    {
        int i;
        int result = 0;

        reactVec.Set(0, 0, 0);

        for (i = 0; i < 4; i++)
        {
            switch (i)
            {
                case 0:
                    _tmpPos.Set(jellyRenderer.bounds.min);
                    _tmpVec.Set(-0.5f, -0.5f, 0f);
                    break;
                case 1:
                    _tmpPos.Set(jellyRenderer.bounds.max.x, jellyRenderer.bounds.min.y, 0f);
                    _tmpVec.Set(0.5f, -0.5f, 0f);
                    break;
                case 2:
                    _tmpPos.Set(jellyRenderer.bounds.max);
                    _tmpVec.Set(0.5f, 0.5f, 0f);
                    break;
                case 3:
                    _tmpPos.Set(jellyRenderer.bounds.min.x, jellyRenderer.bounds.max.y, 0f);
                    _tmpVec.Set(-0.5f, 0.5f, 0f);
                    break;
            }

            if (_tmpRectComp.IsOutside(_tmpPos.Vec))
            {
                _reactVec.Set(_reactVec.Vec + _tmpVec.Vec);
                result++;
            }
        }

        return 4 - result;
    }

    /// <summary>
    /// Returns every pet that still has a scene object to the pool and forgets the platform it was
    /// following.
    /// </summary>
    private void ResetPet()
    {
        for (int i = 0; i < _objectBase.Children.size; i++)
        {
            if (_objectBase.Children[i].Object != null)
            {
                GameDataManager.instance.ReturnObject(_objectBase.Children[i]);
            }
        }
        _objectBase.Children.Clear();
        _petBase = null;
    }

    /// <summary>
    /// Starts pets following one by one, about 0.1 s apart, beginning one frame later.
    /// </summary>
    private IEnumerator StartPetFollow()
    {
        float tmDelta = 0;
        float interval = 0.1f;
        float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;

        foreach (BaseObject bo in _objectBase.Children)
        {
            yield return null;

            while (tmDelta > epsilon)
            {
                tmDelta -= Time.deltaTime;
                yield return null;
            }

            Pet pet = (Pet)bo;

            pet.StartFollow(_petRepo.transform);
            tmDelta = interval;
        }
    }

    /// <summary>
    /// Collider size is the world bounds divided by the local scale, because BoxCollider2D size is
    /// scaled with the object: bounds 2 at scale 2 give 1. The map box is then set around the
    /// origin with that size.
    /// </summary>
    private void FitColliderSize()
    {
        Renderer objectRenderer = Util.GetObjectRenderer(_jellyking.gameObject);
        BoxCollider2D selfCollider = _jellyking.gameObject.GetComponent<BoxCollider2D>();

        if (objectRenderer != null && selfCollider != null)
        {
            _tmpVec.Set(objectRenderer.bounds.size.x / _jellyking.gameObject.transform.localScale.x, objectRenderer.bounds.size.y / _jellyking.gameObject.transform.localScale.y, 0f);
            selfCollider.size = _tmpVec.Vec;

            _tmpVec.Set(0f, 0f, 0f);

            _objectBase.BBox.Set(_tmpVec.Vec, selfCollider.size.x, selfCollider.size.y);
        }
    }

    /// <summary>
    /// Turns a lobby start item into its in-game type and reuses the gain method.
    /// STAT_PERFORM_STARTITEM is added afterwards, so this first gain passes the start-item guards
    /// that refuse later pickups.
    /// </summary>
    private void ApplyStartItemForInGame(MapItem mi)
    {
        if (mi.Type == BaseObject.ObjectType.JetPackLobby)
        {
            mi.Type = BaseObject.ObjectType.Jetpack;
            OnGainJetpack(mi);
            AddStat(STAT_PERFORM_STARTITEM);
            if (SoundManager.instance != null)
            {
                SoundManager.instance.PlayFx(FX.TakeRocket, true);
            }
        }
        else if (mi.Type == BaseObject.ObjectType.MagnetLobby)
        {
            mi.Type = BaseObject.ObjectType.Magnet;
            OnGainMagnet(mi);
            AddStat(STAT_PERFORM_STARTITEM);
            if (SoundManager.instance != null)
            {
                SoundManager.instance.PlayFx(FX.TakeMagnet, true);
            }
        }
        else if (mi.Type == BaseObject.ObjectType.OverwhelmingLobby)
        {
            mi.Type = BaseObject.ObjectType.Overwhelming;
            OnGainOverwhelming(mi);
            AddStat(STAT_PERFORM_STARTITEM);
        }
        else if (mi.Type == BaseObject.ObjectType.NinjaLobby)
        {
            mi.Type = BaseObject.ObjectType.Ninja;
            OnGainNinja(mi);
            AddStat(STAT_PERFORM_STARTITEM);
            if (SoundManager.instance != null)
            {
                SoundManager.instance.PlayFx(FX.TakeNinja, true);
            }
        }
    }

    public void SetJellykingNoJump()
    {
        AddStat(STAT_JELLYKING_NOJUMP);
    }

    public void ResetJellykingNoJump()
    {
        RemoveStat(STAT_JELLYKING_NOJUMP);
    }

    public bool IsJellykingNoJump()
    {
        return IsStatOn(STAT_JELLYKING_NOJUMP);
    }


    /// <summary>
    /// Starts play and the stage clock. The start item is applied once and then cleared.
    /// </summary>
    public void SetPlaying()
    {
        AddStat(STAT_PLAYING);
        _tmElapsedStage = Time.time;

        if (UserDataManager.instance.StartItem != null)
        {
            MapItem mi = UserDataManager.instance.StartItem;
            ApplyStartItemForInGame(mi);
        }

        UserDataManager.instance.ResetStartItem();
    }

    public void ResetPlaying()
    {
        RemoveStat(STAT_PLAYING);
    }

    public bool IsPlaying()
    {
        return IsStatOn(STAT_PLAYING);
    }

    /// <summary>
    /// Continue after death. Position, parts, scale and jump defaults are reset as in Reset, but
    /// user data and avatar are kept. The map's centre and bottom lines move back to the client
    /// area. All status bits are cleared, then PLAYING and RESURRECTION are set.
    /// </summary>
    public void OnResurrection()
    {
        float scale = _commonDef != null ? _commonDef.mapConfig._commonScale : 1.0f;

        StopCoroutine("StartJellykingRotate");
        StopCoroutine("StartPetFollow");
        if (_scaleTweenCoroutine != null)
        {
            StopCoroutine(_scaleTweenCoroutine);
        }

        _scaleOrg.Set(scale, scale, 1f);
        _scaleObjOrg.Set(scale, scale, 1f);

        if (_jellyking != null)
        {
            // reposition
            if (RectClient != null)
            {
                _tmpPos.Set(0f, RectClient.Bottom() + (_jellyking.GetComponent<Renderer>().bounds.size.y / 2f), 0f);
                _jellyking.transform.localPosition = _tmpPos.Vec;
            }

            RevertColorNormal();

            _jellyking.transform.localScale = _scaleOrg.Vec;
            _jellyking.transform.localRotation = Quaternion.identity;
            if (_objectBase != null)
            {
                _objectBase.Object = this.gameObject;
                _objectBase.Position.Set(_jellyking.transform.position);
                _objectBase.BBox.Set(_jellyking.GetComponent<Renderer>().bounds.min, _jellyking.GetComponent<Renderer>().bounds.max);
                _objectBase.Layer = LayerMask.NameToLayer("Jellyking");
            }

            if (_jellyParts != null)
            {
                if (_jellyParts[(int)JellyPart.Effect] != null)
                {
                    _jellyParts[(int)JellyPart.Effect].GetComponent<Renderer>().enabled = false;
                }

                if (_jellyParts[(int)JellyPart.Eye] != null)
                {
                    _jellyParts[(int)JellyPart.Eye].SetActive(true);
                }

                if (_jellyParts[(int)JellyPart.Mouth] != null)
                {
                    _jellyParts[(int)JellyPart.Mouth].SetActive(true);
                }

                if (_jellyParts[(int)JellyPart.Eyes] != null)
                {
                    _jellyParts[(int)JellyPart.Eyes].SetActive(false);
                }

                RevertEmotion();
                RevertTrail();
            }
        }

        _posMove.Set(0f, 0f, 0f);
        _reactVec.Set(0f, 0f, 0f);

        _tmStart = 0f;
        _tmBounce = 0f;
        _tmReact = 0f;

        _dirJellyking.Set(0f, 1f, 0f);

        JumpLength = 4f;
        JumpDuration = 0.43f;
        JumpScale = 1f;

        _jumpDuration = JumpDuration;
        _jumpScale = JumpScale;
        _magnetRadius = MagnetRadius;

        _propMap.CenterLine = RectClient.Center().y;
        _propMap.BottomLine = RectClient.Bottom();

        ResetStat();

        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.JellykingDead);
        UserDataManager.instance.RemoveStat(UserDataManager.UserStat.FreeFall);

        AddStat(STAT_PLAYING);
        AddStat(STAT_RESURRECTION);
    }

    public bool IsResurrection()
    {
        return IsStatOn(STAT_RESURRECTION);
    }

    /// <summary>
    /// Only one continue is allowed: UpdateScore sets STAT_DID_RESURRECTION once the revived
    /// character climbs back.
    /// </summary>
    public bool IsAvailableToContinue()
    {
        return !IsStatOn(STAT_DID_RESURRECTION);
    }

    public void StopEyeAnimation()
    {
        if (_animators != null && _animators[(int)JellyPart.Eye] != null)
        {
            _animators[(int)JellyPart.Eye].enabled = false;
        }
    }

    public void StartEyeAnimation()
    {
        if (_animators != null && _animators[(int)JellyPart.Eye] != null)
        {
            _animators[(int)JellyPart.Eye].enabled = true;
        }
    }

    //--------------------------------------------------------------
    // STAT
    //--------------------------------------------------------------
    // player status
    private const int STAT_NONE                                     = 0x00000000;
    /// <summary>
    /// Bits of _status, separate from UserDataManager's flags. Two entries are masks rather than
    /// single bits: STAT_ON_BOOST = FIRE | DEACCEL (0x100 | 0x200) and STAT_ON_BOUNCE = PRESSURE |
    /// RELEASE (0x400 | 0x800). IsStatOn with either mask is true in either phase, and RemoveStat
    /// clears both bits.
    /// </summary>
    private const int STAT_JELLYKING_NOJUMP                         = 0x10000000;
    private const int STAT_PLAYING                                  = 0x00000001;
    private const int STAT_GIANT                                    = 0x00000010;
    private const int STAT_GIANT_FADEOUT                            = 0x00000020;
    private const int STAT_MAGNET                                   = 0x00000040;
    private const int STAT_MAGNET_FADEOUT                           = 0x00000080;
    private const int STAT_ON_BOOST                                 = 0x00000300;
    private const int STAT_BOOST_FIRE                               = 0x00000100;
    private const int STAT_BOOST_DEACCEL                            = 0x00000200;
    private const int STAT_ON_BOUNCE                                = 0x00000C00;
    private const int STAT_BOUNCE_PRESSURE                          = 0x00000400;
    private const int STAT_BOUNCE_RELEASE                           = 0x00000800;
    private const int STAT_PERFORM_STARTITEM		                    = 0x00001000;
    private const int STAT_FIT_COLLIDER                             = 0x00002000;
    private const int STAT_RESURRECTION                             = 0x00004000;
    private const int STAT_DID_RESURRECTION                         = 0x00008000;
    private const int STAT_NO_HIT_ITEM                              = 0x00010000;       // 하이브리드 노말젤리킹이 부스트 아이템을 획득하지 않도록 설정.

    private int _status;

    public int GetStat()
    {
        return _status;
    }

    /// <summary>
    /// True when any bit of the mask is set.
    /// </summary>
    public bool IsStatOn(int checkStat)
    {
        return (_status & checkStat) != 0 ? true : false;
    }

    /// <summary>
    /// True only when every bit of the mask is set, so IsStatMultiOn(STAT_ON_BOOST) needs both
    /// boost phases at once.
    /// </summary>
    public bool IsStatMultiOn(int checkStat)
    {
        return (_status & checkStat) == checkStat ? true : false;
    }

    public void AddStat(int add)
    {
        _status |= add;
    }

    public void RemoveStat(int del)
    {
        _status &= ~del;
    }

    public void ResetStat()
    {
        _status = STAT_NONE;
    }
}
