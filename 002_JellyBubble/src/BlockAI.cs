/*
 * Drives one map block through a patrol and a fall-and-respawn cycle. The patrol loops between
 * Position minus and plus MoveRange. StartAllAI starts that patrol and sets every animator's
 * "status" to 0, and InitBlock then disables each animator. BlockRemoveAnimation sets "status" to
 * 1 and removes the block's children, and each RemoveBlock hides the block once the fall clip ends
 * and schedules PopBlock. PopBlock reverts the block and sets "status" back to 0. _tmpPos is
 * scratch storage shared by these methods.
 */
using System.Collections;

using UnityEngine;
using Protocol;

public class BlockAI : MonoBehaviour
{
	private enum BlockStat
	{
		None	= 0,
		Remove	= (1 << 0),
	}

	private const float _removeItemAniDuration = 0.75f;
	
	private MapBlock _self;
	private Animator[] _animators;
	private Constants _commonDef;
	private Vector3f[] _tmpPos;
	
#region PUBLIC_NONSTATIC

	public MapBlock Self
	{
		get { return _self; }
		set { _self = value; }
	}

	void Awake()
	{
		_tmpPos = new Vector3f[] { new Vector3f(), new Vector3f(), new Vector3f(), new Vector3f() };

		_commonDef = GameObject.Find("MainGameObject").GetComponent<Constants>();
		_animators = gameObject.GetComponentsInChildren<Animator>();
	}

	void Start()
	{
		if (_commonDef == null)
			throw new System.InvalidProgramException("Can't get primitive objects");
		
		StartAllAI();
	}

	/// <summary>
	/// Picks a target per axis: if the block is already at or below the low corner, it heads for
	/// the high corner, otherwise for the low one. Example: Position.x 2 and MoveRange.x 1 give
	/// corners 1 and 3; at x=1, dist is 0, so the target is 3; at x=3, dist is 2, so the target is
	/// 1. The iTween onComplete calls Movement again, so the patrol repeats until the tween is
	/// stopped or the block becomes invisible or removed.
	/// </summary>
	void Movement()
	{
		if (Self != null)
		{
			if (!Self.IsObjectStatOn(BaseObject.ObjectStat.Invisible | BaseObject.ObjectStat.Removed))
			{
				float px, py, dist;
				float limit		= Constants.GeneralConstants._singleFloatEpsilonPico;
				// 3.5 is used only when no Constants component was found.
				float speed		= (_commonDef != null) ? _commonDef.mapConfig._enemyMoveSpeed : 3.5f;

				_tmpPos[1].Set(Self.Position.x - Self.MoveRange.x, Self.Position.y - Self.MoveRange.y, 0);
				_tmpPos[2].Set(Self.Position.x + Self.MoveRange.x, Self.Position.y + Self.MoveRange.y, 0);
				
				// dst x
				px = _tmpPos[1].x;
				dist = Self.Object.transform.localPosition.x - px;
				if (dist < limit)
					px = _tmpPos[2].x;

				// dst y
				py = _tmpPos[1].y;
				dist = Self.Object.transform.localPosition.y - py;
				if (dist < limit)
					py = _tmpPos[2].y;

				_tmpPos[0].Set(px, py, 0);
				
				iTween.MoveTo(Self.Object, iTween.Hash("position", _tmpPos[0].Vec, "isLocal", true, "speed", speed, "easetype", iTween.EaseType.linear, "onComplete", "Movement", "oncompletetarget", gameObject));
			}
		}
	}
	
	/// <summary>
	/// Waits for the fall clip before hiding the block. Once the animator reports "Base
	/// Layer.fall", that clip's length replaces the 0.75 s default. delta counts from the
	/// coroutine's start, so frames spent before the state was reached count toward the wait.
	/// </summary>
	IEnumerator RemoveBlock(int idx)
	{
		MsgSetting popTimeSet	= GameDataManager.GetSetting("time_respawn_block");
		// The respawn delay defaults to 10 seconds when the "time_respawn_block" setting is
		// absent.
		float popSecond			= (popTimeSet != null) ? popTimeSet.v_float : 10.0f;

		string		name	= "Base Layer.fall";

		bool 		bSet	= false;
		float 		delta	= 0f;
		float		clipLength = _removeItemAniDuration;

		do 
		{
			if (bSet == false && _animators != null && idx < _animators.Length)
			{
				AnimatorStateInfo asi = _animators[idx].GetCurrentAnimatorStateInfo(0);
				if (asi.IsName(name))
				{
					clipLength = asi.length;
					bSet = true;
				}
			}
			
			delta += Time.deltaTime;
			
			yield return null;
		}  while (delta < clipLength);
		
		Self.SetVisible(false);
		// One RemoveBlock runs per animator, and each one cancels and re-invokes PopBlock. This
		// leaves a single pending respawn, timed from the last coroutine to finish.
		CancelInvoke("PopBlock");
		Invoke("PopBlock", popSecond);

		yield break;
	}

	/// <summary>
	/// Returns true only when Self and the animators exist; the child removal is skipped otherwise.
	/// </summary>
	public bool BlockRemoveAnimation()
	{
		if (Self != null && _animators != null)
		{
			// change state
			for (int i = 0; i < _animators.Length; ++i)
			{
				_animators[i].enabled = true;
				_animators[i].SetInteger("status", 1);

				StartCoroutine(RemoveBlock(i));
			}

			for (int i = 0; i < Self.Children.size; ++i)
			{
				if (Self.Children[i].GetType() == typeof(MapEnemy) &&
				    Self.Children[i].Type == BaseObject.ObjectType.EnemySpike ||
					Self.Children[i].Type == BaseObject.ObjectType.EnemyGhost)
				{
					MapEnemy enemy = (MapEnemy)Self.Children[i];

					if (enemy != null)
					{
						// The enemy is knocked diagonally up toward the side it sits on: (0.5,
						// 0.5) for positive local x, otherwise (-0.5, 0.5). It is moved under the
						// block's parent before RemoveEnemy runs.
						if (enemy.Object.transform.localPosition.x > 0)
							_tmpPos[0].Set(0.5f, 0.5f, 0f);
						else
							_tmpPos[0].Set(-0.5f, 0.5f, 0f);

						enemy.Object.transform.parent = Self.Parent.Object.transform;
						enemy.RemoveEnemy(_tmpPos[0]);
					}
				}
				else
					Self.Children[i].RemoveObject();
			}
			
			return true;
		}

		return false;
	}

	/// <summary>
	/// Exits as soon as the animator is in "Base Layer.normal", or after one second otherwise, and
	/// then disables that animator.
	/// </summary>
	IEnumerator InitBlock(int idx)
	{
		string 		name	= "Base Layer.normal";
		float 		delta	= 0f;
		
		do 
		{
			if (_animators != null && idx < _animators.Length)
			{
				AnimatorStateInfo asi = _animators[idx].GetCurrentAnimatorStateInfo(0);
				if (asi.IsName(name))
					break;
			}
			
			delta += Time.deltaTime;
			
			yield return null;
		}  while (delta < 1.0f);
		
		_animators[idx].enabled = false;

		yield break;
	}
	
	public void StartAllAI()
	{
		if (Self != null)
		{
			if (!Self.IsObjectStatOn(BaseObject.ObjectStat.Invisible | BaseObject.ObjectStat.Removed))
			{
				float norm = Self.MoveRange.Norm();
				float stdNorm = Constants.GeneralConstants._singleFloatEpsilonPico;
				
				// A MoveRange whose length is not above the epsilon leaves the block stationary.
				if (norm > stdNorm)
				Movement();
			}
		}
		
		if (_animators != null)
		{
			// change state
			for (int i = 0; i < _animators.Length; ++i)
			{
				_animators[i].enabled = true;
				_animators[i].SetInteger("status", 0);
				
				StartCoroutine(InitBlock(i));
			}
		}
	}
	
	/// <summary>
	/// Stopping the tween ends the Movement loop, because its onComplete no longer fires. A pending
	/// respawn is cancelled too.
	/// </summary>
	public void StopAllAI()
	{
		iTween.Stop(Self.Object);
		CancelInvoke("PopBlock");
	}
	
	/// <summary>
	/// Animators stay enabled here, unlike after StartAllAI.
	/// </summary>
	void PopBlock()
	{
		if (Self != null)
		{
			Self.RevertBlock();

			if (_animators != null)
			{
				for (int i = 0; i < _animators.Length; ++i)
					_animators[i].SetInteger("status", 0);
			}
		}
	}

#endregion PUBLIC_NONSTATIC
}
