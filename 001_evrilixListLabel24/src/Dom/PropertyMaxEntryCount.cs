namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The limit of the number of entries of a chart axis.
  /// </summary>
  public class PropertyMaxEntryCount : DomItem
  {
    internal PropertyMaxEntryCount(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
