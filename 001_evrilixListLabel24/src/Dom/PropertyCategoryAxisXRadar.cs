/*
 * Radar-chart X axis built on the shared axis base. It adds a tick mark colour, with a getter that
 * returns an empty string when the property is unknown, and a grid line object that becomes null
 * when unknown.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyCategoryAxisXRadar : PropertyCategoryAxisBase
  {
    internal PropertyCategoryAxisXRadar(DomItem item)
      : base(item)
    {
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
      // The setter has no catch, so writing to an object without "TickmarkColor" throws.
      set
      {
        SetProperty("TickmarkColor", value);
      }
    }

    public PropertyGridLines GridLines
    {
      get
      {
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
  }
}
