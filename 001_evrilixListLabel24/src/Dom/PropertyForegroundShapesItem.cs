namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// A shape drawn in front of a chart.
  /// </summary>
  public class PropertyForegroundShapesItem : DomItem
  {
    internal PropertyForegroundShapesItem(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
