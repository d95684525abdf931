/*
 * Wraps default column settings and forwards Count and Distance as strings by property name, with
 * no fallback for unknown names.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyDefaultColumns : DomItem
  {
    internal PropertyDefaultColumns(DomItem item)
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
  }
}
