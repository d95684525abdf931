namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A drill-down link that opens a subreport with parameters, stored as type "1".
    /// </summary>
    public class DrillDownLinkForParameterizedSubreport : DrillDownLinkBase
    {
        internal DrillDownLinkForParameterizedSubreport(DomItem item) : base(item)
        {
        }

        public DrillDownLinkForParameterizedSubreport(CollectionDrillDownLinks drillDownLinkCollection) : base(drillDownLinkCollection, 1)
        {
            DrillDownType = "1";
        }
    }
}
