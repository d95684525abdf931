using System;

namespace evrilix.ListLabel24.Dom
{
    ///<summary>
    ///A 'user_variable' is a formula script evaluated upon listing execution and has a freely selectable name. You can refer to it within the same and in other scripts or formulas.
    ///</summary>
    public class UserVariable : DomItem
    {
        #region Constructors

        /// <summary>
        /// Wraps an existing user variable without creating a new one.
        /// </summary>
        internal UserVariable(DomItem item)
				: base(item.Parent, item.Handle)
        {}

        /// <summary>
        /// Creates the layout item, adopts its handle and parent, and only then inserts this
        /// wrapper at the index.
        /// </summary>
        protected void Initialize(CollectionUserVariables userVariableCollection, int index)
        {
			DomItem newInstance = userVariableCollection.NewItem(index, "");
			this.domHandle = newInstance.Handle;
			this.internalParentComponent = newInstance.Parent;
            userVariableCollection.Insert(index, this);
        }

        /// <summary>
        /// Appends the variable as the last entry.
        /// </summary>
        public UserVariable(CollectionUserVariables userVariableCollection)
                : base(userVariableCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(userVariableCollection, userVariableCollection.Count);
        }

        public UserVariable(CollectionUserVariables userVariableCollection, int index)
            : base(userVariableCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(userVariableCollection, index);
        }
        #endregion
        #region Properties
		
        public string Contents
		{
			get
			{
				// Exceptions from GetProperty are not caught here.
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
        #endregion
    }
}
