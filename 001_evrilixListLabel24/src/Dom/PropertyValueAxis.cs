namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// Base of the value axes of a chart; Helper.SafeValueAxisCast picks the typed wrapper from the
  /// properties the axis has.
  /// </summary>
  public class PropertyValueAxisBase : DomItem
  {
    internal PropertyValueAxisBase(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// A value axis with a scale (property AxisScale).
  /// </summary>
  public class PropertyValueAxis : PropertyValueAxisBase
  {
    public PropertyValueAxis(PropertyValueAxisBase item)
      : base(item)
    {
    }
  }

  /// <summary>
  /// The value axis of a scattered bubble chart (BubbleChartMode "0").
  /// </summary>
  public class PropertyValueAxisBubbleChartScattered : PropertyValueAxisBase
  {
    public PropertyValueAxisBubbleChartScattered(PropertyValueAxisBase item)
      : base(item)
    {
    }
  }

  /// <summary>
  /// The value axis of a sorted bubble chart (BubbleChartMode "1").
  /// </summary>
  public class PropertyValueAxisBubbleChartSorted : PropertyValueAxisBase
  {
    public PropertyValueAxisBubbleChartSorted(PropertyValueAxisBase item)
      : base(item)
    {
    }
  }

  /// <summary>
  /// A value axis of a radar chart.
  /// </summary>
  public class PropertyValueAxisRadar : PropertyValueAxisBase
  {
    internal PropertyValueAxisRadar(DomItem item)
      : base(item)
    {
    }
  }

  /// <summary>
  /// A value axis of a tree map chart.
  /// </summary>
  public class PropertyValueAxisTreeMap : PropertyValueAxisBase
  {
    internal PropertyValueAxisTreeMap(DomItem item)
      : base(item)
    {
    }
  }

  /// <summary>
  /// The list of the value axes of a radar chart.
  /// </summary>
  public class PropertyValueAxisArrayRadar : DomItem
  {
    internal PropertyValueAxisArrayRadar(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    /// <summary>
    /// Gets the value axis at the index.
    /// </summary>
    public new PropertyValueAxisRadar this[int index]
    {
      get
      {
        return new PropertyValueAxisRadar(base[index]);
      }
    }
  }

  /// <summary>
  /// The list of the value axes of a tree map chart.
  /// </summary>
  public class PropertyValueAxisArrayTreeMap : DomItem
  {
    internal PropertyValueAxisArrayTreeMap(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    /// <summary>
    /// Gets the value axis at the index.
    /// </summary>
    public new PropertyValueAxisTreeMap this[int index]
    {
      get
      {
        return new PropertyValueAxisTreeMap(base[index]);
      }
    }
  }
}
