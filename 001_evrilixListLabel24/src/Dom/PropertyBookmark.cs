/*
 * Wraps a bookmark object that shares the given item's parent and handle. Level and Text are
 * forwarded as strings to the same-named properties.
 */
namespace evrilix.ListLabel24.Dom
{
  public class PropertyBookmark : DomItem
  {
    internal PropertyBookmark(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public string Level
    {
      get
      {
        return GetProperty("Level");
      }
      set
      {
        SetProperty("Level", value);
      }
    }

    public string Text
    {
      get
      {
        return GetProperty("Text");
      }
      set
      {
        SetProperty("Text", value);
      }
    }
  }
}
