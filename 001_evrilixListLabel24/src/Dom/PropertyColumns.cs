/*
 * Wraps column layout settings: count, distance, and the tolerant column-break condition and
 * break-before flags.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyColumns : DomItem
  {
    internal PropertyColumns(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public string Count
    {
      get
      {
        return GetProperty("Count");
      }
      set
      {
        SetProperty("Count", value);
      }
    }

    public string Distance
    {
      get
      {
        return GetProperty("Distance");
      }
      set
      {
        SetProperty("Distance", value);
      }
    }

    public string ColumnBreakCondition
    {
      get
      {
        try
        {
          return GetProperty("ColumnBreakCondition");
        }
        catch(LL_UnknownProperty_Exception)
        {
          // An unknown "ColumnBreakCondition" reads back as the string "false" rather than an
          // empty string.
          return "false";
        }
      }
      set
      {
        try
        {
          SetProperty("ColumnBreakCondition", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string ColumnBreakBefore
    {
      get
      {
        try
        {
          return GetProperty("ColumnBreakBefore");
        }
        catch(LL_UnknownProperty_Exception)
        {
          // ColumnBreakBefore falls back to an empty string, and writes to an unknown name are
          // ignored.
          return string.Empty;
        }
      }
      set
      {
        try
        {
          SetProperty("ColumnBreakBefore", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }
  }
}
