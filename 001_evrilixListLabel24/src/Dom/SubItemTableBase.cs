namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// The settings that every table shares: the data table it prints and, for a sub-table, the
    /// relation to the table that holds it.
    /// </summary>
    public class SubItemTableBase : SubItemBase
    {
        internal SubItemTableBase(DomItem item) : base("Table", item)
        {
        }

        internal SubItemTableBase(CollectionSubItemBasesBase collection) : base("Table", collection)
        {
        }

        /// <summary>
        /// The name of the data table ("LLStaticTable" for a static table).
        /// </summary>
        public string TableId
        {
            get
            {
                return GetProperty("TableID");
            }
            set
            {
                SetProperty("TableID", value);
            }
        }

        /// <summary>
        /// The relation that links a sub-table to the rows of the table that holds it.
        /// </summary>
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

        public string SortOrderId
        {
            get
            {
                return GetProperty("SortOrderID");
            }
            set
            {
                SetProperty("SortOrderID", value);
            }
        }

        public string Filter
        {
            get
            {
                return GetProperty("Filter");
            }
            set
            {
                SetProperty("Filter", value);
            }
        }
    }
}
