/*
 * Wraps field wrapping settings (Line, Force, FlowControl), each forwarded as a string by property
 * name with no fallback for unknown names.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyFieldWrapping : DomItem
  {
    internal PropertyFieldWrapping(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public string Line
    {
      get
      {
        return GetProperty("Line");
      }
      set
      {
        SetProperty("Line", value);
      }
    }

    public string Force
    {
      get
      {
        return GetProperty("Force");
      }
      set
      {
        SetProperty("Force", value);
      }
    }

    public string FlowControl
    {
      get
      {
        return GetProperty("FlowControl");
      }
      set
      {
        SetProperty("FlowControl", value);
      }
    }
  }
}
