namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// The report container of a list project; its sub-items are the tables (and charts, ...).
    /// </summary>
    public class ObjectReportContainer : ObjectBase
    {
        private CollectionSubItemBases subItems;

        internal ObjectReportContainer(DomItem item) : base(item)
        {
        }

        public ObjectReportContainer(CollectionObjects objectCollection) : base(objectCollection, "ReportContainer")
        {
        }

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
