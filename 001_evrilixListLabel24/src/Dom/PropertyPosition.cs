namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The position and size of a text item.
  /// </summary>
  public class PropertyPosition : DomItem
  {
    internal PropertyPosition(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
