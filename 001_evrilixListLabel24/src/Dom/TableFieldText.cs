namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A text field: the result of its Contents formula is printed in the cell.
    /// </summary>
    public class TableFieldText : TableField
    {
        internal TableFieldText(DomItem item) : base("Text", item)
        {
        }

        public TableFieldText(CollectionTableFieldBases fieldCollection) : base("Text", fieldCollection)
        {
        }

        /// <summary>
        /// The formula printed in the cell, e.g. "Customers.Name".
        /// </summary>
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

        public PropertyFontExt Font
        {
            get
            {
                return new PropertyFontExt(GetObject("Font", true));
            }
        }

        public PropertyRectangleFrame Frame
        {
            get
            {
                return new PropertyRectangleFrame(GetObject("Frame", true));
            }
        }
    }
}
