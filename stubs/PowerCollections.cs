// STAND-IN for Wintellect.PowerCollections (OrderedMultiDictionary only, with just the members the add-in calls).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Wintellect.PowerCollections
{
	/// <summary>Keys ordered by the given comparer; each key holds a list of values ordered by Comparer&lt;TValue&gt;.Default
	/// (equal values keep insertion order). Count is the number of distinct keys.</summary>
	public class OrderedMultiDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, ICollection<TValue>>>
	{
		readonly bool m_bAllowDuplicateValues;
		readonly SortedDictionary<TKey, List<KeyValuePair<TKey, TValue>>> m_map;
		static readonly IComparer<TValue> s_cmp = Comparer<TValue>.Default;

		public OrderedMultiDictionary(bool allowDuplicateValues, IComparer<TKey> keyComparer)
		{
			m_bAllowDuplicateValues = allowDuplicateValues;
			m_map = new SortedDictionary<TKey, List<KeyValuePair<TKey, TValue>>>(keyComparer);
		}
		public int Count => m_map.Count;
		public bool ContainsKey(TKey key) => m_map.ContainsKey(key);
		public ICollection<TValue> this[TKey key] => new View(this, key);

		public void Add(TKey key, TValue value)
		{
			List<KeyValuePair<TKey, TValue>> l;
			if (!m_map.TryGetValue(key, out l)) m_map[key] = l = new List<KeyValuePair<TKey, TValue>>();
			int i = l.Count;
			while (i > 0 && s_cmp.Compare(l[i - 1].Value, value) > 0) i--;
			if (!m_bAllowDuplicateValues && i > 0 && s_cmp.Compare(l[i - 1].Value, value) == 0) { l[i - 1] = new KeyValuePair<TKey, TValue>(key, value); return; }
			l.Insert(i, new KeyValuePair<TKey, TValue>(key, value));
		}
		/// <summary>Removes the last pair of the key whose value compares equal to value.</summary>
		public bool Remove(TKey key, TValue value)
		{
			List<KeyValuePair<TKey, TValue>> l;
			if (!m_map.TryGetValue(key, out l)) return false;
			for (int i = l.Count - 1; i >= 0; i--)
				if (s_cmp.Compare(l[i].Value, value) == 0)
				{
					l.RemoveAt(i);
					if (l.Count == 0) m_map.Remove(key);
					return true;
				}
			return false;
		}
		public IEnumerator<KeyValuePair<TKey, ICollection<TValue>>> GetEnumerator()
		{
			foreach (var kv in m_map) yield return new KeyValuePair<TKey, ICollection<TValue>>(kv.Value[0].Key, new View(this, kv.Key));
		}
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		// Live read-only view of one key's values.
		class View : ICollection<TValue>
		{
			readonly OrderedMultiDictionary<TKey, TValue> d; readonly TKey k;
			public View(OrderedMultiDictionary<TKey, TValue> dict, TKey key) { d = dict; k = key; }
			List<KeyValuePair<TKey, TValue>> L { get { List<KeyValuePair<TKey, TValue>> l; return d.m_map.TryGetValue(k, out l) ? l : new List<KeyValuePair<TKey, TValue>>(); } }
			public int Count => L.Count;
			public bool IsReadOnly => true;
			public bool Contains(TValue item) => L.Exists(p => s_cmp.Compare(p.Value, item) == 0);
			public void CopyTo(TValue[] array, int index) { foreach (var p in L) array[index++] = p.Value; }
			public IEnumerator<TValue> GetEnumerator() { foreach (var p in L.ToArray()) yield return p.Value; }
			IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
			/// <summary>
			/// Add, Remove and Clear throw in this stub, unlike PowerCollections, whose per-key
			/// collection is a live view that changes the dictionary.
			/// </summary>
			public void Add(TValue item) => throw new NotSupportedException();
			public bool Remove(TValue item) => throw new NotSupportedException();
			public void Clear() => throw new NotSupportedException();
		}
	}
}

