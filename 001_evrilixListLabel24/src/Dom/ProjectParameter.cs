/*
 * Wraps a named project parameter of the DOM. The parameter name doubles as the item type passed
 * to NewItem and is kept in InternalObjectType, for wrapped and newly created parameters alike.
 */
namespace evrilix.ListLabel24.Dom
{
    public class ProjectParameter : DomItem
    {
        internal ProjectParameter(DomItem item, string parameterName) : base(item.Parent, item.Handle)
        {
            InternalObjectType = parameterName;
        }

        /// <summary>
        /// New parameters always go to index 0 in both NewItem and Insert, so each one lands ahead
        /// of those added before it.
        /// </summary>
        protected void Initialize(CollectionProjectParameters projectParameterCollection, string parameterName)
        {
            DomItem item = projectParameterCollection.NewItem(0, parameterName);
            domHandle = item.Handle;
            internalParentComponent = item.Parent;
            projectParameterCollection.Insert(0, this);

            InternalObjectType = parameterName;
        }

        public ProjectParameter(CollectionProjectParameters projectParameterCollection, string parameterName) : base(projectParameterCollection.DomItem.Parent, System.IntPtr.Zero)
        {
            Initialize(projectParameterCollection, parameterName);
        }

        public string Name { 
            get {
                return GetProperty("Name");
            }
        }
        public LlProjectParameterFlag ParameterType { 
            get {
                // The stored text is parsed as an integer and passed to Enum.Parse as a decimal
                // string, so "2" becomes value 2. Non-numeric text makes int.Parse throw
                // FormatException.
                return (LlProjectParameterFlag)System.Enum.Parse(typeof(LlProjectParameterFlag), string.Format("{0}", int.Parse(GetProperty("ParameterType"))));
            }
            set {
                SetProperty("ParameterType", string.Format("{0}", (int)value));
            }
        }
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
    }
}
