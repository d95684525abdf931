namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The frame lines around a rectangle (a cell, a background). Default "True" uses the default frame.
  /// </summary>
  public class PropertyRectangleFrame : DomItem
  {
    internal PropertyRectangleFrame(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    public string Default
    {
      get
      {
        return GetProperty("Default");
      }
      set
      {
        SetProperty("Default", value);
      }
    }

    /// <summary>
    /// "True" draws the line, like Top, Right and Bottom.
    /// </summary>
    public string Left
    {
      get
      {
        return GetProperty("Left");
      }
      set
      {
        SetProperty("Left", value);
      }
    }

    public string Top
    {
      get
      {
        return GetProperty("Top");
      }
      set
      {
        SetProperty("Top", value);
      }
    }

    public string Right
    {
      get
      {
        return GetProperty("Right");
      }
      set
      {
        SetProperty("Right", value);
      }
    }

    public string Bottom
    {
      get
      {
        return GetProperty("Bottom");
      }
      set
      {
        SetProperty("Bottom", value);
      }
    }
  }
}
