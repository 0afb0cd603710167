using System.Collections.Generic;

/// <summary>
/// Hands out its items in random order; each full bag gives every item as many times as it was
/// added, then the bag refills.
/// </summary>
public class ShuffleBag<T>
{
	private List<T> _items = new List<T>();
	private int _cursor = -1;

	public void Add(T item, int quantity)
	{
		for (int i = 0; i < quantity; i++)
		{
			_items.Add(item);
		}
		_cursor = _items.Count - 1;
	}

	public T Next()
	{
		if (_items.Count == 0)
		{
			return default(T);
		}

		// Items before the cursor are still in the bag; each draw swaps its pick behind the cursor.
		if (_cursor < 1)
		{
			_cursor = _items.Count - 1;
			return _items[0];
		}

		int index = NMRandom.Int(_cursor + 1);
		T item = _items[index];
		_items[index] = _items[_cursor];
		_items[_cursor] = item;
		_cursor--;

		return item;
	}
}
