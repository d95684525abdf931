/*
 * Wraps visual settings, Contents and LineTypeOverride, and tolerates objects that lack either
 * property.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyVisual : DomItem
  {
    public PropertyVisual(DomItem item)
      : base(item.Parent, item.Handle)
    { }

    public string Contents
    {
      get
      {
        // An unknown "Contents" reads as an empty string; LineTypeOverride below does the same.
        try
        {
          return GetProperty("Contents");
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
          SetProperty("Contents", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }

    public string LineTypeOverride
    {
      get
      {
        try
        {
          return GetProperty("LineTypeOverride");
        }
        catch(LL_UnknownProperty_Exception)
        {
          return string.Empty;
        }
      }
      set
      {
        // Writes to an unknown "LineTypeOverride" are silently dropped, as are writes to an
        // unknown "Contents".
        try
        {
          SetProperty("LineTypeOverride", value);
        }
        catch(LL_UnknownProperty_Exception)
        {
        }
      }
    }
  }
}
