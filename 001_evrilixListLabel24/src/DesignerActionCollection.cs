using System;
using System.Collections;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Collection of <see cref="DesignerAction"/> objects
	/// </summary>
	public class DesignerActionCollection : CollectionBase
	{
		/// <summary>
		/// Gets or sets a <see cref="DesignerAction"/> object
		/// </summary>
		public DesignerAction this[int index]
		{
			get
			{
				if (index > List.Count - 1)
					throw new System.IndexOutOfRangeException();

				return (DesignerAction)List[index];
			}
			set { List[index] = value; }
		}

		/// <summary>Adds a designer action and returns its index.</summary>
		public int Add(DesignerAction value)
		{
			return List.Add(value);
		}

		/// <summary>Adds the designer actions of an array.</summary>
		public void AddRange(DesignerAction[] value)
		{
			for (int i = 0; i < value.Length; i++)
				Add(value[i]);
		}

		/// <summary>Adds the designer actions of another collection.</summary>
		public void AddRange(DesignerActionCollection value)
		{
			for (int i = 0; i < value.Count; i++)
				Add(value[i]);
		}

		public bool Contains(DesignerAction value)
		{
			return List.Contains(value);
		}

		public void CopyTo(DesignerAction[] array, int index)
		{
			List.CopyTo(array, index);
		}

		public int IndexOf(DesignerAction value)
		{
			return List.IndexOf(value);
		}

		public void Insert(int index, DesignerAction value)
		{
			List.Insert(index, value);
		}

		/// <summary>
		/// Returns an enumerator with a typed <see cref="DesignerActionEnumerator.Current"/>.
		/// </summary>
		public DesignerActionEnumerator GetEnumerator()
		{
			return new DesignerActionEnumerator(this);
		}

		public void Remove(DesignerAction value)
		{
			List.Remove(value);
		}

		/// <summary>Hands the actions to the designer of the job; the actions an earlier run added are removed first.</summary>
		internal void AddTo(LlCore core)
		{
			core.LlDesignerAddAction(0, 0, string.Empty, string.Empty, string.Empty, 0, IntPtr.Zero);
			foreach (DesignerAction action in this)
				core.LlDesignerAddAction(action.MenuId, 0, action.MenuText, action.MenuHierarchy, string.Empty, 0, IntPtr.Zero);
		}

		/// <summary>
		/// Wraps the collection's inner enumerator. Changing the collection during enumeration makes
		/// MoveNext throw InvalidOperationException.
		/// </summary>
		public class DesignerActionEnumerator : IEnumerator
		{
			private IEnumerator baseEnumerator;

			public DesignerActionEnumerator(DesignerActionCollection mappings)
			{
				// The cast picks CollectionBase's enumerator, not the typed GetEnumerator of the collection.
				this.baseEnumerator = ((IEnumerable)mappings).GetEnumerator();
			}

			public DesignerAction Current
			{
				get { return (DesignerAction)(baseEnumerator.Current); }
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
