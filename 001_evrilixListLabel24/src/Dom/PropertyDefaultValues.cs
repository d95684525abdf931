namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The default values of a report parameter.
  /// </summary>
  public class PropertyDefaultValues : DomItem
  {
    internal PropertyDefaultValues(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    /// <summary>
    /// The default value as a formula.
    /// </summary>
    public string Data
    {
      get
      {
        return GetProperty("Data");
      }
      set
      {
        SetProperty("Data", value);
      }
    }
  }
}
