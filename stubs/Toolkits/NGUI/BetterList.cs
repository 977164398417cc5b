// Stands in for NGUI's BetterList<T>: a growable list read by index with a size count, as the
// scripts use it (Add, RemoveAt, Clear, foreach).
using System.Collections.Generic;

public class BetterList<T>
{
	readonly List<T> items = new List<T>();

	public int size
	{
		get { return items.Count; }
	}

	public T this[int i]
	{
		get { return items[i]; }
		set { items[i] = value; }
	}

	public void Add(T item)
	{
		items.Add(item);
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}

	public void Clear()
	{
		items.Clear();
	}

	public IEnumerator<T> GetEnumerator()
	{
		return items.GetEnumerator();
	}
}
