/*
 * Wraps options for table data lines: keeping lines together, suppression, forced sum calculation
 * and a zebra pattern filling. Apart from KeepTogether, each accessor tolerates an unknown
 * property name.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyDataLinesOptions : DomItem
  {
    internal PropertyDataLinesOptions(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public string KeepTogether
    {
      get
      {
        return GetProperty("KeepTogether");
      }
      set
      {
        SetProperty("KeepTogether", value);
      }
    }

    public string KeepTogetherDataLine
    {
      get
      {
        try
        {
          // The property name is the dotted path "KeepTogether.DataLine", which is distinct from
          // the plain "KeepTogether" read above.
          return GetProperty("KeepTogether.DataLine");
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
          SetProperty("KeepTogether.DataLine", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string Suppress
    {
      get
      {
        // An unknown name reads as an empty string and drops writes; ForceSumCalculation below
        // does the same.
        try
        {
          return GetProperty("Suppress");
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
          SetProperty("Suppress", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string ForceSumCalculation
    {
      get
      {
        try
        {
          return GetProperty("ForceSumCalculation");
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
          SetProperty("ForceSumCalculation", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public PropertyFillingExt ZebraPattern
    {
      get
      {
        try
        {
          // ZebraPattern becomes null when the wrapped object does not know it.
          return new PropertyFillingExt(GetObject("ZebraPattern", true));
        }
        catch(LL_UnknownProperty_Exception)
        {
          return null;
        }
      }
    }
  }
}
