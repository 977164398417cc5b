/*
 * A BaseObject used for UI elements that carries a reward and a parent reference. Set assigns the
 * type, shows a nonzero reward as "+N" on the UILabel, and zeroes local position and rotation.
 */
using UnityEngine;

public class UIObject : BaseObject
{
	private uint _reward;
	private BaseObject _parent;

#region PUBLIC_NONSTATIC

	public UIObject()
	{
		Reset();
	}

	public BaseObject Parent
	{
		get { return _parent; }
		set { _parent = value; }
	}

	/// <summary>
	/// Declared with new, so calling Reset through a BaseObject reference runs only the base
	/// version and leaves _reward set.
	/// </summary>
	public new void Reset()
	{
		base.Reset();

		_reward = 0U;
	}

	public void Set(ObjectType type, uint reward = 0U)
	{
		Type = type;

		if (reward != 0U)
		{
			UILabel comp;
			
			comp = Object.GetComponent<UILabel>();
			comp.text = string.Format("+{0}", reward);
			comp.alpha = 1;
			SetReward(reward);
		}

		Object.transform.localPosition = new Vector3(0, 0, 0);
		Object.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
	}

	public void SetReward(uint reward)
	{
		_reward = reward;
	}

	/// <summary>
	/// For a zero reward, returns false and leaves result unchanged.
	/// </summary>
	public bool GetReward(ref uint result)
	{
		if (_reward > 0)
		{
			result = _reward;

			return true;
		}

		return false;
	}

#endregion PUBLIC_NONSTATIC
}
