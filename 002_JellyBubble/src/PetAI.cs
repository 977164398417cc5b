/// <summary>
/// Drives a pet's motion as a frame-by-frame state machine held in a bit-flag field. StartFollow
/// takes the next arc from the pet's trajectory queue and sets GoingUp. Update then moves the pet
/// along the curve to the peak, switches to GoingDown, lands, and calls StartFollow again to chain
/// any further queued arcs. With no arc in progress, Update starts random idle tweens, and
/// OnCompleteIdle, called by iTween when a tween finishes, continues or clears them. While an idle
/// tween runs and the pet is outside RectClient, LostParent is raised on every frame. StopAllAI
/// clears every flag.
/// </summary>
public class PetAI : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// Each value is a separate bit, so several states can be on at once and passed together as a
    /// mask.
    /// </summary>
    public enum PetStat : int
    {
        None = 0x00000,

        GoingUp = 0x00001,
        GoingDown = 0x00002,

        Dead = 0x00004,
        Removed = 0x00008,

        IdleMove = 0x00010,
        IdleJumpUp = 0x00020,
        IdleJumpDown = 0x00040,

        StartFollow = 0x00100,
    }

    private const float _durationUp = 0.35f;                            // 상승초(속도는 변하지만 시간은 같다..)
    private const float _durationDown = 0.25f;                          // 하강초
    private const float _idleJumpRate = 0.4f;

    private PetStat _status;
    private float _tmStart;
    private TrajectoryPos _currTraj;
    private Vector3f[] _tmpPos;

    private Pet _self;

    public Pet Self
    {
        get { return _self; }
        set { _self = value; }
    }

    private void Awake()
    {
        _currTraj = new TrajectoryPos();
        _tmpPos = new Vector3f[]{new Vector3f(), new Vector3f()};
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (Self.Object != null)
        {
            if (IsStatOn(PetStat.StartFollow) && IsStatOn(PetStat.Removed) == false && IsStatOn(PetStat.Dead) == false)
            {
                if (IsStatOn(PetStat.GoingUp) == true)
                {
                    // A false return from CalcCurveVector2 is treated as the end of the rising
                    // leg. The pet is then snapped to the peak and the clock restarted, so the
                    // falling leg is timed from zero.
                    if (JellyBubble.Util.CalcCurveVector2(ref _tmpPos[0], _tmStart, _durationUp, _currTraj.PosStart, _currTraj.PosPeak) == true)
                    {
                        transform.position = _tmpPos[0].Vec;
                    }
                    else
                    {
                        transform.position = _currTraj.PosPeak.Vec;
                        _tmStart = UnityEngine.Time.time;

                        RemoveStat(PetStat.GoingUp);
                        AddStat(PetStat.GoingDown);
                    }
                }
                else if(IsStatOn(PetStat.GoingDown) == true)
                {
                    UnityEngine.Bounds objRenderBoundPos = JellyBubble.Util.GetObjectBound(gameObject);
                    // The landing point adds half the pet's own render height on top of PosEnd,
                    // which ReserveFollow already raised by half the target's height, so the pet
                    // ends up resting on the target.
                    _tmpPos[1].Set(_currTraj.PosEnd.Vec);
                    _tmpPos[1].y += objRenderBoundPos.size.y / 2f;

                    if (JellyBubble.Util.CalcCurveVector2(ref _tmpPos[0], _tmStart, _durationDown, _currTraj.PosPeak, _tmpPos[1], true) == true)
                    {
                        transform.position = _tmpPos[0].Vec;
                    }
                    else
                    {
                        transform.position = _tmpPos[1].Vec;
                        // If no further arc is queued, StartFollow leaves only the StartFollow
                        // flag on, and the following frames fall through to the idle branch.
                        RemoveStat(PetStat.GoingDown);
                        // 다음 큐가 있는지 확인한다.
                        StartFollow();
                    }
                }
                else if (IsStatOn(PetStat.IdleMove) == false && IsStatOn(PetStat.IdleJumpUp | PetStat.IdleJumpDown) == false)
                {
                    // A new idle action starts only when IdleMove, IdleJumpUp and IdleJumpDown are
                    // all off, that is, after the previous idle tween has completed. A draw below
                    // 0.4 gives a hop of 0.15 in local coordinates; otherwise the pet wanders, so
                    // about 40% of idle actions are hops.
                    float jumpRate = UnityEngine.Random.Range(0f, 1f);
                    if (jumpRate < _idleJumpRate)
                    {
                        // 제자리 점프 구나..기다리다, 아래로 점프 
                        _tmpPos[0].Set(transform.localPosition);
                        _tmpPos[0].y += 0.15f;
                        iTween.MoveTo(Self.Object,
                            iTween.Hash("position", _tmpPos[0].Vec,
                                        "isLocal", true,
                                        "speed", 1.5f,
                                        "easetype", iTween.EaseType.linear,
                                        "onComplete", "OnCompleteIdle",
                                        "oncompletetarget", gameObject));

                        AddStat(PetStat.IdleJumpUp);
                    }
                    else
                    {
                        // 무작위로 움직인다. 
                        float xPos;
                        float yPos;

                        UnityEngine.Bounds objRenderBoundPos = JellyBubble.Util.GetObjectBound(gameObject);
                        // The wander target is local to the parent: x is random within plus or
                        // minus MoveRange.x, and y is fixed at MoveRange.y plus half the pet's
                        // height. With MoveRange (1, 0.5) and a height of 0.4, the pet drifts to
                        // some x in [-1, 1] at y 0.7.
                        xPos = UnityEngine.Random.Range(-_currTraj.MoveRange.x, _currTraj.MoveRange.x);
                        yPos = _currTraj.MoveRange.y + objRenderBoundPos.size.y / 2f;

                        _tmpPos[0].Set(xPos, yPos, 0f);

                        iTween.MoveTo(Self.Object,
                            iTween.Hash("position", _tmpPos[0].Vec,
                                        "isLocal", true,
                                        "speed", 0.7f,                 // idle이므로, 느리게
                                        "easetype", iTween.EaseType.linear,
                                        "onComplete", "OnCompleteIdle",
                                        "oncompletetarget", gameObject));

                        AddStat(PetStat.IdleMove);
                    }
                }
                else if (Self.RectClient.IsInside(transform.position) == false)
                {
                    // 날라왔는데 플레이어가 없으면 없어저버러리입니다. 
                    if (Self.OnPetActionCommand != null)
                        Self.OnPetActionCommand(Pet.Action.LostParent, Self);
                }
            }
        }
    }

    /// <summary>
    /// After the upward hop, the downward hop is started and IdleJumpDown is set. The final
    /// RemoveStat then clears IdleJumpUp, leaving only IdleJumpDown until the second completion
    /// clears it. A finished wander just clears IdleMove.
    /// </summary>
    private void OnCompleteIdle()
    {
        if (IsStatOn(PetStat.IdleJumpUp))
        {
            _tmpPos[0].Set(transform.localPosition);
            _tmpPos[0].y -= 0.15f;
            iTween.MoveTo(Self.Object,
                            iTween.Hash("position", _tmpPos[0].Vec,
                                        "isLocal", true,
                                        "speed", 1.5f,
                                        "easetype", iTween.EaseType.linear,
                                        "onComplete", "OnCompleteIdle",
                                        "oncompletetarget", gameObject));
            AddStat(PetStat.IdleJumpDown);
        }
        else if (IsStatOn(PetStat.IdleJumpDown))
        {
            RemoveStat(PetStat.IdleJumpDown);
        }

        RemoveStat(PetStat.IdleMove | PetStat.IdleJumpUp);
    }

    /// <summary>
    /// Moves the pet to a local position at speed 2.5 with no completion callback and no flag
    /// change. FollowUniformSpeed differs by using world coordinates at speed 4.5.
    /// </summary>
    public void Wakeup(Vector3f position)
    {
        iTween.MoveTo(Self.Object,
                        iTween.Hash("position", position.Vec,
                                    "isLocal", true,
                                    "speed", 2.5f,
                                    "easetype", iTween.EaseType.linear));                  
    }

    public void FollowUniformSpeed(Vector3f position)
    {
        iTween.MoveTo(Self.Object,
                        iTween.Hash("position", position.Vec,
                                    "isLocal", false,
                                    "speed", 4.5f,
                                    "easetype", iTween.EaseType.linear));
    }

    public void StartFollow()
    {
        // The front arc is read before Pop. The idle flags are cleared so that the curve branch of
        // Update takes over, and _tmStart marks the start of the rising leg.
        if (Self.TrajectoryQueue.Size() > 0)
        {
            _currTraj = Self.TrajectoryQueue.Front();
            Self.TrajectoryQueue.Pop();

            AddStat(PetStat.GoingUp);
            RemoveStat(PetStat.IdleMove | PetStat.IdleJumpUp | PetStat.IdleJumpDown);
            _tmStart = UnityEngine.Time.time;
        }

        if (IsStatOn(PetStat.StartFollow) == false)
            AddStat(PetStat.StartFollow);
    }

    public void StopAllAI()
    {
        iTween.Stop(Self.Object);
        _tmStart = 0f;
        // Clearing every flag, StartFollow included, leaves Update doing nothing until StartFollow
        // is called again.
        _status = PetStat.None;
    }

    public bool IsStatOn(PetStat checkStat)
    {
        // True when any bit of checkStat is on: IsStatOn(IdleJumpUp | IdleJumpDown) is true if
        // either is set, whereas IsStatMultiOn needs both.
        return ((_status & checkStat) != 0) ? true : false;
    }

    public bool IsStatMultiOn(PetStat checkStat)
    {
        return ((_status & checkStat) == checkStat) ? true : false;
    }

    public void AddStat(PetStat add)
    {
        _status |= add;
    }

    public void RemoveStat(PetStat del)
    {
        _status &= ~del;
    }
}
