namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The chart engine of a chart definition. ChartType, DataMode, Flat and SubTypeIndex together
  /// name the chart type (see Helper.SafeChartTypeCast); the typed subclasses wrap the same object.
  /// </summary>
  public class PropertyChartEngineBase : DomItem
  {
    internal PropertyChartEngineBase(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    /// <summary>
    /// Wraps the engine as the given chart type; codes that differ from the type's are written,
    /// so an engine of another type is switched to this one.
    /// </summary>
    internal PropertyChartEngineBase(LlChartType chartType, PropertyChartEngineBase item)
      : base(item.Parent, item.Handle)
    {
      var codes = new Helper.ChartDefinitions();
      Helper.AdjustChartDefinitionSettings(chartType, codes);
      if(codes.ChartType == null)
        return;

      if(ChartType != codes.ChartType)
        ChartType = codes.ChartType;
      if(DataMode != codes.DataMode)
        DataMode = codes.DataMode;
      if(Flat != codes.Flat)
        Flat = codes.Flat;
      if(codes.SubTypeIndex != null && SubTypeIndex != codes.SubTypeIndex)
        SubTypeIndex = codes.SubTypeIndex;
    }

    public string ChartType
    {
      get
      {
        return GetProperty("ChartType");
      }
      set
      {
        SetProperty("ChartType", value);
      }
    }

    public string DataMode
    {
      get
      {
        return GetProperty("DataMode");
      }
      set
      {
        SetProperty("DataMode", value);
      }
    }

    /// <summary>
    /// Stored as "True" or "False".
    /// </summary>
    public bool Flat
    {
      get
      {
        return GetProperty("Flat") == "True";
      }
      set
      {
        SetProperty("Flat", value ? "True" : "False");
      }
    }

    public string SubTypeIndex
    {
      get
      {
        return GetProperty("SubTypeIndex");
      }
      set
      {
        SetProperty("SubTypeIndex", value);
      }
    }
  }
}
