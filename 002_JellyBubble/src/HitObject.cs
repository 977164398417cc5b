/*
 * A fixed-capacity buffer of hit records: Init sizes the list to capacity (default 64) through
 * ListEx.Resize. Add copies each record into the next slot, and Flush resets the count so the
 * slots are reused without new xInfo objects.
 */
using System.Collections.Generic;

using JellyBubble;

public class xInfo {

  public xInfo ()
  {
     this.xObj  = null;
     this.xArea = new Vector3f ();
  }

	public BaseObject xObj;
	public Vector3f    xArea;

}

public class HitObject {

	int _numMaxObject; // 64.
	int _size;

	List<xInfo> _lists;

	public HitObject ()
	{
		this._numMaxObject = 64;
		this._lists        = new List<xInfo> ();

		Init ();
	}

	public HitObject (int numInit)
	{
		this._numMaxObject = numInit;
		this._lists        = new List<xInfo> ();

		Init ();
	}

	public int size
	{
		get {
			return this._size;
		}
	}

	// ========================== Method function. ========================== //

	void Init()
	{
		ListEx.Resize<xInfo> (_lists, _numMaxObject);

       this.Flush ();

	}

	public void Add (xInfo xObj)
	{
		// When full, the last slot is overwritten and size stays at the cap; with capacity 64, a
		// 65th Add replaces index 63.
		if (this._size < _numMaxObject)
		{
			int idx = _size;
			// Fields are copied into the existing slot rather than storing the caller's xInfo.
			_lists[idx].xObj = xObj.xObj;
			_lists[idx].xArea.Set (xObj.xArea.Vec);
			_size ++;
		}
		else
		{
			_lists[_numMaxObject - 1].xObj = xObj.xObj;
			_lists[_numMaxObject - 1].xArea.Set (xObj.xArea.Vec);
		}
	}

	public void Flush ()
	{
		this._size = 0;
	}

	// ========================= Getter && Setter function. ========================= //

	public xInfo this [int index] {

		get
		{

			// The index is checked against the list's capacity, not size, so slots past size
			// return entries left over from before Flush.
			if (index < this._lists.Count)
				return this._lists [index];
			else
				throw new System.IndexOutOfRangeException ("Invalid index of lists! (HitObject)");
			
		}

		set
		{

			if (index < this._lists.Count)
				this._lists [index] = value;
			else
				throw new System.IndexOutOfRangeException ("Invalid index of lists! (HitObject)");
		}

	}

}
