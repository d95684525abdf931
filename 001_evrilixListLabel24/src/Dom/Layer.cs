/*
 * Wraps one layer of the project DOM, either around an existing item or as a new one created in a
 * CollectionLayers. Creating constructors start from a zero handle. Initialize then takes a fresh
 * untyped item's handle and parent and inserts the wrapper at that index, appending at Count when
 * no index is given.
 */
namespace evrilix.ListLabel24.Dom
{
    public class Layer : DomItem
    {
        internal Layer(DomItem item) : base(item.Parent, item.Handle)
        {
        }

        /// <summary>
        /// NewItem gets an empty type string. Insert runs only after domHandle and
        /// internalParentComponent come from the new item, so the collection receives a wrapper
        /// already bound to it.
        /// </summary>
        protected void Initialize(CollectionLayers layerCollection, int index)
        {
            DomItem item = layerCollection.NewItem(index, "");
            domHandle = item.Handle;
            internalParentComponent = item.Parent;
            layerCollection.Insert(index, this);
        }

        public Layer(CollectionLayers layerCollection) : base(layerCollection.DomItem.Parent, System.IntPtr.Zero)
        {
            Initialize(layerCollection, layerCollection.Count);
        }

        public Layer(CollectionLayers layerCollection, int index) : base(layerCollection.DomItem.Parent, System.IntPtr.Zero)
        {
            Initialize(layerCollection, index);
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

        public string Color
        {
            get
            {
                return GetProperty("Color");
            }
            set
            {
                SetProperty("Color", value);
            }
        }

        /// <summary>
        /// FromTemplate and LayerId have no setter and can only be read. LayerId maps to the DOM
        /// name "LayerID".
        /// </summary>
        public string FromTemplate
        {
            get
            {
                return GetProperty("FromTemplate");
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

        public string Visible
        {
            get
            {
                return GetProperty("Visible");
            }
            set
            {
                SetProperty("Visible", value);
            }
        }

        public string LayerId
        {
            get
            {
                return GetProperty("LayerID");
            }
        }
    }
}
