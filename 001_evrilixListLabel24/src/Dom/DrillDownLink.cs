/*
 * Wraps a drill-down link of the project DOM, either around an existing item or as a new item
 * created inside a CollectionDrillDownLinks. Each property reads or writes one named value through
 * GetProperty and SetProperty. The creating constructors start with a zero handle and call
 * Initialize, which binds the wrapper to a fresh item and then inserts it into the collection.
 * DrillDownLink adds the parent and child key, table and relation names.
 */
namespace evrilix.ListLabel24.Dom
{
    public class DrillDownLinkBase : DomItem
    {
        /// <summary>
        /// Kept internal. Within the shown code only Initialize writes it, using the object type as
        /// a decimal string.
        /// </summary>
        internal string DrillDownType
        {
            get
            {
                return GetProperty("DrillDownType");
            }
            set
            {
                SetProperty("DrillDownType", value);
            }
        }

        /// <summary>
        /// Binds to an item that already exists. No new item is created and nothing is inserted
        /// into a collection.
        /// </summary>
        public DrillDownLinkBase(DomItem item) : base(item.Parent, item.Handle)
        {

        }

        /// <summary>
        /// Appends: the index passed on is the collection's current Count, so with three links the
        /// new one goes to index 3.
        /// </summary>
        public DrillDownLinkBase(CollectionDrillDownLinks drillDownLinkCollection, int objectType) : base(drillDownLinkCollection.DomItem.Parent, System.IntPtr.Zero)
        {
            Initialize(drillDownLinkCollection, objectType, drillDownLinkCollection.Count);
        }

        public DrillDownLinkBase(CollectionDrillDownLinks drillDownLinkCollection, int objectType, int index) : base(drillDownLinkCollection.DomItem.Parent, System.IntPtr.Zero)
        {
            Initialize(drillDownLinkCollection, objectType, index);
        }

        /// <summary>
        /// The new item must exist before its handle and parent can be copied. DrillDownType is
        /// written once domHandle points at that item, and the wrapper is inserted last at the same
        /// index NewItem used. Object type 2, for example, becomes the string "2" for both NewItem
        /// and DrillDownType.
        /// </summary>
        protected void Initialize(CollectionDrillDownLinks drillDownLinkCollection, int objectType, int index)
        {
            DomItem item = drillDownLinkCollection.NewItem(index, objectType.ToString());
            domHandle = item.Handle;
            internalParentComponent = item.Parent;
            DrillDownType = objectType.ToString();
            drillDownLinkCollection.Insert(index, this);
        }

        public string MenuText
        {
            get
            {
                return GetProperty("MenuText");
            }
            set
            {
                SetProperty("MenuText", value);
            }
        }

        public string ProjectFileName
        {
            get
            {
                return GetProperty("ProjectFileName");
            }
            set
            {
                SetProperty("ProjectFileName", value);
            }
        }

    }

    public class DrillDownLink : DrillDownLinkBase
    {
        internal DrillDownLink(DomItem item) : base(item)
        {
        }

        /// <summary>
        /// New links are created with object type and DrillDownType 0.
        /// </summary>
        public DrillDownLink(CollectionDrillDownLinks drillDownLinkCollection) : base(drillDownLinkCollection, 0)
        {

        }

        public DrillDownLink(CollectionDrillDownLinks drillDownLinkCollection, int index) : base(drillDownLinkCollection, 0, index)
        {

        }

        public string ParentKeyField
        {
            get
            {
                return GetProperty("ParentKeyField");
            }
            set
            {
                SetProperty("ParentKeyField", value);
            }
        }

        /// <summary>
        /// The DOM property is spelled "ParentTableID", unlike the C# name; RelationId and
        /// ChildTableId map to "RelationID" and "ChildTableID" the same way.
        /// </summary>
        public string ParentTableId
        {
            get
            {
                return GetProperty("ParentTableID");
            }
            set
            {
                SetProperty("ParentTableID", value);
            }
        }

        public string RelationId
        {
            get
            {
                return GetProperty("RelationID");
            }
            set
            {
                SetProperty("RelationID", value);
            }
        }

        public string ChildKeyField
        {
            get
            {
                return GetProperty("ChildKeyField");
            }
            set
            {
                SetProperty("ChildKeyField", value);
            }
        }

        public string ChildTableId
        {
            get
            {
                return GetProperty("ChildTableID");
            }
            set
            {
                SetProperty("ChildTableID", value);
            }
        }
    }
}
