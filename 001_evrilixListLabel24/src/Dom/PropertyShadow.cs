namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The shadow of a background.
  /// </summary>
  public class PropertyShadow : DomItem
  {
    internal PropertyShadow(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
