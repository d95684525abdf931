/*
 * Adds sorting, tick, grid line and label settings to the shared axis base. Most string accessors
 * turn LL_UnknownProperty_Exception into a soft result: getters return an empty string, setters
 * drop the write. The X and Y category axes both derive from this class.
 */
namespace evrilix.ListLabel24.Dom
{
  public abstract class PropertyCategoryAxis : PropertyCategoryAxisBase
  {
    internal PropertyCategoryAxis(DomItem item)
      : base(item)
    {
    }

    public string Sorted
    {
      get
      {
        // When the wrapped object has no "Sorted" property, the exception is caught, so callers
        // see an empty string rather than an error.
        try
        {
          return GetProperty("Sorted");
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
          SetProperty("Sorted", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string IntermediateTickCount
    {
      get
      {
        try
        {
          return GetProperty("IntermediateTickCount");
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
          SetProperty("IntermediateTickCount", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string TickmarkColor
    {
      get
      {
        try
        {
          return GetProperty("TickmarkColor");
        }
        catch(LL_UnknownProperty_Exception)
        {
          return string.Empty;
        }
      }
      // This setter does not catch LL_UnknownProperty_Exception, so a write to an object without
      // "TickmarkColor" throws even though the getter falls back to an empty string.
      set
      {
        SetProperty("TickmarkColor", value);
      }
    }

    public PropertyGridLines GridLines
    {
      get
      {
        // Returns null instead of a wrapper when "GridLines" is unknown, so callers must check for
        // null before using it.
        try
        {
          return new PropertyGridLines(GetObject("GridLines", true));
        }
        catch(LL_UnknownProperty_Exception)
        {
          return null;
        }
      }
    }

    /// <summary>
    /// No catch here, so an unknown "Label" object makes this getter throw.
    /// </summary>
    public PropertyChartLabel Label
    {
      get
      {
        return new PropertyChartLabel(GetObject("Label", true));
      }
    }
  }
}
