/*
 * Wraps a Unity GameObject together with its own position, bounding box, layer, tag time, type, a
 * bit-flag status and a child list. SetVisible switches the GameObject's active state and keeps
 * the Invisible flag in step with it. DeleteObject destroys the GameObject and marks the object
 * Removed. Reset clears every field so the same instance can be reused. Status changes go through
 * AddStat and RemoveStat, so several flags can be on at once.
 */
using UnityEngine;

public class BaseObject
{
	/// <summary>
	/// Each value is a single bit, so flags combine; for example Setup | Removed is 1 | 4 = 5.
	/// </summary>
	public enum ObjectStat
	{
		None		= 0,
		Setup		= (1 << 0),
		Invisible	= (1 << 1),
		Removed		= (1 << 2),
		Fever		= (1 << 3),
		BeingDestroyed	= (1 << 4),
	}

	/// <summary>
	/// Values are implicit and sequential, so inserting a member shifts the numeric value of every
	/// member after it, including the Count entries that close each group.
	/// </summary>
	public enum ObjectType
	{
		None = 0,
		
		// terrain
		TerrainSection_Normal,
		TerrainSection_Bonus,
		TerrainSection_Semiboss,
		CountTerrain,
		
		// block
		BlockStart,
		BlockNormal1,
		BlockNormal2,
		BlockNormal3,
		BlockNormal4,
		BlockNormal5,
		BlockFragile1,
		BlockFragile2,
		BlockFragile3,
		BlockHorizontal1,
		BlockHorizontal2,
		BlockVertical1,
		BlockVertical2,
		CountBlock,
		
		// warning
		Warning,
		CritLine,
		RecordLine,
		
		// ui
		FloatingScore,
		CountBase,
		
		// Item
		// shop
		Gem,
		Gold,
		Boost,
		PotionSmall,
		EmptyJump,
		
		// normal
		RainbowRed,
		RainbowOrange,
		RainbowYellow,
		RainbowGreen,
		RainbowBlue,
		RainbowPurple,
		Bubble_J,
		Bubble_E,
		Bubble_LL,
		Bubble_LR,
		Bubble_Y,
		
		// special
		Flower,
		Ninja,
		Overwhelming,
		Jetpack,
		Giant,
		Magnet,
		Bubble_Pet1,
		Bubble_Pet2,
		Bubble_Pet3,
		Bubble_Pet4,
		Bubble_Pet5,
		Bubble_Pet6,
		Bubble_Pet7,
		Bubble_Pet8,
		Bubble_Pet9,
		Bubble_Pet10,
		WeaponShuriken,
		CountItem,

		// ui
		UICombo,
		UIPerfect,
		UIReward,
		UIGold,
		JetPackLobby,
		LifeLobby,
		MagnetLobby,
		OverwhelmingLobby,
		NinjaLobby,
		CountUI,
		
		// Enemy
		EnemyGhost,
		EnemySpike,
		CountEnemy,

		// Pet
		Pet1, Pet2, Pet3, Pet4, Pet5, Pet6, Pet7, Pet8, Pet9, Pet10,
		CountPet,
		
		// Background
		BgCloud1_1, BgCloud1_2,
		CountBg,

		// etc
		Sound,
		Count,
	}

	private int _layer;
	private float _tmTag;

	private ObjectStat _status;
	private ObjectType _type;

	private GameObject _object;
	private Vector3f _position;
	private Rectanglef _bbox;
	private BetterList<BaseObject> _children;

#region PUBLIC_NONSTATIC

	public BaseObject()
	{
		_position = new Vector3f();
		_bbox = new Rectanglef();
		_children = new BetterList<BaseObject>();
	}

	public int Layer
	{
		get { return _layer; }
		set { _layer = value; }
	}

	public float TagTime
	{
		get { return _tmTag; }
		set { _tmTag = value; }
	}

	protected ObjectStat Status
	{
		get { return _status; }
		set { _status = value; }
	}

	public ObjectType Type
	{
		get { return _type; }
		set { _type = value; }
	}

	public GameObject Object
	{
		get { return _object; }
		set { _object = value; }
	}

	public Vector3f Position
	{
		get { return _position; }
		set { _position = value; }
	}

	public Rectanglef BBox
	{
		get { return _bbox; }
		set { _bbox = value; }
	}

	public BetterList<BaseObject> Children
	{
		get { return _children; }
		set { _children = value; }
	}

	/// <summary>
	/// Acts only when the active state actually changes, so the Invisible flag stays tied to the
	/// GameObject's own activeSelf. Does nothing when Object is null.
	/// </summary>
	public void SetVisible(bool visible)
	{
		if (Object != null)
		{
			if (!visible)
			{
				if (Object.activeSelf)
				{
					Object.SetActive(false);

					AddStat(ObjectStat.Invisible);
				}
			}
			else
			{
				if (!Object.activeSelf)
				{
					Object.SetActive(true);

					RemoveStat(ObjectStat.Invisible);
				}
			}
		}
	}

	/// <summary>
	/// Only hides the object; the GameObject stays alive and can be shown again, unlike
	/// DeleteObject.
	/// </summary>
	public void RemoveObject()
	{
		SetVisible(false);
	}

	/// <summary>
	/// Does nothing when no GameObject is held. BBox and Position are reset in place, so the same
	/// instances stay referenced.
	/// </summary>
	public void DeleteObject()
	{
		if (_object != null)
		{
			GameObject.Destroy(_object);

			BBox.Reset();
			Position.Invalid();
			_object = null;

			AddStat(ObjectStat.Removed);
		}
	}

	public bool IsObjectStatOn(ObjectStat checkStat)
	{
		// True only when every bit of checkStat is set; checking None always returns true because
		// x & 0 equals 0.
		return ((_status & checkStat) == checkStat) ? true : false;
	}
	
#endregion PUBLIC_NONSTATIC

#region PROTECTED_NONSTATIC

	/// <summary>
	/// Detaches the GameObject from its parent. The just-reset position vector becomes both its
	/// local position and, read as Euler angles, its local rotation.
	/// </summary>
	protected void Reset()
	{
		_layer = 0;
		_tmTag = 0;

		_status = ObjectStat.None;
		_type = ObjectType.None;
	
		_position.Reset();
		_bbox.Reset();
		_children.Clear();

		if(Object != null)
		{
			Object.transform.parent = null;
			Object.transform.localPosition = _position.Vec;
			Object.transform.localRotation = Quaternion.Euler(_position.Vec);
		}
	}

	protected void AddStat(ObjectStat add)
	{
		_status |= add;
	}

	protected void RemoveStat(ObjectStat del)
	{
		// Clears only the given bits; for example status 7 (Setup, Invisible, Removed) minus
		// Invisible leaves 5.
		_status &= ~del;
	}

	protected void ResetStat()
	{
		_status = ObjectStat.None;
	}

#endregion PROTECTED_NONSTATIC
}
