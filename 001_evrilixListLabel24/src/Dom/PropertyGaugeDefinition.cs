namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The definition of a gauge.
  /// </summary>
  public class PropertyGaugeDefinition : DomItem
  {
    internal PropertyGaugeDefinition(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    /// <summary>
    /// The gauge type code (see Helper.SafeDomGaugeTypeCast).
    /// </summary>
    public string Style
    {
      get
      {
        return GetProperty("Style");
      }
      set
      {
        SetProperty("Style", value);
      }
    }
  }
}
