/*
 * Wraps a background object and exposes its visibility and rounding as string properties read and
 * written by name. Its filling, frame and shadow are reached as nested wrapper objects fetched
 * through GetObject.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyBackground : DomItem
  {
    internal PropertyBackground(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public string Visible
    {
      get
      {
        return GetProperty("Visible");
      }
      set
      {
        SetProperty("Visible", value);
      }
    }

    /// <summary>
    /// Each read fetches the "Filling" sub-object again and returns a new wrapper; the same holds
    /// for Frame and Shadow below, so nothing is cached between calls.
    /// </summary>
    public PropertyFillingWithBitmap Filling
    {
      get
      {
        return new PropertyFillingWithBitmap(GetObject("Filling", true));
      }
    }

    public PropertyRectangleFrame Frame
    {
      get
      {
        return new PropertyRectangleFrame(GetObject("Frame", true));
      }
    }

    public string Rounding
    {
      get
      {
        return GetProperty("Rounding");
      }
      set
      {
        SetProperty("Rounding", value);
      }
    }

    public PropertyShadow Shadow
    {
      get
      {
        return new PropertyShadow(GetObject("Shadow", true));
      }
    }
  }
}
