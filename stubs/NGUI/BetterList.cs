// Stand-in for NGUI: the growable list NGUI fills with geometry.
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Offers only Add and enumeration of the first size items; NGUI's BetterList also has Clear,
/// Remove and an indexer.
/// </summary>
public class BetterList<T> : IEnumerable<T>
{
	public T[] buffer = new T[0];
	public int size = 0;

	public void Add(T item)
	{
		if (size == buffer.Length)
		{
			System.Array.Resize(ref buffer, System.Math.Max(8, buffer.Length * 2));
		}
		buffer[size++] = item;
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i)
		{
			yield return buffer[i];
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
