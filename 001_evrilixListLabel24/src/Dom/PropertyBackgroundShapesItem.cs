namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// A shape drawn behind a chart.
  /// </summary>
  public class PropertyBackgroundShapesItem : DomItem
  {
    internal PropertyBackgroundShapesItem(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
