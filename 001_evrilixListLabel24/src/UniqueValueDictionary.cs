using System;
using System.Collections;
using System.Collections.Generic;

namespace evrilix.ListLabel24.PublicApi
{
	/// <summary>
	/// A dictionary in which no two keys have the same value, so that each value leads back to one key
	/// (a display name to its item). Storing a value that another key already has is refused: the
	/// dictionary stays as it was and the attempt is logged as a warning.
	/// </summary>
	public class UniqueValueDictionary<TKey, TValue> : IDictionary<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();
		private readonly ILlLogger _logger;

		public UniqueValueDictionary(ILlLogger logger)
		{
			_logger = logger ?? LoggingHelper.DummyLogger;
		}

		/// <summary>Gets a value, or sets it unless another key has it.</summary>
		public TValue this[TKey key]
		{
			get { return _items[key]; }
			set
			{
				if (!IsUsedByOtherKey(key, value))
					_items[key] = value;
			}
		}

		public ICollection<TKey> Keys { get { return _items.Keys; } }

		public ICollection<TValue> Values { get { return _items.Values; } }

		public int Count { get { return _items.Count; } }

		public bool IsReadOnly { get { return false; } }

		/// <summary>Adds an entry unless another key has the value; an existing key throws ArgumentException.</summary>
		public void Add(TKey key, TValue value)
		{
			if (!IsUsedByOtherKey(key, value))
				_items.Add(key, value);
		}

		public void Add(KeyValuePair<TKey, TValue> item)
		{
			Add(item.Key, item.Value);
		}

		public void Clear()
		{
			_items.Clear();
		}

		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			return ((ICollection<KeyValuePair<TKey, TValue>>)_items).Contains(item);
		}

		public bool ContainsKey(TKey key)
		{
			return _items.ContainsKey(key);
		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<TKey, TValue>>)_items).CopyTo(array, arrayIndex);
		}

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _items.GetEnumerator();
		}

		public bool Remove(TKey key)
		{
			return _items.Remove(key);
		}

		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			return ((ICollection<KeyValuePair<TKey, TValue>>)_items).Remove(item);
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			return _items.TryGetValue(key, out value);
		}

		private bool IsUsedByOtherKey(TKey key, TValue value)
		{
			EqualityComparer<TValue> valueComparer = EqualityComparer<TValue>.Default;
			foreach (KeyValuePair<TKey, TValue> pair in _items)
			{
				if (!_items.Comparer.Equals(pair.Key, key) && valueComparer.Equals(pair.Value, value))
				{
					_logger.Warn(LogCategory.Net, "'{0}' is not stored for '{1}': it is already the value of '{2}'.", value, key, pair.Key);
					return true;
				}
			}
			return false;
		}
	}
}
