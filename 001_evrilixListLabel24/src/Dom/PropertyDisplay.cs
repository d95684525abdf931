/*
 * Wraps display settings for original size, alignment and isotropic scaling. Only the Alignment
 * getter tolerates an unknown property.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyDisplay : DomItem
  {
    internal PropertyDisplay(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public string OriginalSize
    {
      get
      {
        return GetProperty("OriginalSize");
      }
      set
      {
        SetProperty("OriginalSize", value);
      }
    }

    public string Alignment
    {
      get
      {
        // An unknown "Alignment" reads as an empty string, but the setter below has no catch and
        // throws in that case.
        try
        {
          return GetProperty("Alignment");
        }
        catch(LL_UnknownProperty_Exception)
        {
          return string.Empty;
        }
      }
      set
      {
        SetProperty("Alignment", value);
      }
    }

    public string Isotropic
    {
      get
      {
        return GetProperty("Isotropic");
      }
      set
      {
        SetProperty("Isotropic", value);
      }
    }
  }
}
