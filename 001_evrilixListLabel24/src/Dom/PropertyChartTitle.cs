/*
 * Wraps a chart title: its contents string, its extended font object, and an output formatter that
 * is narrowed to a concrete formatter type before being returned.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyChartTitle : DomItem
  {
    internal PropertyChartTitle(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public string Contents
    {
      get
      {
        return GetProperty("Contents");
      }
      set
      {
        SetProperty("Contents", value);
      }
    }

    public PropertyFontExt Font
    {
      get
      {
        return new PropertyFontExt(GetObject("Font", true));
      }
    }

    public PropertyOutputFormatterBase OutputFormatter
    {
      get
      {
        // The raw "OutputFormatter" object is wrapped as the base formatter and passed through
        // Helper.SafeFormatterCast, whose result is what callers receive.
        return Helper.SafeFormatterCast(new PropertyOutputFormatterBase(GetObject("OutputFormatter", true)));
      }
    }
  }
}
