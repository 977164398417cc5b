using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

/// <summary>
/// T : target data types
/// !! DO NOT INHERIT CircularQueue.
/// </summary>
public class RandomAccessQueue<_QueueData>
{
	/// <summary>
	/// Flags kept beside each slot; a popped slot stays in the list and is skipped by Front and
	/// Get.
	/// </summary>
	private enum TaskFlag {
		tfNone							= 0x00, 
		tfReferenced					= 0x01, 
		tfPoped							= 0x02, 
	}
	
	private int							_maxQueueData;
	private int							_refIndicator;
	private int							_pushIndicator;
	private int							_priorityIndicator;
	private List<Pair<_QueueData, TaskFlag>>	_container;
	/// <summary>
	/// Two maps link a key to its slot both ways, so a slot overwritten when full can drop its old
	/// key.
	/// </summary>
	private Dictionary<long, int>		_assocKey2Indi;
	private Dictionary<int, long>		_assocIndi2Key;
	
	public RandomAccessQueue()
	{
		_maxQueueData = 0; 
		_refIndicator = -1; _pushIndicator = 0;
		_priorityIndicator = -1;
		_container = new List<Pair<_QueueData, TaskFlag>>();
	}
	
	/// <summary>
	/// Initialization.	
	/// </summary>
	/// <param name="maxQueueNum">Max queue number.</param>
	public void Initialize(int maxQueueNum = 10)
    {
		_assocKey2Indi = new Dictionary<long, int>();
		_assocIndi2Key = new Dictionary<int, long>();
		_maxQueueData = maxQueueNum;
		Clear();
	}
	
	/// <summary>
	/// Returns the front.
	/// </summary>
	/// <returns>targe data.</returns>
	public _QueueData Front()
    {
		int index = _refIndicator;
		// Without keyed items, the front moves forward from the read index to the first slot not
		// yet popped.
		if ( _assocKey2Indi.Count == 0 ) {
			int c_size = _container.Count;
			for ( int i=0; i < c_size; ++i ) {
				int idx = (_refIndicator + i) % _maxQueueData;
				if ( !IsStatOn(_container[idx].Second, TaskFlag.tfPoped) ) {
					_refIndicator = idx;
					index = _refIndicator;
					break;
				}
			}
		}
		else {
			// Keyed items are served first; which one comes from the dictionary's enumeration
			// order, not push order.
			var ator = _assocKey2Indi.GetEnumerator();
			if ( ator.MoveNext() ) {
				var p = ator.Current;
				_priorityIndicator = p.Value;
				index = _priorityIndicator;
			}
		}
		
		return _container[index].First;
	}
	
	/// <summary>
	/// Push the specified data with association key, key value need not be zero
	/// if you want make associate key and object index, key always greater equal 
	/// with 1.
	/// </summary>
	/// <param name="data">Data.</param>
	public void Push(_QueueData data, long key = 0)
    {
		if ( _maxQueueData == 0 )	return;;
		// always re-allocated
		int sz = _container.Count;
		// Whenever the stored count differs from capacity, the list is replaced by one holding a
		// slot for each index before the write.
		if ( sz != _maxQueueData ) {
			_container.Clear();
			// pre allocated for peform efficency. 
			_container = new List<Pair<_QueueData, TaskFlag>>(_maxQueueData);
			for ( int i=0; i < _maxQueueData; ++i )
				_container.Add(new Pair<_QueueData, TaskFlag>());
		}
		// A key already queued is ignored, so each key is held at most once; key 0 means no key.
		if ( _assocKey2Indi.Count > 0 && _assocKey2Indi.ContainsKey(key) )	return;
		// if is full, remove head and push end.
		if ( Full() ) {
			int idx = _pushIndicator - 1;
			if ( idx < 0 ) idx = _maxQueueData - 1;
			
			// clear associated index to key.
			long getKey;
			if ( _assocIndi2Key.TryGetValue(idx, out getKey) ) {
				if ( _assocKey2Indi.ContainsKey(getKey) )
					_assocKey2Indi.Remove(getKey);
				_assocIndi2Key.Remove(idx);
			}
			// assign current assiciating key.
			if ( key != 0 ) {
				_assocIndi2Key.Add(idx, key);
				_assocKey2Indi.Add(key, idx);
			}
			
			// Items are stored as serialized copies, so later changes to the pushed object do not
			// reach the queue.
			_container[idx].First = DeepClone(data);
			_container[idx].Second = TaskFlag.tfNone;
		}
		else {
			// Pushing into an empty queue moves the read index to the new slot.
			if ( Empty() )	_refIndicator = _pushIndicator;
			// associate key and time.
			if ( key != 0 ) {
				_assocIndi2Key.Add(_pushIndicator, key);
				_assocKey2Indi.Add(key, _pushIndicator);
			}
			_container[_pushIndicator].First = DeepClone(data);
			_container[_pushIndicator++].Second = TaskFlag.tfNone;
			_pushIndicator %= _maxQueueData;
		}
	}
	
	/// <summary>
	/// Pop this instance.
	/// </summary>
	public void Pop()
    {
		if ( Empty() ) return;
		int index = _refIndicator;
		
		// A keyed item chosen by Front is popped ahead of the ordinary front.
		if ( _priorityIndicator > -1 ) {
			index = _priorityIndicator;
		}
		
		long getKey;
		if ( _assocIndi2Key.TryGetValue(index, out getKey) ) {
			if ( _assocKey2Indi.ContainsKey(getKey) )
				_assocKey2Indi.Remove(getKey);
			_assocIndi2Key.Remove(index);
		}
		
		// set once popped.
		_container[index].Second |= TaskFlag.tfPoped;
		if ( index == _refIndicator ) {
			_priorityIndicator = -1;
			_refIndicator++;
			_refIndicator %= _maxQueueData;
			// A read index of -1 marks the queue as empty.
			if ( _refIndicator == _pushIndicator )
				_refIndicator = -1;
		}
		else {
			// reset priority
			_priorityIndicator = -1;
		}
	}
	
	/// <summary>
	/// Empty this instance.
	/// </summary>
	public bool Empty()
    {
		return (_container.Count == 0 || _refIndicator == -1) ? true : false;
	}
	
	/// <summary>
	/// Full this instance.
	/// </summary>
	public bool Full()
    {
		// Full once the push index catches up with the read index.
		return (_pushIndicator == _refIndicator) ? true : false;
	}
	
	/// <summary>
	/// Clear this instance.
	/// </summary>
	public void Clear()
	{
		_refIndicator = -1; _pushIndicator = 0; _priorityIndicator = -1;
		if (_container != null) {
			_container.Clear();
		}
		if (_assocIndi2Key != null) {
			_assocIndi2Key.Clear();
		}
		if (_assocKey2Indi != null) {
			_assocKey2Indi.Clear();
		}
    }
	
	/// <summary>
	/// Size this instance.
	/// </summary>
	public int Size()
	{
		if ( Full() )
			return _maxQueueData;
		if ( Empty() )
			return 0;
		
		if ( _refIndicator < _pushIndicator )
			return _pushIndicator - _refIndicator;
		else
			return _maxQueueData - (_refIndicator - _pushIndicator);
	}
	
	/// <summary>
	/// Get the specified pos.
	/// </summary>
	/// <returns>targe data.</returns>
	/// <param name="pos">Position.</param>
	public _QueueData Get(int pos)
    {
		// find a appropriate data pos.
		int c_size = _container.Count;
		for ( int i=0; i < c_size; ++i ) {
			int idx = (_refIndicator + i) % _maxQueueData;
			if ( !IsStatOn(_container[idx].Second, TaskFlag.tfPoped) ) {
				_refIndicator = idx;
				break;
			}
		}
		
		return _container[(_refIndicator + pos) % _maxQueueData].First;
	}
	
	/// <summary>
	/// True if any bit of checkStat is set in stat.
	/// </summary>
	private bool IsStatOn(TaskFlag stat, TaskFlag checkStat)
    {
		return (stat & checkStat) != 0 ? true : false;
	}

	/// <summary>
	/// Copy the specified object deeply.
	/// reference: http://stackoverflow.com/questions/78536/cloning-objects-in-c-sharp
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <typeparam name="ObjectType">The 1st type parameter.</typeparam>
	private static ObjectType DeepClone<ObjectType>(ObjectType obj)
    {
		using(MemoryStream ms = new MemoryStream()) {
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(ms, obj);
			// rewind to the position.
			ms.Position = 0;
			return (ObjectType)bf.Deserialize(ms);
		}
	}
}
