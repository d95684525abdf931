namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// One conditional formatting entry of a paragraph.
    /// </summary>
    public class ConditionalFormatterItem : DomItem
    {
        internal ConditionalFormatterItem(DomItem item) : base(item.Parent, item.Handle)
        {
        }
    }
}
