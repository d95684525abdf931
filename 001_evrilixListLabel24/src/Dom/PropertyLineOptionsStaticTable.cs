/*
 * Static-table counterpart of the line options, which exposes only the data line options.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyLineOptionsStaticTable : DomItem
  {
    internal PropertyLineOptionsStaticTable(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public PropertyDataLinesOptionsStaticTable Data
    {
      get
      {
        return new PropertyDataLinesOptionsStaticTable(GetObject("Data", true));
      }
    }
  }
}
