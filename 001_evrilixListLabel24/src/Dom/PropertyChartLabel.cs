namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The label of a chart axis.
  /// </summary>
  public class PropertyChartLabel : DomItem
  {
    internal PropertyChartLabel(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// The coordinate labels of a category axis.
  /// </summary>
  public class PropertyChartLabelCoordinate : DomItem
  {
    internal PropertyChartLabelCoordinate(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// The label of the entries of a pie chart gathered as "others".
  /// </summary>
  public class PropertyChartLabelCoordinateOthers : DomItem
  {
    internal PropertyChartLabelCoordinateOthers(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// The coordinate labels of a pie chart.
  /// </summary>
  public class PropertyChartLabelPie : DomItem
  {
    internal PropertyChartLabelPie(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// The placement of the coordinate labels of an axis.
  /// </summary>
  public class CoordinateLabelPlacement : DomItem
  {
    internal CoordinateLabelPlacement(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
