/*
 * Provides the settings shared by every category axis wrapper: coordinate label objects, designer
 * sample data, source mode, filter, value and limit rounding. The derived axis types reuse the
 * base constructor, which rebinds to the given item's parent and handle. Some properties tolerate
 * an unknown name while others let the exception through.
 */
namespace evrilix.ListLabel24.Dom
{
  public abstract class PropertyCategoryAxisBase : DomItem
  {
    internal PropertyCategoryAxisBase(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    /// <summary>
    /// Every read wraps a freshly fetched sub-object; CoordinateLabelPlacement below follows the
    /// same pattern.
    /// </summary>
    public PropertyChartLabelCoordinate CoordinateLabel
    {
      get
      {
        return new PropertyChartLabelCoordinate(GetObject("CoordinateLabel", true));
      }
    }

    public CoordinateLabelPlacement CoordinateLabelPlacement
    {
      get
      {
        return new CoordinateLabelPlacement(GetObject("CoordinateLabelPlacement", true));
      }
    }

    public string SamplesForDesigner
    {
      get
      {
        // An unknown "SamplesForDesigner" yields an empty string on read, and a write to it is
        // silently ignored.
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
        try
        {
          SetProperty("SamplesForDesigner", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string SourceMode
    {
      get
      {
        // SourceMode and RoundLimits have no try/catch, so they throw if the underlying object
        // lacks the property.
        return GetProperty("SourceMode");
      }
      set
      {
        SetProperty("SourceMode", value);
      }
    }

    public string Filter
    {
      get
      {
        // Filter and Value follow the same tolerant pattern: an empty string on read and an
        // ignored write when the name is unknown.
        try
        {
          return GetProperty("Filter");
        }
        catch(LL_UnknownProperty_Exception)
        {
          return string.Empty;
        }
      }
      set
      {
        try
        {
          SetProperty("Filter", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string Value
    {
      get
      {
        try
        {
          return GetProperty("Value");
        }
        catch(LL_UnknownProperty_Exception)
        {
          return string.Empty;
        }
      }
      set
      {
        try
        {
          SetProperty("Value", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string RoundLimits
    {
      get
      {
        return GetProperty("RoundLimits");
      }
      set
      {
        SetProperty("RoundLimits", value);
      }
    }
  }
}
