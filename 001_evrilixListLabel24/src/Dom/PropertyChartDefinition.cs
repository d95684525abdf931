namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The definition of a chart.
  /// </summary>
  public class PropertyChartDefinition : DomItem
  {
    internal PropertyChartDefinition(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    /// <summary>
    /// The chart engine as a plain wrapper; Helper.SafeChartEngineCast gives the typed one.
    /// </summary>
    public PropertyChartEngineBase ChartEngine
    {
      get
      {
        return new PropertyChartEngineBase(GetObject("ChartEngine", true));
      }
    }
  }
}
