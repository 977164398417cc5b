using System.Collections.Generic;

/// <summary>
/// T : target data types
/// this is circular queue, so this is like look like queue, but in here 
/// make simulate circulator, and always data push to container.
/// </summary>
public class CircularQueue<_QueueData> where _QueueData : class
{
	/// <summary>
	/// Holds one slot fewer than this count: one slot stays empty so a full queue can be told from
	/// an empty one.
	/// </summary>
	protected int							_maxQueueData;
	protected int							_refIndicator;
	protected int							_pushIndicator;
	protected List<_QueueData>				_container;
	
	public CircularQueue() {
		_maxQueueData = 0;
		_refIndicator = 0; _pushIndicator = 0;
		_container = new List<_QueueData>();
	}
	
	public int			MaxCount { get { return _maxQueueData; } }
	
	/// <summary>
	/// Initialization.	
	/// </summary>
	/// <param name="maxQueueNum">Max queue number.</param>
	public void Initialize(int maxQueueNum = 10)
    {
		_maxQueueData = maxQueueNum;
		Clear();
		_container.Capacity = maxQueueNum;
	}
	
	/// <summary>
	/// Returns the front.
	/// </summary>
	/// <returns>targe data.</returns>
	public _QueueData Front()
    {
		int idx = _refIndicator;
		int size = _container.Count;
		if ( idx < size )
			return _container[idx];
		return null;
	}
	
	/// <summary>
	/// Get the specified pos.
	/// </summary>
	/// <returns>targe data.</returns>
	/// <param name="pos">Position.</param>
	public _QueueData Get(int pos)
    {
		int idx = _refIndicator + pos;
		int size = _container.Count;
		// Positions wrap, so a pos past the stored items can land on an older slot.
		idx %= _maxQueueData;
		if ( idx < size )
			return _container[idx];
		return null;
	}
	
	/// <summary>
	/// Push the specified data.
	/// </summary>
	/// <param name="data">Data.</param>
	public void Push(_QueueData data)
    {
		// Does nothing until Initialize has set a nonzero capacity.
		if ( _maxQueueData == 0 )	return;
		// When full, the newest item is overwritten instead of growing or dropping the oldest.
		if ( Full() ) {
			int idx = _pushIndicator - 1;
			if ( idx < 0 ) idx = _maxQueueData - 1;
			_container[idx] = data;
			return;
		}
		int size = _container.Count;
		// check size
		if ( _pushIndicator >= size )	_container.Add(data);
		else _container[_pushIndicator] = data;
		// indicating.
		_pushIndicator++;
		_pushIndicator %= _maxQueueData;
	}
	
	/// <summary>
	/// Pop this instance.
	/// </summary>
	public void Pop()
    {
		if ( Empty() ) return;
		_refIndicator++;
		_refIndicator %= _maxQueueData;
	}
	
	/// <summary>
	/// Empty this instance.
	/// </summary>
	public bool Empty()
    {
		return _pushIndicator == _refIndicator;
	}
	
	/// <summary>
	/// Full this instance.
	/// </summary>
	public bool Full()
    {
		// With a capacity of 10, the queue is full at 9 items.
		return Size() == _maxQueueData - 1;
	}
	
	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear()
	{
	    _refIndicator = 0; _pushIndicator = 0;
	    if (_container != null)
	    {
	        _container.Clear();
	    }
	}
	
	/// <summary>
	/// Flush this instance.
	/// </summary>
	public void Flush()
	{
		if ( Size() > 0 )
			do { Pop(); } while ( Size() > 0 );
	}
	
	/// <summary>
	/// Size this instance.
	/// </summary>
	public int Size()
	{
		// A negative gap means the push index has wrapped; adding the stored count gives the real
		// size.
		int width = _pushIndicator - _refIndicator;
		if ( width < 0 )
			width += _container.Count;
		return width;
	}
}

// EOF
