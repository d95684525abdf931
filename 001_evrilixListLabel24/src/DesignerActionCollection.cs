using System;
using System.Collections;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Collection of <see cref="DesignerAction"/> objects
	/// </summary>
	public class DesignerActionCollection : CollectionBase
	{
		/// <summary>Adds a designer action and returns its index.</summary>
		public int Add(DesignerAction value)
		{
			return List.Add(value);
		}

		/// <summary>
		/// Returns an enumerator with a typed <see cref="DesignerActionEnumerator.Current"/>.
		/// </summary>
		public DesignerActionEnumerator GetEnumerator()
		{
			return new DesignerActionEnumerator(this);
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
