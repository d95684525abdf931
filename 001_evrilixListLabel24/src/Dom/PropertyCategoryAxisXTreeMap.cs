namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The category axis of a tree map chart.
  /// </summary>
  public class PropertyCategoryAxisXTreeMap : PropertyCategoryAxisBase
  {
    internal PropertyCategoryAxisXTreeMap(DomItem item)
      : base(item)
    {
    }
  }
}
