namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The grid lines of a chart axis.
  /// </summary>
  public class PropertyGridLines : DomItem
  {
    internal PropertyGridLines(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
