namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// A filling (color or pattern).
  /// </summary>
  public class PropertyFilling : DomItem
  {
    internal PropertyFilling(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// A filling with extended settings.
  /// </summary>
  public class PropertyFillingExt : PropertyFilling
  {
    internal PropertyFillingExt(DomItem item)
      : base(item)
    {
    }
  }

  /// <summary>
  /// A filling that may also be a picture.
  /// </summary>
  public class PropertyFillingWithBitmap : PropertyFillingExt
  {
    internal PropertyFillingWithBitmap(DomItem item)
      : base(item)
    {
    }
  }
}
