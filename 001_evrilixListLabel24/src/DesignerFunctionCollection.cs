using System;
using System.Collections;

using evrilix.ListLabel24.DesignerExtensions;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Collection of <see cref="IDesignerFunction"/> objects
	/// </summary>
	public class DesignerFunctionCollection : CollectionBase
	{
		/// <summary>
		/// Gets or sets a <see cref="IDesignerFunction"/> object
		/// </summary>
		public IDesignerFunction this[int index]
		{
			get
			{
				// Only the upper bound is checked here. A negative index reaches the inner list,
				// which throws ArgumentOutOfRangeException instead.
				if (index > List.Count - 1)
					throw new System.IndexOutOfRangeException();

				return (IDesignerFunction)List[index];
			}
			// There is no own check; CollectionBase rejects an index outside the list and a null
			// value.
			set { List[index] = value; }
		}
		/// <summary>
		/// Adds an element with the specified value to the <see cref="CollectionBase"/>.
		/// </summary>
		/// <param name="value">The <see cref="IDesignerFunction"/> to add</param>
		/// <returns>The index at which the new element was inserted.</returns>
		public int Add(IDesignerFunction value)
		{
			return List.Add(value);
		}
		/// <summary>
		/// Copies the elements of an array to the end of the <see cref="CollectionBase"/>.
		/// </summary>
		/// <param name="value">The array to add</param>
		public void AddRange(IDesignerFunction[] value)
		{
			// Elements are added one at a time through Add, so a null element throws and leaves
			// the earlier ones in the collection.
			for (int i = 0; i < value.Length; i++)
				Add(value[i]);
		}
		/// <summary>
		/// Copies the elements of an array to the end of the <see cref="CollectionBase"/>.
		/// </summary>
		/// <param name="value">The collection to add</param>
		public void AddRange(DesignerFunctionCollection value)
		{
			for (int i = 0; i < value.Count; i++)
				Add(value[i]);
		}
		/// <summary>
		/// Determines whether a specified element exists in the <see cref="CollectionBase"/>.
		/// </summary>
		/// <param name="value">The element to locate</param>
		/// <returns>true if value is found in the <see cref="CollectionBase"/>; otherwise, false.</returns>
		public bool Contains(IDesignerFunction value)
		{
			return List.Contains(value);
		}
		/// <summary>
		/// Copies the entire <see cref="CollectionBase"/> to a one-dimensional array starting at the specified index or the target array.
		/// </summary>
		/// <param name="array">The one-dimensional Array that is the destination of the elements copied from CollectionBase</param>
		/// <param name="index">The zero-based index in array at which copying begins</param>
		public void CopyTo(IDesignerFunction[] array, int index)
		{
			List.CopyTo(array, index);
		}
		/// <summary>
		/// Searches for the specified <see cref="IDesignerFunction"/> and returns the return the zero-based index of its first occurrence found.
		/// </summary>
		/// <param name="value">The <see cref="IDesignerFunction"/> to locate</param>
		/// <returns>The zero-based index of its first occurrence found. If it is not found, the return value is -1.</returns>
		public int IndexOf(IDesignerFunction value)
		{
			return List.IndexOf(value);
		}
		/// <summary>
		/// Inserts an element into the <see cref="CollectionBase"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index at which value should be inserted</param>
		/// <param name="value">The <see cref="IDesignerFunction"/> to insert</param>
		public void Insert(int index, IDesignerFunction value)
		{
			List.Insert(index, value);
		}
		/// <summary>
		/// Returns an enumerator that can iterate through the elements of the <see cref="CollectionBase"/>.
		/// </summary>
		/// <returns>An <see cref="DesignerFunctionEnumerator"/> for the entire <see cref="CollectionBase"/>.</returns>
		public DesignerFunctionEnumerator GetEnumerator()
		{
			// Gives foreach a typed Current and avoids a cast at each step.
			return new DesignerFunctionEnumerator(this);
		}
		/// <summary>
		/// Removes the first occurrence of a specific element from the <see cref="CollectionBase"/>.
		/// </summary>
		/// <param name="value">The <see cref="IDesignerFunction"/> to remove</param>
		public void Remove(IDesignerFunction value)
		{
			List.Remove(value);
		}


		/// <summary>
		/// Wraps the collection's inner enumerator. Changing the collection during enumeration
		/// makes MoveNext throw InvalidOperationException.
		/// </summary>
		public class DesignerFunctionEnumerator : IEnumerator
		{
			#region Implementation (data)

			private IEnumerator baseEnumerator;
			private IEnumerable collection;

			#endregion

			#region Construction


			public DesignerFunctionEnumerator(DesignerFunctionCollection mappings)
			{
				// The cast picks CollectionBase's enumerator. Calling the typed GetEnumerator here
				// would create a new wrapper each time and recurse without end.
				this.collection = (IEnumerable)(mappings);
				this.baseEnumerator = collection.GetEnumerator();
			}

			#endregion

			#region Implementation (public)


			public IDesignerFunction Current
			{
				// Throws InvalidOperationException before the first MoveNext and after the end has
				// been reached.
				get { return (IDesignerFunction)(baseEnumerator.Current); }
			}

			#endregion

			#region Implementation (IEnumerator)


			object IEnumerator.Current
			{
				get { return (baseEnumerator.Current); }
			}

			public bool MoveNext()
			{
				return baseEnumerator.MoveNext();
			}

			bool IEnumerator.MoveNext()
			{
				return baseEnumerator.MoveNext();
			}

			public void Reset()
			{
				baseEnumerator.Reset();
			}

			void IEnumerator.Reset()
			{
				baseEnumerator.Reset();
			}
			#endregion
		}
	}
}
