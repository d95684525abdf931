using System;

namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// An element of a report container or of a table's sub-items (a table, chart, crosstab,
    /// ...). The creating constructor adds a new element of the given engine type at the end of the
    /// collection.
    /// </summary>
    public class SubItemBase : DomItem
    {
        internal SubItemBase(string objectType, DomItem item) : base(item.Parent, item.Handle)
        {
            if (!string.IsNullOrEmpty(objectType))
                InternalObjectType = objectType;
        }

        internal SubItemBase(string objectType, CollectionSubItemBasesBase collection) : base(collection.DomItem.Parent, IntPtr.Zero)
        {
            int index = collection.Count;
            DomItem item = collection.NewItem(index, objectType);
            domHandle = item.Handle;
            collection.Insert(index, this);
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
        /// The formula that decides whether the element is printed.
        /// </summary>
        public string Condition
        {
            get
            {
                return GetProperty("Condition");
            }
            set
            {
                SetProperty("Condition", value);
            }
        }
    }
}
