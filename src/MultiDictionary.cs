using System.Collections.Generic;

/// <summary>
/// A dictionary holding every value added under a key, in the order added: the table parsers add
/// one row per line, so a key's rows come back in file order.
/// </summary>
public class MultiDictionary<TKey, TValue>
{
	readonly Dictionary<TKey, List<TValue>> _dic = new Dictionary<TKey, List<TValue>>();

	public void Add(TKey key, TValue value)
	{
		List<TValue> list;
		if (!_dic.TryGetValue(key, out list))
		{
			list = new List<TValue>();
			_dic.Add(key, list);
		}
		list.Add(value);
	}

	// The key's own list (callers may remove from it); a key with no values gives an empty list.
	public List<TValue> this[TKey key]
	{
		get
		{
			List<TValue> list;
			return _dic.TryGetValue(key, out list) ? list : new List<TValue>();
		}
	}

	public void Clear()
	{
		_dic.Clear();
	}
}
