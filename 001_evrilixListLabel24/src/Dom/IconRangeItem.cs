namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// A value range with its icon.
  /// </summary>
  public class IconRangeItem : DomItem
  {
    internal IconRangeItem(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
