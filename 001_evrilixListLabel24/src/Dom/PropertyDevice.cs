namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The printer of a region.
  /// </summary>
  public class PropertyDevice : DomItem
  {
    internal PropertyDevice(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    /// <summary>
    /// The printer name as a quoted string formula.
    /// </summary>
    public string Name
    {
      get
      {
        return GetProperty("Name");
      }
      set
      {
        SetProperty("Name", value);
      }
    }

    /// <summary>
    /// The printer settings (DEVMODE) in text form.
    /// </summary>
    public string Devmode
    {
      get
      {
        return GetProperty("Devmode");
      }
      set
      {
        SetProperty("Devmode", value);
      }
    }
  }
}
