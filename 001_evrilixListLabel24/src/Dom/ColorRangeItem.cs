namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// A value range with its color.
  /// </summary>
  public class ColorRangeItem : DomItem
  {
    internal ColorRangeItem(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
