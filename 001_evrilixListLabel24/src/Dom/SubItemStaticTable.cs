namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A table without a data table (TableId "LLStaticTable"); its data lines hold constant
    /// expressions.
    /// </summary>
    public class SubItemStaticTable : SubItemTableBase
    {
        private PropertyTableLinesStaticTable lines;

        internal SubItemStaticTable(DomItem item) : base(item)
        {
        }

        public SubItemStaticTable(CollectionSubItemBasesBase collection) : base(collection)
        {
            TableId = "LLStaticTable";
        }

        public PropertyTableLinesStaticTable Lines
        {
            get
            {
                return lines ??= new PropertyTableLinesStaticTable(GetObject("Lines", true));
            }
        }
    }
}
