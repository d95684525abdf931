namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The shape file of a map chart.
  /// </summary>
  public class PropertyShapeDefinition : DomItem
  {
    internal PropertyShapeDefinition(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// The shape axis of a map chart.
  /// </summary>
  public class PropertyShapeXAxis : DomItem
  {
    internal PropertyShapeXAxis(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// A value axis of a map chart.
  /// </summary>
  public class PropertyShapeYAxis : DomItem
  {
    internal PropertyShapeYAxis(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
