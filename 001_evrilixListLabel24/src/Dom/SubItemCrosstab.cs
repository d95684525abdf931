namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A crosstab in a report container.
    /// </summary>
    public class SubItemCrosstab : SubItemBase
    {
        internal SubItemCrosstab(DomItem item) : base("Crosstab", item)
        {
        }

        public SubItemCrosstab(CollectionSubItemBasesBase collection) : base("Crosstab", collection)
        {
        }
    }
}
