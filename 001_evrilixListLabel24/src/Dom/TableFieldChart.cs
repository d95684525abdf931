namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A chart in a table cell.
    /// </summary>
    public class TableFieldChart : TableField
    {
        internal TableFieldChart(DomItem item) : base("Chart", item)
        {
        }

        /// <summary>
        /// Adds a chart of the type; the type is written to the chart definition.
        /// </summary>
        public TableFieldChart(LlChartType type, CollectionTableFieldBases fieldCollection) : base("Chart", fieldCollection)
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
