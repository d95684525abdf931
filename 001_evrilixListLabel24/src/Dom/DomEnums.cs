namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// Chart types; Helper.AdjustChartDefinitionSettings maps each to the stored chart engine codes.
    /// </summary>
    public enum LlChartType
    {
        Unknown,
        Pie2D,
        Pie3D,
        Donut2D,
        Donut3D,
        Bar2D,
        Bar2DClustered,
        Bar2DStacked,
        Bar2DStackedRelative,
        Bar3D,
        Bar3DClustered,
        Bar3DMultiRow,
        Bar3DStacked,
        Bar3DStackedRelative,
        LineSimple,
        LineMultiRow,
        LineStacked,
        LineStackedRelative,
        AreaSimple,
        AreaStacked,
        AreaStackedRelative,
        BubbleSorted,
        BubbleScattered,
        FunnelVertical,
        FunnelHorizontal,
        ShapeFile,
        RadarSimple,
        RadarClustered,
        RadarStacked,
        RadarStackedRelative,
        TreeMapSimple,
        TreeMapClustered,
        Rscript
    }

    /// <summary>
    /// Gauge styles, stored as the Style codes "0" to "2".
    /// </summary>
    public enum LlDomGaugeType
    {
        Round,
        LinearVertical,
        LinearHorizontal
    }

    /// <summary>
    /// The kind of the cells of a crosstab cell collection; 0 is no kind.
    /// </summary>
    public enum EnumCrosstabCellType
    {
        GroupLabel = 1,
        SumLabel = 2
    }

    /// <summary>
    /// The input control of a report parameter, stored as its number.
    /// </summary>
    public enum LlDomControlType
    {
        Text = 0
    }

    /// <summary>
    /// The type of the values of a report parameter source, stored as its number.
    /// </summary>
    public enum LlDomSourceContentsType
    {
        Text = 0,
        Numeric = 1
    }

    /// <summary>
    /// Where a report parameter takes its values from, stored as its number.
    /// </summary>
    public enum LlDomSourceType
    {
        Text = 0,
        Choice = 1,
        Database = 2
    }

    /// <summary>
    /// Identifies a project parameter; ProjectParameters.ProjectParameterEnum gives its name.
    /// </summary>
    public enum LlProjectParameter
    {
    }

    /// <summary>
    /// The kind of a project parameter, stored as its number.
    /// </summary>
    public enum LlProjectParameterFlag
    {
    }
}
