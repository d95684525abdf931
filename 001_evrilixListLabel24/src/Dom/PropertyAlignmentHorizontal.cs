/*
 * Wraps a horizontal alignment object as a DomItem that shares the given item's parent and handle.
 * It exposes the Alignment and DecimalPosition settings as plain strings, each read and written by
 * property name through the base class.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyAlignmentHorizontal : DomItem
  {
    internal PropertyAlignmentHorizontal(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public string Alignment
    {
      get
      {
        return GetProperty("Alignment");
      }
      set
      {
        SetProperty("Alignment", value);
      }
    }
    public string DecimalPosition
    {
      get
      {
        return GetProperty("DecimalPosition");
      }
      set
      {
        SetProperty("DecimalPosition", value);
      }
    }
  }
}
