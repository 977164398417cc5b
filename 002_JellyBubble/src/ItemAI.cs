/*
 * Drives one map item's motion from a set of bit flags that Update reads each frame, giving Drop
 * priority over GainEffect and GainEffect over MagnetEffect. Path movement is handed to iTween in
 * chained legs, and each finished leg asks the owning MapItem, through its OnItemAIActionCommand
 * callback, for the next position. The drop, gain and magnet animations instead set the transform
 * by hand each frame, working from the MapItem's PosMove points and a phase start time. They
 * report EndDrop, EndGainEffect or EndDepop through the same callback. StopAllAI clears the flags,
 * the item's tweens and the removal coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemAI : MonoBehaviour
{
    private enum ItemStat
    {
        None = 0,
        OppositeSide = 1,
        Remove = 1 << 1,
    };
    
    /// <summary>
    /// Bit flags combined in _status, so several can be on together, e.g. Drop, GoingUp and
    /// BounceMotion right after StartDrop.
    /// </summary>
    private enum MoveStat
    {
        None = 0,
        GoingUp = 1,
        GoingDown = 1 << 1,
        IdleMove = 1 << 2,
        Drop = 1 << 3,
        BounceMotion = 1 << 4,
        MagnetEffect = 1 << 5,
        GainEffect = 1 << 6,
    }

    private const float _removeItemAniDuration = 0.75f;
    private const float _durationUp = 0.65f;
    private const float _durationDown = 0.55f;
    private const int _numFinalBounce = 3;
    private const float _depopHeight = 0.5f;
    
    private MapItem _self;
    private Animator _animator;
    private MoveStat _status = MoveStat.None;
    /// <summary>
    /// Time.time when the current timed phase began; every interpolation ratio is measured from it,
    /// and 0 means no phase is running.
    /// </summary>
    private float _tmStart = 0.0f;
    /// <summary>
    /// Scratch vector reused for every computed position.
    /// </summary>
    private Vector3f _tmpPos;
    /// <summary>
    /// Offset from the current phase's start point; x grows by MoveSpeed each frame, while y is
    /// recomputed or accumulated depending on the phase.
    /// </summary>
    private Vector3f _posMove;
    private Transform _followTarget = null;
    /// <summary>
    /// Landings seen in the current drop; it shortens later flights and limits how many times the
    /// item bounces back up.
    /// </summary>
    private int _cntDropBounce = 0;

    public MapItem Self
    {
        get { return _self; }
        set { _self = value; }
    }
	
    void Awake ()
    {
        _tmpPos = new Vector3f();
        _posMove = new Vector3f();
        
        _animator = gameObject.GetComponent<Animator>();
        if (_animator == null)
        {
            _animator = gameObject.GetComponentInChildren<Animator>();
        }
    }
	
	void Start ()
	{
		StartAllAI ();
	}

    void Update()
    {
        if (IsStatOn(MoveStat.Drop) && Self.Object != null)
        {
            ItemAnimationPopup();
        }
        // 이펙트
        else
        if ( IsStatOn( MoveStat.GainEffect ) )
        {
            ItemAnimationGainEffect();
        }
        else
        if ( IsStatOn( MoveStat.MagnetEffect ) )
        {
            ItemAnimationMagnetEffect();
        }
    }

    private void MoveNext()
    {
        if ( Self != null && Self.IsObjectStatOn( BaseObject.ObjectStat.BeingDestroyed ) == false )
        {
            // Speed scales with the target frame rate, e.g. 60 fps gives 60 / 300 = 0.2.
            float speed = Constants.AppSetting._targetFps / 300.0f;
            // The tween runs on Self.Object, but oncompletetarget makes OnGoal fire on this
            // component.
            iTween.MoveTo(Self.Object, iTween.Hash("position", Self.NextPosition.Vec,
                                                    "isLocal", true,
                                                    "speed", speed,
                                                    "easetype", iTween.EaseType.linear,
                                                    "onComplete", "OnGoal",
                                                    "oncompletetarget", gameObject));
        }
    }

    private void OnGoal()
    {
        // goto next position
        if ( Self != null && Self.OnItemAIActionCommand != null )
        {
            // The owner may move NextPosition here; if it leaves it where the item already stands,
            // the chain of moves ends.
            Self.OnItemAIActionCommand( MapItem.Action.EvaluateNextPosition, Self );
        }
        
        float sqDist = Self.NextPosition.SqDistance( Self.Object.transform.localPosition );
        // Squared distance is compared, so no square root is needed; another leg starts only while
        // the gap exceeds the tiny epsilon.
        if ( sqDist > Constants.GeneralConstants._singleFloatEpsilonPico )
        {
            MoveNext();
        }
    }
	
    private void OnCompleteIdle()
    {
        RemoveStat( MoveStat.IdleMove );
    }
	
	IEnumerator RemoveItem()
    {
        string name = "Base Layer.disappear";
        bool bSet = false;
        float delta = 0.0f;
        float clipLength = _removeItemAniDuration;

        // Until the animator reports the disappear state, the wait is bounded by the 0.75 s
        // default; once the state is seen, its real length replaces the bound, still counted from
        // the coroutine's start.
        do
        {
            if (bSet == false && _animator != null)
            {
                AnimatorStateInfo asi = _animator.GetCurrentAnimatorStateInfo(0);
                if ( asi.IsName( name ) )
                {
                    clipLength = asi.length;
                    bSet = true;
                }
            }
            delta += Time.deltaTime;
            yield return null;
        } while (delta < clipLength);
        // end of animation
        Self.SetVisible( false );
        ResetStat();
        yield break;
    }
	
	public bool ItemRemoveAnimation()
	{
		if(Self != null && _animator != null && Self.Object != null && (Self.Object.activeSelf == true)) 
		{
			// RemoveItem then waits for the animator to enter its disappear state.
			_animator.SetInteger("status", 2);
			    
            // 애니 끝나고 없어져야해
			StartCoroutine("RemoveItem");
			return true;
		}
		// False means nothing was started, so the caller has to remove the item some other way.
		return false;
	}

	public void StartAllAI()
	{
        if ( Self != null && Self.IsObjectStatOn( BaseObject.ObjectStat.BeingDestroyed ) == false )
        {
            // Movement starts only with a valid target that is not yet reached, so on an item at
            // rest this call only resets the animator.
            if ( Self.NextPosition.IsInvalid() == false )
            {
                float sqDist = Self.NextPosition.SqDistance( Self.Object.transform.localPosition );
                float epsilon = Constants.GeneralConstants._singleFloatEpsilonPico;
                if ( sqDist > epsilon )
                {
                    MoveNext();
                }
            }
        }

		if(_animator != null)
		{
			_animator.SetInteger("status", 0);			
		}
	}

	public void StopAllAI()
    {
        if (Self.Object != null)
        {
            iTween.Stop(Self.Object);
        }

        StopCoroutine("RemoveItem");
		
		// With every flag cleared, Update runs none of the per-frame animations.
		ResetStat();
        _tmStart = 0.0f;
        _followTarget = null;
    }

    /// <summary>
    /// With noBounce the drop ends at its first landing and reports EndDrop; otherwise the item
    /// bounces and then keeps wandering on the ground.
    /// </summary>
    public void StartDrop(bool noBounce = false)
    {
        AddStat(MoveStat.Drop | MoveStat.GoingUp);
        RemoveStat(MoveStat.IdleMove);
        _tmStart = Time.time;
        _cntDropBounce = 0;

        if (noBounce == false)
        {
            AddStat(MoveStat.BounceMotion);
        }
        
        _posMove.Reset();
    }

    public void DePopItem()
    {
        // StopAllAI runs first, so no earlier tween or frame animation competes with the rise.
        StopAllAI();

        if (isActiveAndEnabled)
        {
            _tmpPos.Set(transform.localPosition);
            // The item rises 0.5 units while fading from alpha 1 to 0, both over 0.65 s.
            _tmpPos.y += _depopHeight;

            iTween.MoveTo(gameObject, iTween.Hash("position", _tmpPos.Vec,
                                                    "isLocal", true,
                                                    "time", _durationUp,
                                                    "easetype", iTween.EaseType.easeOutCubic,
                                                    "onComplete", "OnCompleteDepop",
                                                    "oncompletetarget", gameObject));
            iTween.ValueTo(gameObject, iTween.Hash("from", 1.0f,
                                                    "to", 0.0f,
                                                    "time", _durationUp,
                                                    "looptype", iTween.LoopType.none,
                                                    "easetype", iTween.EaseType.linear,
                                                    "onupdate", "OnUpdateDepop",
                                                    "onupdatetarget", gameObject));
        }
        else
        {
            // An inactive object cannot run the tween, so completion is reported at once.
            OnCompleteDepop();
        }
    }

    public void OnMagnet( Transform target )
    {
        // The target's position is read every frame, so the item chases it if it moves.
        _followTarget = target;
        _tmStart = Time.time;
        _posMove.Reset();
        
        // Update checks Drop and GainEffect first, so the magnet motion waits while either is on.
        AddStat( MoveStat.MagnetEffect );
    }

    public void OnGain()
    {
        _tmStart = Time.time;
        AddStat( MoveStat.GainEffect );
    }

    public bool IsPlayAnimation()
    {
        return ( IsStatOn( MoveStat.MagnetEffect )
            || IsStatOn( MoveStat.Drop )
            || IsStatOn( MoveStat.GainEffect ) );
    }

    public bool IsMagnetEffecting()
    {
        return IsStatOn( MoveStat.MagnetEffect );
    }

    public void StopMagnetEffect()
    {
        if ( IsMagnetEffecting() == true )
        {
            RemoveStat( MoveStat.MagnetEffect );
        }
    }

    private void OnUpdateDepop( float val )
    {
        SetItemAlpha( val );
    }

    private void OnCompleteDepop()
    {
        if ( Self != null && Self.OnItemAIActionCommand != null )
        {
            Self.OnItemAIActionCommand( MapItem.Action.EndDepop, Self );
        }
    }

    private void SetItemAlpha( float val )
    {
        // Uses the material colour when a Renderer is found; otherwise it falls back to a UISprite
        // on Self.Object.
        Renderer renderer = JellyBubble.Util.GetObjectRenderer( gameObject );
        if ( renderer != null )
        {
            Color color = renderer.material.color;
            color.a = val;
            renderer.material.color = color;
        }
        else
        {
            UISprite uiSprite = Self.Object.GetComponent< UISprite >();
            if ( uiSprite != null )
            {
                uiSprite.alpha = val;
            }
        }
    }
    
    private void ItemAnimationPopup()
    {
        // The first drop and the first bounce use full durations, and later flights divide them,
        // e.g. with a count of 3 the rise takes 0.65 / 3 ≈ 0.22 s.
        int cnt = ( _cntDropBounce < 2 ) ? 1 : _cntDropBounce;
        if ( IsStatOn( MoveStat.GoingUp ) )
        {
            double ratio;
            // PosMove[0] is the flight's start, [1] its apex, [2] the ground point, and [3].x the
            // half-width of the idle wander.
            float move = Self.PosMove[1].y - Self.PosMove[0].y;
            ratio = JellyBubble.Util.GetInterpRatio( _tmStart, _durationUp / cnt, false );
            if ( ratio >= 1.0f )
            {
                _posMove.y = move;
                // The x drift is added once per frame, so it depends on the frame rate.
                _posMove.x += Self.MoveSpeed;
                
                _tmpPos.Set( Self.PosMove[0].Vec + _posMove.Vec );
                transform.localPosition = _tmpPos.Vec;
                // The apex actually reached, with its x drift, is stored so the fall starts from
                // there.
                Self.PosMove[1].Set( _tmpPos.Vec );
                _tmStart = Time.time;
                _posMove.Reset();     
                RemoveStat( MoveStat.GoingUp );
                AddStat( MoveStat.GoingDown );
            }
            else
            {
                _posMove.y = (float)ratio * move;
                _posMove.x += Self.MoveSpeed;
                
                _tmpPos.Set( Self.PosMove[0].Vec + _posMove.Vec );
                transform.localPosition = _tmpPos.Vec;
            }
        }
        else
        if ( IsStatOn( MoveStat.GoingDown ) )
        {
            double ratio;
            float move = Self.PosMove[1].y - Self.PosMove[2].y;
            // With the last argument true the ratio rises from -1 toward 0, so the linear branch
            // below scales by 1 + ratio, a fall that speeds up; -1 again marks the interval's end.
            ratio = JellyBubble.Util.GetInterpRatio( _tmStart, _durationDown / cnt, true );
            if ( ratio <= -1.0 )
            {
                // free fall - acceleration
                ratio = JellyBubble.Util.CalcFreeFallAmount( _durationDown, Constants.AppSetting._targetFps );
                // After the timed interval, the fall keeps going by a fixed free-fall step each
                // frame, added to the last offset, until it is clamped at ground height.
                _posMove.y += (float)ratio * move * -1.0f;
                _posMove.x += Self.MoveSpeed;

                _tmpPos.Set( Self.PosMove[1].Vec + _posMove.Vec );

                // The clamp also clears GoingDown, which marks the landing.
                if ( _tmpPos.y <= Self.PosMove[2].y )
                {
                    _tmpPos.y = Self.PosMove[2].y;
                    
                    RemoveStat( MoveStat.GoingDown );
                    _tmStart = 0.0f;
                }
                
                transform.localPosition = _tmpPos.Vec;
                if (IsStatOn(MoveStat.GoingDown) == false && IsStatOn(MoveStat.BounceMotion))
                {
                    // Because of the post-increment, counts 0, 1 and 2 bounce back up, giving
                    // three bounces; on the next landing the count goes from 3 to 4 and no bounce
                    // follows.
                    if ( _cntDropBounce++ < _numFinalBounce )
                    {
                        move = Self.PosMove[1].y - Self.PosMove[2].y;
                        // bounce
                        Self.PosMove[0].Set( _tmpPos.Vec );
                        Self.PosMove[2].Set( _tmpPos.Vec );
                        Self.PosMove[1].Set( _tmpPos.Vec );
                        // Each bounce reaches a quarter of the previous height, e.g. a fall of 2
                        // gives apexes of 0.5, then 0.125, then 0.03125.
                        Self.PosMove[1].y += (move / 4.0f);
                        AddStat( MoveStat.GoingUp );
                        _tmStart = Time.time;
                        _posMove.Reset();
                    }
                }

                // This method never clears BounceMotion, so this is reached only with noBounce;
                // with bounces, Drop stays on and the idle branch below takes over.
                if (IsStatOn(MoveStat.GoingDown) == false && IsStatOn(MoveStat.BounceMotion) == false)
                {
                    RemoveStat(MoveStat.Drop);

                    if( Self.OnItemAIActionCommand != null )
                    {
                        Self.OnItemAIActionCommand( MapItem.Action.EndDrop, Self );
                    }
                }
            }
            else
            {
                _posMove.y = (float)( 1.0f + ratio ) * move * -1.0f;
                _posMove.x += Self.MoveSpeed;
                _tmpPos.Set( Self.PosMove[1].Vec + _posMove.Vec );
                transform.localPosition = _tmpPos.Vec;
            }
        }
        else
        if ( IsStatOn( MoveStat.BounceMotion ) && IsStatOn( MoveStat.IdleMove ) == false )
        {
            // Picks a random x within PosMove[2].x ± PosMove[3].x at ground height; IdleMove
            // blocks a new tween until OnCompleteIdle clears it, so the wander repeats.
            float moveVal = UnityEngine.Random.Range( Self.PosMove[2].x - Self.PosMove[3].x, Self.PosMove[2].x + Self.PosMove[3].x );
            _tmpPos.Set( moveVal, Self.PosMove[2].y, 0.0f );
            // 좌우로 살짝 더 움직일 수 있음
            iTween.MoveTo(Self.Object, iTween.Hash("position", _tmpPos.Vec,
                                                    "isLocal", true,
                                                    "speed", 0.7f,
                                                    "easetype", iTween.EaseType.linear,
                                                    "onComplete", "OnCompleteIdle",
                                                    "oncompletetarget", gameObject));
            AddStat( MoveStat.IdleMove );
        }
    }

    private void ItemAnimationMagnetEffect()
    {
        double ratio;
        // Works in world space, unlike the other animations; the target's offset is recomputed
        // every frame.
        float moveX = _followTarget.position.x - Self.PosMove[0].x;
        float moveY = _followTarget.position.y - Self.PosMove[0].y;
        ratio = JellyBubble.Util.GetInterpRatio( _tmStart, _durationUp, false );
        // After 0.65 s the item sits on the target each frame, and MagnetEffect stays on until
        // StopMagnetEffect or StopAllAI.
        if ( ratio >= 1.0f )
        {
            ratio = JellyBubble.Util.CalcFreeFallAmount( _durationDown, Constants.AppSetting._targetFps );
            _posMove.x = moveX;
            _posMove.y = moveY;
            
            _tmpPos.Set( Self.PosMove[0].Vec + _posMove.Vec );
            transform.position = _tmpPos.Vec;
        }
        else
        {
            _posMove.x = (float)ratio * moveX;
            _posMove.y = (float)ratio * moveY;

            _tmpPos.Set( Self.PosMove[ 0 ].Vec + _posMove.Vec );
            transform.position = _tmpPos.Vec;
        }
    }

    private void ItemAnimationGainEffect()
    {
        // Returns true while the 0.65 s curve from PosMove[0] to PosMove[2] is still running,
        // writing the current point into _tmpPos.
        if ( JellyBubble.Util.CalcCurveVector2( ref _tmpPos, _tmStart, _durationUp, Self.PosMove[0], Self.PosMove[2], false ) )
        {
            transform.localPosition = _tmpPos.Vec;
        }
        else
        {
            // Snaps to the end point, reports EndGainEffect and clears the flag, so Update stops
            // calling this.
            transform.localPosition = Self.PosMove[2].Vec;
            _tmStart = Time.time;

            if ( Self.OnItemAIActionCommand != null )
            {
                Self.OnItemAIActionCommand( MapItem.Action.EndGainEffect, Self );
            }
            RemoveStat( MoveStat.GainEffect );
        }
    }

    private bool IsStatOn(MoveStat checkStat)
    {
        // True if any of the given bits is set.
        return ((_status & checkStat) != 0) ? true : false;
    }

    private bool IsStatMultiOn(MoveStat checkStat)
    {
        // True only if every given bit is set, e.g. GoingUp | GoingDown needs both.
        return ((_status & checkStat) == checkStat) ? true : false;
    }

    private void AddStat(MoveStat add)
    {
        _status |= add;
    }

    private void RemoveStat(MoveStat del)
    {
        _status &= (~del);
    }
	
	private void ResetStat()
	{
		_status = MoveStat.None;
	}
}
