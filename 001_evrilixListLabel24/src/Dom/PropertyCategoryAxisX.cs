namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// X-axis variant that adds nothing to PropertyCategoryAxis.
  /// </summary>
  public class PropertyCategoryAxisX : PropertyCategoryAxis
  {
    internal PropertyCategoryAxisX(DomItem item)
      : base(item)
    {
    }
  }
}
