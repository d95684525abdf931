using System.Collections;

using evrilix.ListLabel24.DesignerExtensions;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Collection of <see cref="IDesignerObject"/> objects
	/// </summary>
	public class DesignerObjectCollection : CollectionBase
	{
		/// <summary>Adds a designer object and returns its index.</summary>
		public int Add(IDesignerObject value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Returns an enumerator with a typed <see cref="DesignerObjectEnumerator.Current"/>.
		/// </summary>
		public DesignerObjectEnumerator GetEnumerator()
		{
			return new DesignerObjectEnumerator(this);
		}

		/// <summary>
		/// Wraps the collection's inner enumerator. Changing the collection during enumeration makes
		/// MoveNext throw InvalidOperationException.
		/// </summary>
		public class DesignerObjectEnumerator : IEnumerator
		{
			private IEnumerator baseEnumerator;

			public DesignerObjectEnumerator(DesignerObjectCollection mappings)
			{
				// The cast picks CollectionBase's enumerator, not the typed GetEnumerator of the collection.
				this.baseEnumerator = ((IEnumerable)mappings).GetEnumerator();
			}

			public IDesignerObject Current
			{
				get { return (IDesignerObject)(baseEnumerator.Current); }
			}

			object IEnumerator.Current
			{
				get { return baseEnumerator.Current; }
			}

			public bool MoveNext()
			{
				return baseEnumerator.MoveNext();
			}

			public void Reset()
			{
				baseEnumerator.Reset();
			}
		}
	}
}
