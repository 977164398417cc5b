/*
 * Controls one enemy's horizontal patrol and its two-phase death animation. The patrol runs
 * between Position.x minus and plus MoveRange.x at a fixed Position.y. KillAnimation stops the
 * patrol tween, stores start, end and hit direction in _tmpPos[1..3], and sets GoingUp. Update
 * then interpolates upward over _durationDieUp and re-aims the path downward along the hit
 * direction. Next it sets GoingDown, interpolates over _durationDieFall while spinning, and hides
 * the enemy. _status is a flag set that StartAllAI clears.
 */
using UnityEngine;

public class EnemyAI : MonoBehaviour
{
	public enum EnemyAni
	{
		None		= 0,
		GoingUp		= (1 << 0),
		GoingDown	= (1 << 1),
	}

	private const float _critDist				= 20f;
	private const float _angleRotation			= 5f;
	private const float _durationDieUp			= .25f;	// tweak
	private const float _durationDieFall		= 3.75f;	// tweak

	private MapEnemy _self;
	private Constants _commonDef;
	private EnemyAni _status;
	private Vector3f[] _tmpPos;
	private float _tmStart;
	
#region PUBLIC_NONSTATIC

	public MapEnemy Self
	{
		get { return _self; }
		set { _self = value; }
	}

	void Awake()
	{
		_tmpPos = new Vector3f[] { new Vector3f(), new Vector3f(), new Vector3f(), new Vector3f() };

		_commonDef = GameObject.Find("MainGameObject").GetComponent<Constants>();
	}

	void Start()
	{
		if (_commonDef == null)
			throw new System.InvalidProgramException("Can't get primitive objects");
		
		StartAllAI();
	}
	
	void Update()
	{
		// If removing
		if (IsStatOn(EnemyAni.GoingUp))
		{
			if(Self.Object != null)
			{
				// The true branch applies the interpolated point and the false branch snaps to the
				// end point, so true is read as still moving and false as finished.
				if (JellyBubble.Util.CalcCurveVector2(ref _tmpPos[0], _tmStart, _durationDieUp, _tmpPos[1], _tmpPos[2], false))
				{
					Self.Object.transform.localPosition = _tmpPos[0].Vec;
					
					_tmpPos[0].Set(Self.Object.transform.localRotation.eulerAngles);
					// Spins 5 degrees per frame, clockwise when the hit pointed toward +x.
					if (_tmpPos[3].x > 0)
						_tmpPos[0].z -= _angleRotation;
					else
						_tmpPos[0].z += _angleRotation;
					Self.Object.transform.localRotation = Quaternion.Euler(_tmpPos[0].Vec);
				}
				else
				{
					Self.Object.transform.localPosition = _tmpPos[2].Vec;
					
					// The fall keeps the horizontal sign but turns downward. Example: direction
					// (0.6, 0.8) becomes (0.6, -1.6), which normalizes to about (0.351, -0.936),
					// and the end point is 20 units along it.
					_tmpPos[3].y *= -2;
					_tmpPos[3].Normalize();
					_tmpPos[1].Set(Self.Object.transform.localPosition);
					_tmpPos[2].Set(Self.Object.transform.localPosition + (_tmpPos[3] * _critDist).Vec);

					_tmStart = Time.time;
					RemoveStat(EnemyAni.GoingUp);
					AddStat(EnemyAni.GoingDown);
				}
			}
			else
				Self.SetVisible(false);
		}
		else if (IsStatOn(EnemyAni.GoingDown))
		{
			if(Self.Object != null)
			{
				if(JellyBubble.Util.CalcCurveVector2(ref _tmpPos[0], _tmStart, _durationDieFall, _tmpPos[1], _tmpPos[2], true))
				{
					Self.Object.transform.localPosition = _tmpPos[0].Vec;
					
					// rotation
					_tmpPos[0].Set(Self.Object.transform.localRotation.eulerAngles);
					// The fall spins at double the rise rate, 10 degrees per frame.
					if(_tmpPos[3].x > 0)
						_tmpPos[0].z -= _angleRotation * 2;
					else
						_tmpPos[0].z += _angleRotation * 2;
					Self.Object.transform.localRotation = Quaternion.Euler(_tmpPos[0].Vec);
				}
				else
				{
					Self.Object.transform.localPosition = _tmpPos[2].Vec;

					RemoveStat(EnemyAni.GoingDown);
					Self.SetVisible(false);
				}
			}
			else
				Self.SetVisible(false);
		}
	}

	/// <summary>
	/// Works like the block patrol but on x only: if the enemy is at or left of the low end it
	/// heads right, otherwise left, re-invoked by iTween's onComplete.
	/// </summary>
	void Movement()
	{
		if (Self != null)
		{
			if (Self.IsObjectStatOn(BaseObject.ObjectStat.Invisible | BaseObject.ObjectStat.Removed) == false)
			{
				float px1	= Self.Position.x - Self.MoveRange.x;
				float px2	= Self.Position.x + Self.MoveRange.x;

				float px, dist;
				float limit		= Constants.GeneralConstants._singleFloatEpsilonPico;
				float speed	= (_commonDef != null) ? _commonDef.mapConfig._enemyMoveSpeed : 3.5f;

				// dst x
				px = px1;
				dist = Self.Object.transform.localPosition.x - px;
				if (dist < limit)
					px = px2;

				_tmpPos[0].Set(px, Self.Position.y, 0);
				
				iTween.MoveTo(Self.Object, iTween.Hash("position", _tmpPos[0].Vec, "isLocal", true, "speed", speed, "easetype", iTween.EaseType.linear, "onComplete", "Movement", "oncompletetarget", gameObject));
			}
		}
	}

	void RemoveEnemy()
	{
		Self.SetVisible(false);
	}

	void UpdateKillAnimation()
	{
	}

	/// <summary>
	/// The rise distance is 1.5 times the renderer's height, so a height of 2 gives 3 units along
	/// dirHit. A repeat hit while dying is ignored but still returns true; false means only that
	/// Self is null.
	/// </summary>
	public bool KillAnimation(Vector3f dirHit)
	{
		if (Self != null)
		{
			if (!IsStatOn(EnemyAI.EnemyAni.GoingUp) && !IsStatOn(EnemyAI.EnemyAni.GoingDown))
			{
				iTween.Stop(Self.Object);
				
				_tmpPos[1].Set(Self.Object.transform.localPosition);
				_tmpPos[2].Set(Self.Object.transform.localPosition + (dirHit * Self.Object.GetComponent<Renderer>().bounds.size.y * 1.5f).Vec);
				_tmpPos[3].Set(dirHit.Vec);

				AddStat(EnemyAni.GoingUp);
				_tmStart = Time.time;
			}

			return true;
		}

		return false;
	}

	public void StartAllAI()
	{
		// Clearing the flags halts any death animation in progress, and the rotation reset below
		// undoes its spin.
		ResetStat();
		
		if (Self != null)
		{
			if (!Self.IsObjectStatOn(BaseObject.ObjectStat.Invisible | BaseObject.ObjectStat.Removed))
			{
				float norm = Self.MoveRange.Norm();
				float stdNorm = Constants.GeneralConstants._singleFloatEpsilonPico;

				if (norm > stdNorm)
					Movement();
			}
		}

		_tmpPos[0].Set(0, 0, 0);
		Self.Object.transform.localRotation = Quaternion.Euler(_tmpPos[0].Vec);
	}

	public void StopAllAI()
	{
		iTween.Stop(Self.Object);
	}

	public bool IsStatOn(EnemyAni checkStat)
	{
		return (_status & checkStat) != 0 ? true : false;
	}

	/// <summary>
	/// Unlike IsStatOn, which needs any flag, this needs all of them. With only GoingUp set,
	/// checking GoingUp|GoingDown gives true there and false here.
	/// </summary>
	public bool IsStatMultiOn(EnemyAni checkStat)
	{
		return ((_status & checkStat) == checkStat) ? true : false;
	}

	public void AddStat(EnemyAni add)
	{
		_status |= add;
	}

	public void RemoveStat(EnemyAni del)
	{
		_status &= ~del;
	}

	public void ResetStat()
	{
		_status = EnemyAni.None;
	}

#endregion PUBLIC_NONSTATIC
}
