using System;
using System.Collections;

using evrilix.ListLabel24.DesignerExtensions;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Collection of <see cref="IDesignerObject"/> objects
	/// </summary>
	public class DesignerObjectCollection : CollectionBase
	{
		/// <summary>
		/// Gets or sets a <see cref="IDesignerObject"/> object
		/// </summary>
		public IDesignerObject this[int index]
		{
			get
			{
				if (index > List.Count - 1)
					throw new System.IndexOutOfRangeException();

				return (IDesignerObject)List[index];
			}
			set { List[index] = value; }
		}

		/// <summary>Adds a designer object and returns its index.</summary>
		public int Add(IDesignerObject value)
		{
			return List.Add(value);
		}

		/// <summary>Adds the designer objects of an array.</summary>
		public void AddRange(IDesignerObject[] value)
		{
			for (int i = 0; i < value.Length; i++)
				Add(value[i]);
		}

		/// <summary>Adds the designer objects of another collection.</summary>
		public void AddRange(DesignerObjectCollection value)
		{
			for (int i = 0; i < value.Count; i++)
				Add(value[i]);
		}

		public bool Contains(IDesignerObject value)
		{
			return List.Contains(value);
		}

		public void CopyTo(IDesignerObject[] array, int index)
		{
			List.CopyTo(array, index);
		}

		public int IndexOf(IDesignerObject value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, IDesignerObject value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Returns an enumerator with a typed <see cref="DesignerObjectEnumerator.Current"/>.
		/// </summary>
		public DesignerObjectEnumerator GetEnumerator()
		{
			return new DesignerObjectEnumerator(this);
		}

		public void Remove(IDesignerObject value)
		{
			List.Remove(value);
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
