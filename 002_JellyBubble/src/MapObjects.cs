/*
 * Builds map entities on top of BaseObject, plus MapProperty, a plain holder of float line values.
 * MapBlock, MapItem and MapEnemy follow the same pattern. Construction calls Reset. Set either
 * instantiates a prefab or reuses the held GameObject, then places, scales and parents it, records
 * its bounds, layer and type, and points the Self of any AI component found on it back at the
 * wrapper. StartAI then runs that AI. Removal goes to an AI animation when there is one and
 * otherwise hides the object. MapItem also computes the points in PosMove that its ItemAI uses for
 * drop, magnet and gain motion.
 */
using UnityEngine;
using JellyBubble;

/// <summary>
/// All values start at 0 and are stored without any checks.
/// </summary>
public class MapProperty
{
	private float _centerLine = 0.0f;
	private float _bottomLine = 0.0f;
	private float _camAccTrans = 0.0f;
	private float _baseLine = 0.0f;
	private float _baseLocalLine = 0.0f;
	private float _runningLine = 0.0f;
	private float _stageFromLine = 0.0f;
	private float _stageToLine = 0.0f;
	private float _stageEndLine = 0.0f;

	public float CenterLine
	{
		get { return _centerLine; }
		set { _centerLine = value; }
	}
	public	float BottomLine
	{
		get { return _bottomLine; }
		set { _bottomLine = value; }
	}
	public	float CamAccTrans
	{
		get { return _camAccTrans; }
		set { _camAccTrans = value; }
	}
	public	float BaseLine
	{
		get { return _baseLine; }
		set { _baseLine = value; }
	}
	public 	float BaseLocalLine
	{
		get { return _baseLocalLine; }
		set { _baseLocalLine = value; }
	}
	public 	float RunningLine
	{
		get { return _runningLine; }
		set { _runningLine = value; }
	}
	public 	float StageFromLine
	{
		get { return _stageFromLine; }
		set { _stageFromLine = value; }
	}
	public 	float StageToLine
	{
		get { return _stageToLine; }
		set { _stageToLine = value; }
	}

	public 	float StageEndLine
	{
		get { return _stageEndLine; }
		set { _stageEndLine = value; }
	}
}


public class MapBlock : BaseObject
{
	public enum Action
	{
		PopBlock
		,
	}

	/// <summary>
	/// Handler signature for block AI actions; the block argument defaults to null.
	/// </summary>
	public delegate void BlockAIActionCommand(MapBlock.Action act, MapBlock mb = null);
	public BlockAIActionCommand OnBlockAIActionCommand;

	/// <summary>
	/// Zeroed by Reset and by the Set overload that reuses an existing GameObject.
	/// </summary>
	private uint _bitIdxOccupied = 0;
	private BaseObject _parent;

	private Vector3f _moveRange;


	private BlockAI _ai;


	public uint OccupiedBitIndex
	{
		get { return _bitIdxOccupied; }
		set { _bitIdxOccupied = value; }
	}

	public BaseObject Parent
	{
		get { return _parent; }
		set { _parent = value; }
	}

	public float BlockSize
	{
		get;
		set;
	}

	public MapBlock()
	{
		_moveRange = new Vector3f();
		Reset ();
	}

	/// <summary>
	/// The base state is cleared first, then any AI attached by an earlier Set is stopped; the _ai
	/// reference itself is kept. Position is invalidated so a reused block counts as unplaced until
	/// SetPosition succeeds.
	/// </summary>
	public void Reset()
	{
		base.Reset ();
		if(_ai != null)
		{
			_ai.StopAllAI ();
		}
		OccupiedBitIndex = 0;

		BlockSize = 0f;
		Position.Invalid ();
		_moveRange.Reset ();
	}

	/// <summary>
	/// The new instance goes under the parent's GameObject, so a non-null parent must already hold
	/// one; otherwise it goes under the object found at "Root/Map". Position is checked before
	/// size, and size is not applied if position fails. On any failure DeleteObject destroys the
	/// held GameObject and sets Removed; with a null prefab this also destroys whatever GameObject
	/// the block already held. Bounds are read after position and scale are applied.
	/// </summary>
	public bool Set(GameObject pref, ObjectType type, Vector3f position, float blockSize, BaseObject parent=null)
	{
		if(pref != null)
		{
			GameObject obj = (GameObject)UnityEngine.Object.Instantiate (pref);
			obj.transform.parent = (parent != null) ? parent.Object.transform : GameObject.Find ("Root/Map").transform;

			Object = obj;
			Parent = parent;

			if (SetPosition (position) && SetSize (blockSize)) {
				Bounds bound = Util.GetObjectBound (obj);
				_ai = obj.GetComponent<BlockAI> ();
				if(_ai != null)
				{
					_ai.Self = this;
				}

				BBox.Set (bound.min, bound.max);

				Layer = LayerMask.NameToLayer ("Map");
				Type = type;

				if(Parent != null)
				{
					Parent.Children.Add (this);
				}

				AddStat (ObjectStat.Setup);

				return true;
			}
		}

		DeleteObject ();

		return false;
	}

	/// <summary>
	/// Unlike the prefab overload, failure destroys nothing. The transform parent and Parent are
	/// already changed by then.
	/// </summary>
	public bool Set( ObjectType type, Vector3f position, float blockSize, BaseObject parent=null)
	{
		if(Object != null)
		{
			Object.transform.parent = (parent != null) ? parent.Object.transform : GameObject.Find ("Root/Map").transform;

			Parent = parent;

			if (SetPosition (position) && SetSize (blockSize)) {
				Bounds bound = Util.GetObjectBound (Object);

				BBox.Set (bound.min, bound.max);

				Layer = LayerMask.NameToLayer ("Map");
				Type = type;

				_ai = Object.GetComponent<BlockAI> ();
				if(_ai != null)
				{
					_ai.Self = this;
				}

				if(Parent != null)
				{
					Parent.Children.Add (this);
				}

				OccupiedBitIndex = 0;

				AddStat (ObjectStat.Setup);

				return true;
			}
		}

		return false;
	}

	public bool SetPosition(float x, float y, float z)
	{
		// Only NaN is rejected; infinities pass. The value becomes localPosition, which is
		// relative to the parent chosen in Set.
		if (!float.IsNaN (x) && !float.IsNaN (y) && !float.IsNaN (z)) {
			Position.Set (x, y, z);

			if (Object != null) {
				Object.transform.localPosition = Position.Vec;
			}

			return true;
		}

		return false;
	}

	public bool SetPosition(Vector3f position)
	{
		if(!position.IsInvalid())
		{
			// Copies the components, so Position keeps its own instance instead of sharing the
			// argument.
			Position.Set (position.x, position.y, position.z);

			if (Object != null) {
				Object.transform.localPosition = Position.Vec;
			}

			return true;
		}

		return false;
	}

	public bool SetSize(float size)
	{
		// Zero, negative or tiny sizes up to the epsilon constant are rejected. Scale z always
		// stays 1.
		if (size > Constants.GeneralConstants._singleFloatEpsilonPico)
		{
			BlockSize = size;

			if (Object != null) {
				Object.transform.localScale = new Vector3 (size, size, 1f);
			}

			return true;
		}

		return false;
	}

	public Vector3f MoveRange
	{
		get { return _moveRange; }
		set { _moveRange = value; }
	}

	/// <summary>
	/// With an AI and Regen set, the block is flagged Removed and left visible for the AI's removal
	/// animation. Otherwise it is only hidden, and Removed is not set.
	/// </summary>
	public void RemoveBlock(bool Regen = true)
	{
		if(_ai != null && Regen)
		{
			AddStat(ObjectStat.Removed);
			_ai.BlockRemoveAnimation ();
		}
		else
		{
			SetVisible(false);
		}
	}

	/// <summary>
	/// Undoes either removal path: shows the object and clears Removed.
	/// </summary>
	public void RevertBlock()
	{
		SetVisible(true);
		RemoveStat(ObjectStat.Removed);
	}

	public void StartAI()
	{
		// Does nothing if Set found no BlockAI component.
		if(_ai != null)
		{
			_ai.StartAllAI ();
		}
	}

}


public class MapItem : BaseObject
{
	/// <summary>
	/// DropItem uses this both as the vertical gap above the source object and as the lower clamp
	/// for per.
	/// </summary>
	const float _HIT_MAP_MARGINE = 0.2f;
	private BaseObject _parent;
	/// <summary>
	/// Two separate reward slots; each GetReward overload reports only its own slot.
	/// </summary>
	private uint _rewardDecimal;
	private float _rewardFloat;

	private int _numLine;
	private Vector3f _nextPosition;


	public enum Action
	{
		EvaluateNextPosition
		, HittestWeapon
		, EndDrop
		, EndDepop
		, EndGainEffect
		,
	}

	public delegate void ItemAIActionCommand(MapItem.Action act, MapItem mi = null);
	public ItemAIActionCommand OnItemAIActionCommand;

	private ItemAI _ai;

	private Vector3f _tmpPos;
	/// <summary>
	/// Four points shared with the AI. DropItem fills index 0 as the start, 2 as the end and 1 as
	/// the point in between; the object-to-object overload also sets 3 to half the target's width.
	/// OnMagnet and OnGain set only 0 and 2.
	/// </summary>
	private Vector3f[] _posMove;
	private float _moveSpeed;

	public Vector3f[] PosMove
	{
		get { return _posMove; }
	}

	public float MoveSpeed
	{
		get { return _moveSpeed; }
		set { _moveSpeed = value; }
	}

	public MapItem()
	{
		_nextPosition = new Vector3f ();
		_tmpPos = new Vector3f ();
		_posMove = new Vector3f[] {
			new Vector3f (),
			new Vector3f (),
			new Vector3f (),
			new Vector3f (),
		};

		Reset ();
	}

	/// <summary>
	/// Clears the parent and rewards, sets NumLine to -1 and resets NextPosition. PosMove contents
	/// and MoveSpeed are left as they were.
	/// </summary>
	public void Reset()
	{
		base.Reset ();
		if(_ai != null)
		{
			_ai.StopAllAI ();
		}
		Position.Invalid ();
		_parent = null;

		_rewardDecimal = 0;
		_rewardFloat = 0f;
		_numLine = -1;

		_nextPosition.Reset ();
	}

	/// <summary>
	/// Unlike MapBlock, bounds are read before position and scale are applied, and scale is not
	/// validated. An invalid position makes DeleteObject destroy the new instance.
	/// </summary>
	public bool Set(GameObject pref, ObjectType type, Vector3f position, float scale, BaseObject parent=null)
	{
		if(pref != null)
		{
			GameObject obj = (GameObject)UnityEngine.Object.Instantiate (pref);
			obj.transform.parent = (parent != null) ? parent.Object.transform : GameObject.Find ("Root/Map").transform;

			Object = obj;
			Parent = parent;

			Bounds bound = Util.GetObjectBound (obj);

			if (SetPosition (position)) {

				obj.transform.localScale = new Vector3 (scale, scale, 1f);
				_ai = obj.GetComponent<ItemAI> ();
				if(_ai != null)
				{				
					_ai.Self = this;
				}

				NextPosition.Invalid ();

				BBox.Set (bound.min, bound.max);

				Layer = LayerMask.NameToLayer ("Item");
				Type = type;

				if(Parent != null)
				{
					Parent.Children.Add (this);
				}

				AddStat (ObjectStat.Setup);

				return true;
			}
		}

		DeleteObject ();

		return false;
	}

	/// <summary>
	/// Same steps on the held GameObject; failure leaves it in place.
	/// </summary>
	public bool Set(ObjectType type, Vector3f position, float scale, BaseObject parent=null)
	{
		if(Object != null)
		{
			Object.transform.parent = (parent != null) ? parent.Object.transform : GameObject.Find ("Root/Map").transform;
			Parent = parent;

			Bounds bound = Util.GetObjectBound (Object);
			if (SetPosition (position)) {

				Object.transform.localScale = new Vector3 (scale, scale, 1f);

				BBox.Set (bound.min, bound.max);

				Layer = LayerMask.NameToLayer ("Item");
				Type = type;

				_ai = Object.GetComponent<ItemAI> ();
				if(_ai != null)
				{				
					_ai.Self = this;
				}

				NextPosition.Invalid ();

				if(Parent != null)
				{
					Parent.Children.Add (this);
				}

				AddStat (ObjectStat.Setup);

				return true;
			}
		}

		return false;
	}

	public bool SetPosition(float x, float y, float z)
	{
		if (!float.IsNaN (x) && !float.IsNaN (y) && !float.IsNaN (z)) {
			Position.Set (x, y, z);

			if (Object != null) {
				Object.transform.localPosition = Position.Vec;
			}

			return true;
		}

		return false;
	}

	public bool SetPosition(Vector3f position)
	{
		if(!position.IsInvalid())
		{
			Position.Set (position.x, position.y, position.z);

			if (Object != null) {
				Object.transform.localPosition = Position.Vec;
			}

			return true;
		}

		return false;
	}

	public void SetReward(uint reward)
	{
		_rewardDecimal = reward;
	}

	public void SetReward(float reward)
	{
		_rewardFloat = reward;
	}

	/// <summary>
	/// Removed is set on every path. If the AI's removal animation returns false, the item is
	/// hidden straight away.
	/// </summary>
	public void RemoveItem(bool bNoAni = false)
	{
		AddStat(ObjectStat.Removed);
		if(_ai != null && !bNoAni)
		{
			if(!_ai.ItemRemoveAnimation())	SetVisible(false);
		}
		else
		{
			SetVisible(false);
		}
	}

	public void SetFever()
	{
		AddStat(ObjectStat.Fever);
	}

	public void ResetFever()
	{
		RemoveStat(ObjectStat.Fever);
	}

	public void StartAI()
	{
		if(_ai != null)
		{
			_ai.StartAllAI ();
		}
	}

	/// <summary>
	/// Points are relative to the target: index 0 is from's local position minus to's, raised by
	/// half of from's height plus the margin. Index 2 has x = MoveSpeed × 120, with MoveSpeed in
	/// [-0.0375, 0.0375], so x lies in [-4.5, 4.5]. Its y is half of to's height plus a random 0.1
	/// to 0.3. per = dx / 4 is clamped to [0.2, 1], and opa = 2 − 2 × per.
	/// </summary>
	public void DropItem(BaseObject from, BaseObject to)
	{
		iTween.Stop (Object);
		float total = Constants.GeneralConstants._singleFloatEpsilonPico;
		float angle = Constants.GeneralConstants._ZERO;

		float opa = Constants.GeneralConstants._ZERO;
		float per = Constants.GeneralConstants._ZERO;
		float size = Constants.GeneralConstants._ZERO;

		Bounds boundsFrom = Util.GetObjectBound (from.Object);
		Bounds boundsTo = Util.GetObjectBound (to.Object);

		size = Random.Range (0.1f, 0.3f);

		_posMove [0].Set (from.Object.transform.localPosition - to.Object.transform.localPosition);
		_posMove [0].y += ((boundsFrom.size.y) / 2f) + _HIT_MAP_MARGINE;

		_posMove [2].Set (0f, 0f, 0f);

		_moveSpeed = Random.Range (-0.015f, 0.015f) * 2.5f;
		_posMove [2].x = _moveSpeed * 120f;
		_posMove [2].y += ((boundsTo.size.y) / 2f) + size;

		_posMove [3].Set ((boundsTo.size.x) / 2f, 0f, 0f);

		_tmpPos.Set (_posMove [2].Vec - _posMove [0].Vec);

		per = (_tmpPos.x / 4);
		if(per < _HIT_MAP_MARGINE)	per = _HIT_MAP_MARGINE;
		else if(per > 1f)	per = 1f;

		opa = (per * -2f) + 2f;

		angle = _tmpPos.x / 2f;

		// Example: start (−1, 2), end (1, 0.7) gives dx 2, per 0.5, opa 1, angle 1. Since dy is
		// −1.3 and not above epsilon, index 1 is taken from the start: (−1 + 1, 2 + 1) = (0, 3).
		if(_tmpPos.y > total)
		{
			_posMove[1].Set (_posMove [2].x - angle,  _posMove [2].y + opa, 0);
		}
		else
		{
			_posMove[1].Set (_posMove[0].x + angle,  _posMove[0].y + opa, 0);
		}

		_ai.StartDrop (false);
	}

	/// <summary>
	/// posEnd.x is replaced by MoveSpeed × 120, with MoveSpeed in [-0.75, 0.75], so end x lies in
	/// [-90, 90]. End y is raised by a random 3 to 6. per = dx / 28.5 is clamped to [0.2, 1], and
	/// opa = 50 − 50 × per; for example dx 14.25 gives per 0.5 and opa 25.
	/// </summary>
	public void DropItem(Vector3 posStart, Vector3 posEnd)
	{
		iTween.Stop (Object);
		float total = Constants.GeneralConstants._singleFloatEpsilonPico;
		float angle = Constants.GeneralConstants._ZERO;

		float opa = Constants.GeneralConstants._ZERO;
		float per = Constants.GeneralConstants._ZERO;
		float size = Constants.GeneralConstants._ZERO;

		size = Random.Range (3f, 6f);

		_posMove [0].Set (posStart);
		_posMove [2].Set (posEnd);

		_moveSpeed = Random.Range (-0.075f, 0.075f) * 10f;
		_posMove [2].x = _moveSpeed * 120f;
		_posMove [2].y += size;

		_tmpPos.Set (_posMove [2].Vec - _posMove [0].Vec);

		per = (_tmpPos.x / 28.5f);
		if(per < _HIT_MAP_MARGINE)	per = _HIT_MAP_MARGINE;
		else if(per > 1f)	per = 1f;

		opa = (per * -50f) + 50f;

		angle = _tmpPos.x / 2f;

		if(_tmpPos.y > total)
		{
			_posMove[1].Set (_posMove [2].x - angle,  _posMove [2].y + opa, 0);
		}
		else
		{
			_posMove[1].Set (_posMove[0].x + angle,  _posMove[0].y + opa, 0);
		}

		_ai.StartDrop (true);
	}

	/// <summary>
	/// Removed is set first; without an AI the item is just hidden.
	/// </summary>
	public void DePopItem()
	{
		AddStat(ObjectStat.Removed);
		if(_ai != null)
		{
			_ai.DePopItem ();
		}
		else
		{
			SetVisible(false);
		}
	}

	/// <summary>
	/// Skipped entirely while the AI reports an animation playing. Stores world positions, unlike
	/// OnGain, which stores the item's local position.
	/// </summary>
	public void OnMagnet(Transform target)
	{
		if(_ai == null || !_ai.IsPlayAnimation())
		{
			iTween.Stop (Object);
			_posMove [0].Set (Object.transform.position);
			_posMove [2].Set (target.position);
			if (_ai != null) {					
					_ai.OnMagnet (target);
			}
		}
	}

	/// <summary>
	/// The magnet effect is stopped before the animation check, so it stops even when the gain
	/// motion is skipped.
	/// </summary>
	public void OnGain(Vector3 posEnd)
	{
		if (Object != null) {
			iTween.Stop (Object);

			if (_ai != null) {
				_ai.StopMagnetEffect ();
			}

			if(_ai == null || !_ai.IsPlayAnimation())
			{
				_posMove [0].Set (Object.transform.localPosition);
				_posMove [2].Set (posEnd);
				if (_ai != null) {					
					_ai.OnGain ();
				}
			}
		}
	}

	/// <summary>
	/// Negative rewards count too; result is left unchanged when false is returned.
	/// </summary>
	public bool GetReward(ref float result)
	{
		if(Mathf.Abs(_rewardFloat) > Constants.GeneralConstants._singleFloatEpsilonPico)
		{
			result = _rewardFloat;
			return true;
		}

		return false;
	}

	public bool GetReward(ref uint result)
	{
		// The long cast and Abs amount to a nonzero test on the unsigned reward.
		if(System.Math.Abs((long)_rewardDecimal) > 0L)
		{
			result = _rewardDecimal;

			return true;
		}

		return false;
	}

	public BaseObject Parent
	{
		get { return _parent; }
		set { _parent = value; }
	}

	public Vector3f NextPosition
	{
		get { return _nextPosition; }
		set { _nextPosition = value;}
	}

	public int NumLine
	{
		get { return _numLine; }
		set { _numLine = value; }
	}
}



public class MapEnemy : BaseObject
{
	private BaseObject _parent;

	/// <summary>
	/// Written through the setter-only properties and read back only through GetDamage and
	/// GetDefence.
	/// </summary>
	private float _attackDamage;
	private float _defence;

	private Vector3f _moveRange;

	private EnemyAI _ai;


	public MapEnemy()
	{
		_moveRange = new Vector3f();

		Reset ();
	}

	public void Reset()
	{
		base.Reset ();
		if(_ai != null)
		{
			_ai.StopAllAI ();
		}
		Position.Invalid ();

		_attackDamage = 0f;
		_defence = 0f;

		_moveRange.Reset ();
	}

	/// <summary>
	/// Same flow as MapItem's prefab Set, with bounds read before placement and the "Enemy" layer.
	/// </summary>
	public bool Set(GameObject pref, ObjectType type, Vector3f position, float scale, BaseObject parent=null)
	{
		if(pref != null)
		{
			GameObject obj = (GameObject)UnityEngine.Object.Instantiate (pref);
			obj.transform.parent = (parent != null) ? parent.Object.transform : GameObject.Find ("Root/Map").transform;

			Parent = parent;
			Object = obj;

			Bounds bound = Util.GetObjectBound (obj);
			if (SetPosition (position)) {

				obj.transform.localScale = new Vector3 (scale, scale, 1f);
				_ai = obj.GetComponent<EnemyAI> ();
				if(_ai != null)
				{				
					_ai.Self = this;
				}

				BBox.Set (bound.min, bound.max);

				Layer = LayerMask.NameToLayer ("Enemy");
				Type = type;

				if(Parent != null)
				{
					Parent.Children.Add (this);
				}

				AddStat (ObjectStat.Setup);

				return true;
			}
		}

		DeleteObject ();

		return false;
	}

	public bool Set(ObjectType type, Vector3f position, float scale, BaseObject parent=null)
	{
		if(Object != null)
		{
			Object.transform.parent = (parent != null) ? parent.Object.transform : GameObject.Find ("Root/Map").transform;
			Parent = parent;

			Bounds bound = Util.GetObjectBound (Object);
			if (SetPosition (position)) {

				Object.transform.localScale = new Vector3 (scale, scale, 1f);

				BBox.Set (bound.min, bound.max);

				Layer = LayerMask.NameToLayer ("Enemy");
				Type = type;

				_ai = Object.GetComponent<EnemyAI> ();
				if(_ai != null)
				{				
					_ai.Self = this;
				}

				if(Parent != null)
				{
					Parent.Children.Add (this);
				}

				AddStat (ObjectStat.Setup);

				return true;
			}
		}

		return false;
	}

	public bool SetPosition(float x, float y, float z)
	{
		if (!float.IsNaN (x) && !float.IsNaN (y) && !float.IsNaN (z)) {
			Position.Set (x, y, z);

			if (Object != null) {
				Object.transform.localPosition = Position.Vec;
			}

			return true;
		}

		return false;
	}

	public bool SetPosition(Vector3f position)
	{
		if(!position.IsInvalid())
		{
			Position.Set (position.x, position.y, position.z);

			if (Object != null) {
				Object.transform.localPosition = Position.Vec;
			}

			return true;
		}

		return false;
	}

	public BaseObject Parent
	{
		get { return _parent; }
		set { _parent = value; }
	}

	public float AttackDamage
	{
		set { _attackDamage = value; }
	}

	public float Defence
	{
		set { _defence = value; }
	}

	public Vector3f MoveRange
	{
		get { return _moveRange; }
		set { _moveRange = value; }
	}

	/// <summary>
	/// The animated path needs both an AI and a hit direction; otherwise the enemy is only hidden
	/// and Removed is not set. Spike and ghost enemies play the same sound, other types play none,
	/// and the sound plays only when a SoundManager instance exists.
	/// </summary>
	public void RemoveEnemy(Vector3f dirHit = null)
	{
		if(_ai != null && dirHit != null)
		{
			AddStat(ObjectStat.Removed);

			if(!_ai.KillAnimation (dirHit))	SetVisible(false);

			if(Type == ObjectType.EnemySpike)
			{
				if (SoundManager.instance != null) {
					SoundManager.instance.PlayFx (FX.GhostDead, true);
				}	
			}
			else if(Type == ObjectType.EnemyGhost)
			{
				if (SoundManager.instance != null) {
					SoundManager.instance.PlayFx (FX.GhostDead, true);
				}
			}
		}
		else
		{
			SetVisible(false);
		}
	}

	public bool GetDamage(ref float damage)
	{
		// Only damage above the epsilon constant is reported; damage is left unchanged otherwise.
		if(_attackDamage > Constants.GeneralConstants._singleFloatEpsilonPico)
		{
			damage = _attackDamage;
			return true;
		}

		return false;
	}

	public bool GetDefence(ref float defence)
	{
		if(_attackDamage > Constants.GeneralConstants._singleFloatEpsilonPico)
		{
			defence = _defence;
			return true;
		}

		return false;
	}

	public void StartAI()
	{
		if(_ai != null)
		{
			_ai.StartAllAI ();
		}
	}
}
