/*
 * Wraps post-processing settings and forwards Mode and Count as strings by property name; unlike
 * most wrappers here, its constructor is public.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyPostProcessing : DomItem
  {
    public PropertyPostProcessing(DomItem item)
      : base(item.Parent, item.Handle)
    { }

    public string Mode
    {
      get
      {
        return GetProperty("Mode");
      }
      set
      {
        SetProperty("Mode", value);
      }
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
  }
}
