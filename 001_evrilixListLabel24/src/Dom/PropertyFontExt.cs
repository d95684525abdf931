namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// A font. Default "True" uses the default font and ignores the other settings.
  /// </summary>
  public class PropertyFontExt : DomItem
  {
    internal PropertyFontExt(DomItem item)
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

    public string FaceName
    {
      get
      {
        return GetProperty("FaceName");
      }
      set
      {
        SetProperty("FaceName", value);
      }
    }

    /// <summary>
    /// The size in points.
    /// </summary>
    public string Size
    {
      get
      {
        return GetProperty("Size");
      }
      set
      {
        SetProperty("Size", value);
      }
    }

    /// <summary>
    /// "True" or "False", like Italic and Underline.
    /// </summary>
    public string Bold
    {
      get
      {
        return GetProperty("Bold");
      }
      set
      {
        SetProperty("Bold", value);
      }
    }

    public string Italic
    {
      get
      {
        return GetProperty("Italic");
      }
      set
      {
        SetProperty("Italic", value);
      }
    }

    public string Underline
    {
      get
      {
        return GetProperty("Underline");
      }
      set
      {
        SetProperty("Underline", value);
      }
    }

    public string Color
    {
      get
      {
        return GetProperty("Color");
      }
      set
      {
        SetProperty("Color", value);
      }
    }
  }
}
