/*
 * Represents one entry in the R-Script data collection, holding a formula, variable name, prefix
 * and two boolean flags. An entry is either wrapped around an existing DOM item or created fresh.
 * When created fresh, the collection constructors start with an empty handle, and Initialize asks
 * the collection for a new engine item, adopts its handle and parent, and inserts this wrapper at
 * the same position. Booleans are stored as the text "True" or "False".
 */
using System;
using System.Linq;

namespace evrilix.ListLabel24.Dom
{
    public class RScriptDataEntryItem : DomItem
    {
        #region Constructors
        /// <summary>
        /// Adopts the parent and handle of an existing item without creating or inserting anything
        /// in the collection.
        /// </summary>
        public RScriptDataEntryItem(DomItem item)
            : base(item.Parent, item.Handle)
        { }

        /// <summary>
        /// Must run before the object is used, because the constructors give it IntPtr.Zero as its
        /// handle. NewItem supplies the real handle and parent, and only afterwards is this wrapper
        /// inserted, so the inserted wrapper already carries the new handle.
        /// </summary>
        protected void Initialize(CollectionRScriptEntryItems rscriptEntryItemCollection, int index)
        {
            DomItem newInstance = rscriptEntryItemCollection.NewItem(index, "");
            this.domHandle = newInstance.Handle;
            this.internalParentComponent = newInstance.Parent;
            rscriptEntryItemCollection.Insert(index, this);
        }

        public RScriptDataEntryItem(CollectionRScriptEntryItems rscriptEntryItemCollection)
            : base(rscriptEntryItemCollection.DomItem.Parent, IntPtr.Zero)
        {
            // Uses the current Count as the index, so for a collection holding three entries the
            // new one is created and inserted at position 3, after the existing ones.
            Initialize(rscriptEntryItemCollection, rscriptEntryItemCollection.Count);
        }

        /// <summary>
        /// The index goes unchanged to both NewItem and Insert and is not range-checked here.
        /// </summary>
        public RScriptDataEntryItem(CollectionRScriptEntryItems rscriptEntryItemCollection, int index)
            : base(rscriptEntryItemCollection.DomItem.Parent, IntPtr.Zero)
        {
            Initialize(rscriptEntryItemCollection, index);
        }
        #endregion
        #region Properties
        /// <summary>
        /// True only for the exact stored text "True"; an unknown property reads as false, and
        /// writes to it are dropped.
        /// </summary>
        public bool Enabled
        {
            get
            {
                try
                {
                    return (GetProperty("Enabled") == "True");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return false;
                }
            }
            set
            {
                try
                {
                    SetProperty("Enabled", value ? "True" : "False");
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }
        public string Formula
        {
            get
            {
                try
                {
                    return GetProperty("Formula");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    SetProperty("Formula", value);
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }
        public string Prefix
        {
            get
            {
                try
                {
                    return GetProperty("Prefix");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    SetProperty("Prefix", value);
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }
        /// <summary>
        /// Treated as a boolean: true only when the stored text is exactly "True", and false also
        /// when the engine does not know the property.
        /// </summary>
        public bool PrefixType
        {
            get
            {
                try
                {
                    return (GetProperty("PrefixType") == "True");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return false;
                }
            }
            set
            {
                try
                {
                    SetProperty("PrefixType", value ? "True" : "False");
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }
        public string VarName
        {
            get
            {
                try
                {
                    return GetProperty("VarName");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return string.Empty;
                }
            }
            set
            {
                try
                {
                    SetProperty("VarName", value);
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }
        #endregion
    }
}
