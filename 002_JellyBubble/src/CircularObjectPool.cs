using System;

using UnityEngine;
using System.Linq;

/// <summary>
/// object pool data is base of baseObject.
/// </summary>
public class CircularObjectPool<_QueueData> : CircularQueue<_QueueData> where _QueueData : BaseObject
{
	/// <summary>
	/// Null when TypeUtility has no ITypeUtility for the element type, which makes Initialize a
	/// no-op.
	/// </summary>
	protected ITypeUtility<_QueueData>		_iTypeUtil;
	
	public CircularObjectPool()
    {
		_iTypeUtil = new TypeUtility() as ITypeUtility<_QueueData>;
	}
	
	/// <summary>
	/// The given object is kept at slot 0 as a template; pooled items live in slots 1 and above,
	/// hence the +1 offsets below.
	/// </summary>
	public void Initialize(_QueueData data, int maxQueueNum = 5000)
    {
		if ( _iTypeUtil == null )	return;
		base.Initialize(maxQueueNum);
		data.Object.SetActive(true);
		_container.Add(data);
	}
	
	public _QueueData GrabFront()
    {
		if ( !IsValid() )	return null;
		int size = Size();
		if ( size == 0 ) {
			// When nothing is queued, a new copy of the template is made and handed out at once
			// instead of waiting for a returned item.
			if ( Push(_container[0], true) ) {
				_refIndicator = _pushIndicator - 1;
				_QueueData ref_data = Front();
				Pop();
				// Indices run over the pooled slots only, so they wrap at Count - 1, leaving out
				// the template.
				_pushIndicator %= _container.Count - 1;
				return ref_data;
			}
		}
		else{
			_QueueData ref_data = Front();
			Pop();
			return ref_data;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the front.
	/// </summary>
	/// <returns>targe data.</returns>
	public new _QueueData Front()
    {
		int idx = _refIndicator;
		int size = _container.Count;
		if ( idx < size )
			return _container[idx + 1];
		return null;
	}
	
	/// <summary>
	/// Get the specified pos.
	/// </summary>
	/// <returns>targe data.</returns>
	/// <param name="pos">Position.</param>
	public new _QueueData Get(int pos)
    {
		int idx = _refIndicator + pos;
		idx %= _container.Count - 1;
		int size = _container.Count;
		if ( idx < size )
			return _container[idx + 1];
		return null;
	}
	
	/// <summary>
	/// Duplicates the object by copy second argument.
	/// </summary>
	/// <param name="data">Data.</param>
	public bool Push(_QueueData data, bool duplicate = false)
    {
		if ( _maxQueueData == 0 )	return false;
		if ( duplicate ) {
			// At most maxQueueNum copies plus the template are ever created; past that the push
			// fails.
			if ( _container.Count < _maxQueueData + 1 ) {
				var copyData = _iTypeUtil.DuplicateFrom(data);
				// copy key value to object.
				_container.Add(copyData);
				_pushIndicator = _container.Count - 1;
			}
			else	return false;
		}
		else if ( Full() ) {
			int idx = _pushIndicator;
			_container[idx + 1] = data;
		}
		else {
			int size = Size();
			if ( size < (_container.Count - 1) ) {
				int idx = _pushIndicator;
			_container[idx + 1] = data;
			}
			else {
				throw new System.InsufficientMemoryException("insufficient circular queue memory");
			}
			_pushIndicator++;
			_pushIndicator %= _container.Count - 1;
		}

		return true;
	}

	/// <summary>
	/// Pop this instance.
	/// </summary>
	public new void Pop()
    {
		if ( Empty() ) return;
		_refIndicator++;
		_refIndicator %= _container.Count - 1;
	}

	/// <summary>
	/// Pushs the container back.
	/// </summary>
	/// <param name="data">Data.</param>
	public void PushBack(_QueueData data)
	{
		// A returned item that does not fit is destroyed rather than kept.
		if ( Full() ) {
			GameObject.Destroy(data.Object);
			return;
		}
		Push(data, false);
	}
	
	/// <summary>
	/// Full this instance.
	/// </summary>
	public new bool Full()
    {
		return Size() == _container.Count - 2;
	}

	/// <summary>
	/// Clear this instance.
	/// </summary>
	public new void Clear()
	{
		// Clear keeps the template at slot 0 so later copies can still be made.
		_QueueData data = _container[0];
	    base.Clear();
	    _container.Add(data);
	}

	/// <summary>
	/// Size this instance.
	/// </summary>
	public new int Size()
	{
		int width = _pushIndicator - _refIndicator;
		if ( width < 0 )
			width += _container.Count - 1;
		return width;
	}
	
	private bool IsValid()
    {
		return _container.Count > 0;
	}

	private int Capacity()
    {
		// Free pooled slots: pooled items not yet queued.
		return _container.Count - 1 - Size();
	}
}

// EOF
