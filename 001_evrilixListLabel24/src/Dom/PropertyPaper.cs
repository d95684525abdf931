namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The paper settings of a region.
  /// </summary>
  public class PropertyPaper : DomItem
  {
    internal PropertyPaper(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
