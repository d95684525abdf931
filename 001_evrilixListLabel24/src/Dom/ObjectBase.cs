using System;

namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// An object of a project page. The creating constructor adds a new object of the given type
    /// at the end of the collection.
    /// </summary>
    public class ObjectBase : DomItem
    {
        internal ObjectBase(DomItem item) : base(item.Parent, item.Handle)
        {
        }

        internal ObjectBase(CollectionObjects objectCollection, string objectType) : base(objectCollection.DomItem.Parent, IntPtr.Zero)
        {
            int index = objectCollection.Count;
            DomItem item = objectCollection.NewItem(index, objectType);
            domHandle = item.Handle;
            objectCollection.Insert(index, this);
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
        /// The formula that decides whether the object is printed.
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
