namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A chart in a report container.
    /// </summary>
    public class SubItemChart : SubItemBase
    {
        internal SubItemChart(DomItem item) : base("Chart", item)
        {
        }

        /// <summary>
        /// Adds a chart of the type; the type is written to the chart definition.
        /// </summary>
        public SubItemChart(LlChartType type, CollectionSubItemBasesBase collection) : base("Chart", collection)
        {
            Helper.AdjustChartDefinitionSettings(type, Definition);
        }

        public PropertyChartDefinition Definition
        {
            get
            {
                return new PropertyChartDefinition(GetObject("Definition", true));
            }
        }
    }
}
