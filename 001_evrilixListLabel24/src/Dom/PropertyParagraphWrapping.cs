namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The line wrapping of a paragraph.
  /// </summary>
  public class PropertyParagraphWrapping : DomItem
  {
    internal PropertyParagraphWrapping(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
