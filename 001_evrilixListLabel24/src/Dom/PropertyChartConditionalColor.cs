namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// A conditional color style of a chart.
  /// </summary>
  public class PropertyChartConditionalColor : DomItem
  {
    internal PropertyChartConditionalColor(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
