using System.Collections.Generic;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Builds a dictionary in one expression: <c>new DictionaryBuilder&lt;K, V&gt;().Add(k1, v1).Add(k2, v2).Build()</c>.
	/// </summary>
	internal sealed class DictionaryBuilder<TKey, TValue>
	{
		private readonly Dictionary<TKey, TValue> _items = new Dictionary<TKey, TValue>();

		/// <summary>Adds an entry; a key that is already present throws ArgumentException.</summary>
		public DictionaryBuilder<TKey, TValue> Add(TKey key, TValue value)
		{
			_items.Add(key, value);
			return this;
		}

		/// <summary>A dictionary with the entries added so far.</summary>
		public Dictionary<TKey, TValue> Build()
		{
			return new Dictionary<TKey, TValue>(_items);
		}
	}
}
