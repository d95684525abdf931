namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The background of a text item.
  /// </summary>
  public class PropertyTextItemBackground : DomItem
  {
    internal PropertyTextItemBackground(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
