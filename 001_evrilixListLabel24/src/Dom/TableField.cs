using System;

namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// Base of the fields (cells) of a table line. The creating constructor adds a new field of
    /// the given engine type at the end of the field collection.
    /// </summary>
    public abstract class TableFieldBase : DomItem
    {
        internal TableFieldBase(DomItem item) : base(item.Parent, item.Handle)
        {
        }

        internal TableFieldBase(string objectType, CollectionTableFieldBases fieldCollection) : base(fieldCollection.DomItem.Parent, IntPtr.Zero)
        {
            int index = fieldCollection.Count;
            DomItem item = fieldCollection.NewItem(index, objectType);
            domHandle = item.Handle;
            fieldCollection.Insert(index, this);
        }
    }

    /// <summary>
    /// A field of a table line. Fields that an extension draws have the engine type "LLX" and
    /// name the extension in <see cref="ObjectTypeLLX"/>.
    /// </summary>
    public class TableField : TableFieldBase
    {
        internal TableField(string objectType, DomItem item) : base(item)
        {
            if (!string.IsNullOrEmpty(objectType))
                InternalObjectType = objectType;
        }

        internal TableField(string objectType, CollectionTableFieldBases fieldCollection) : base(objectType, fieldCollection)
        {
        }

        /// <summary>
        /// Adds an extension field ("LLX") of the extension type.
        /// </summary>
        internal TableField(CollectionTableFieldBases fieldCollection, string objectTypeLLX) : base("LLX", fieldCollection)
        {
            ObjectTypeLLX = objectTypeLLX;
        }

        /// <summary>
        /// The extension type of an "LLX" field, e.g. "LLChart".
        /// </summary>
        internal string ObjectTypeLLX
        {
            get
            {
                return GetProperty("LLXType");
            }
            set
            {
                SetProperty("LLXType", value);
            }
        }
    }
}
