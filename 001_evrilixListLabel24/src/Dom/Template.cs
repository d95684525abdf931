/*
 * Wraps one template entry of the project DOM, bound to an existing item or created in a
 * CollectionTemplates. Initialize takes a new untyped item's handle and parent and then inserts
 * the wrapper at that index, appending at Count when no index is given.
 */
namespace evrilix.ListLabel24.Dom
{
    public class Template : DomItem
    {
        internal Template(DomItem item) : base(item.Parent, item.Handle)
        {

        }

        protected void Initialize(CollectionTemplates templateCollection, int index)
        {
            DomItem item = templateCollection.NewItem(index, "");
            domHandle = item.Handle;
            internalParentComponent = item.Parent;
            templateCollection.Insert(index, this);
        }

        public Template(CollectionTemplates templateCollection) : base(templateCollection.DomItem.Parent, System.IntPtr.Zero)
        {
            Initialize(templateCollection, templateCollection.Count);
        }

        public Template(CollectionTemplates templateCollection, int index) : base(templateCollection.DomItem.Parent, System.IntPtr.Zero)
        {
            Initialize(templateCollection, index);
        }

        /// <summary>
        /// UUID has no setter and can only be read through this class.
        /// </summary>
        public string UUID
        {
            get
            {
                return GetProperty("UUID");
            }
        }

        public string FileName
        {
            get
            {
                return GetProperty("FileName");
            }
            set
            {
                SetProperty("FileName", value);
            }
        }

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
