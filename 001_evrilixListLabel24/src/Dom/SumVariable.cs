/*
 * Wraps one sum variable of a collection, storing its name, contents and page-sum setting as
 * strings. New variables are created in the engine and inserted at a given index or at the end.
 */
using System;

namespace evrilix.ListLabel24.Dom
{
    ///<summary>
    ///A 'sum_variable' is a dynamic value that gets accumulated during processing. The value is available through the 'GetVariable' function.
    ///</summary>
    public class SumVariable : DomItem
    {
        #region Constructors

        internal SumVariable(DomItem item)
				: base(item.Parent, item.Handle)
        {}

        protected void Initialize(CollectionSumVariables sumVariableCollection, int index)
        {
			DomItem newInstance = sumVariableCollection.NewItem(index, "");
			this.domHandle = newInstance.Handle;
			this.internalParentComponent = newInstance.Parent;
            sumVariableCollection.Insert(index, this);
        }

        /// <summary>
        /// Appends to the collection: Count is used as the index, so with two variables present the
        /// new one becomes index 2.
        /// </summary>
        public SumVariable(CollectionSumVariables sumVariableCollection)
                : base(sumVariableCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(sumVariableCollection, sumVariableCollection.Count);
        }

        public SumVariable(CollectionSumVariables sumVariableCollection, int index)
            : base(sumVariableCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(sumVariableCollection, index);
        }
        #endregion
        #region Properties
		
        public string Contents
		{
			get
			{
				return GetProperty("Contents");
			}
			set
			{
				SetProperty("Contents", value);
			}
		}

        public string Name
		{
			get
			{
				return GetProperty("Name");
			}
			set
			{
				SetProperty("Name", value);
			}
		}

        /// <summary>
        /// Kept as a string rather than a bool, so the caller must supply the text the engine
        /// expects; nothing here converts or checks it.
        /// </summary>
        public string IsPageSum
		{
			get
			{
				return GetProperty("IsPageSum");
			}
			set
			{
				SetProperty("IsPageSum", value);
			}
		}
        #endregion
    }
}
