namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The layout settings of a region.
  /// </summary>
  public class PropertyLayout : DomItem
  {
    internal PropertyLayout(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
