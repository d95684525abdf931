namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A gauge in a table cell (extension type "LLGauge").
    /// </summary>
    public class TableFieldGauge : TableField
    {
        internal TableFieldGauge(DomItem item) : base(string.Empty, item)
        {
        }

        /// <summary>
        /// Adds a gauge of the type; the type is written to the gauge definition.
        /// </summary>
        public TableFieldGauge(LlDomGaugeType type, CollectionTableFieldBases fieldCollection) : base(fieldCollection, "LLGauge")
        {
            Helper.AdjustGaugeDefinitionSettings(type, Definition);
        }

        public PropertyGaugeDefinition Definition
        {
            get
            {
                return new PropertyGaugeDefinition(GetObject("Definition", true));
            }
        }
    }
}
