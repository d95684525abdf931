/*
 * Groups the line option objects of a table: footer, group footer, group header and data lines,
 * each reached as a nested wrapper.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyLineOptions : DomItem
  {
    internal PropertyLineOptions(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public PropertyFooterLinesOptions Footer
    {
      get
      {
        // Each getter fetches its sub-object again and returns a new wrapper on every call.
        return new PropertyFooterLinesOptions(GetObject("Footer", true));
      }
    }

    public PropertyGroupFooterLinesOptions GroupFooter
    {
      get
      {
        return new PropertyGroupFooterLinesOptions(GetObject("GroupFooter", true));
      }
    }

    public PropertyGroupHeaderLinesOptions GroupHeader
    {
      get
      {
        return new PropertyGroupHeaderLinesOptions(GetObject("GroupHeader", true));
      }
    }

    public PropertyDataLinesOptions Data
    {
      get
      {
        return new PropertyDataLinesOptions(GetObject("Data", true));
      }
    }
  }
}
