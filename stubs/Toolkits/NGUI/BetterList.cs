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

	// By index up to the size of the moment: a list that grows while a coroutine walks it (the
	// pets following) is walked on.
	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < items.Count; i++)
			yield return items[i];
	}
}
