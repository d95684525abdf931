namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// Wraps the category axis of a pie chart, which derives straight from DomItem rather than the
  /// shared axis base. It exposes pie, "others" and placement label objects plus string settings
  /// such as the minimum percentage, sorting, value and filter.
  /// </summary>
  public class PropertyCategoryAxisPie : DomItem
  {
    internal PropertyCategoryAxisPie(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public PropertyChartLabelPie CoordinateLabelPie
    {
      get
      {
        // Each label getter fetches its sub-object again and returns a new wrapper on every call.
        return new PropertyChartLabelPie(GetObject("CoordinateLabelPie", true));
      }
    }

    public PropertyChartLabelCoordinateOthers CoordinateLabelOthers
    {
      get
      {
        return new PropertyChartLabelCoordinateOthers(GetObject("CoordinateLabelOthers", true));
      }
    }

    public CoordinateLabelPlacement CoordinateLabelPlacement
    {
      get
      {
        return new CoordinateLabelPlacement(GetObject("CoordinateLabelPlacement", true));
      }
    }

    public string MinimumPercentage
    {
      get
      {
        return GetProperty("MinimumPercentage");
      }
      set
      {
        SetProperty("MinimumPercentage", value);
      }
    }

    public string SamplesForDesigner
    {
      get
      {
        // Only this getter tolerates an unknown property and returns an empty string; its setter
        // and every other accessor in this class let LL_UnknownProperty_Exception propagate.
        try
        {
          return GetProperty("SamplesForDesigner");
        }
        catch(LL_UnknownProperty_Exception)
        {
          return string.Empty;
        }
      }
      set
      {
        SetProperty("SamplesForDesigner", value);
      }
    }

    public string Sorted
    {
      get
      {
        return GetProperty("Sorted");
      }
      set
      {
        SetProperty("Sorted", value);
      }
    }

    public string Value
    {
      get
      {
        return GetProperty("Value");
      }
      set
      {
        SetProperty("Value", value);
      }
    }

    public string Filter
    {
      get
      {
        return GetProperty("Filter");
      }
      set
      {
        SetProperty("Filter", value);
      }
    }
  }
}
