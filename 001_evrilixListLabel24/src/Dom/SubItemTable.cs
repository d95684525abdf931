namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A table over a data table: its lines and its sub-tables (printed for each row through a
    /// relation).
    /// </summary>
    public class SubItemTable : SubItemTableBase
    {
        private PropertyTableLines lines;
        private CollectionSubItemBases subItems;

        internal SubItemTable(DomItem item) : base(item)
        {
        }

        public SubItemTable(CollectionSubItemBasesBase collection) : base(collection)
        {
        }

        public PropertyTableLines Lines
        {
            get
            {
                return lines ??= new PropertyTableLines(GetObject("Lines", true));
            }
        }

        /// <summary>
        /// The sub-tables; each one names the relation to this table in its RelationId.
        /// </summary>
        public CollectionSubItemBases SubItems
        {
            get
            {
                if (subItems == null)
                {
                    subItems = new CollectionSubItemBases(GetObject("SubItems", true));
                    subItems.InitializeList();
                }

                return subItems;
            }
        }
    }
}
