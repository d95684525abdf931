namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// Where a report parameter takes its values from: typed text, a list of choices
  /// (<see cref="ManualItems"/>) or a field of a data table.
  /// </summary>
  public class PropertySource : DomItem
  {
    private CollectionManualItems manualItems;

    internal PropertySource(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    /// <summary>
    /// Stored as the enum's number.
    /// </summary>
    public LlDomSourceContentsType ContentsType
    {
      get
      {
        return (LlDomSourceContentsType)System.Convert.ToInt32(GetProperty("ContentsType"));
      }
      set
      {
        SetProperty("ContentsType", ((int)value).ToString());
      }
    }

    /// <summary>
    /// Stored as the enum's number.
    /// </summary>
    public LlDomSourceType SourceType
    {
      get
      {
        return (LlDomSourceType)System.Convert.ToInt32(GetProperty("SourceType"));
      }
      set
      {
        SetProperty("SourceType", ((int)value).ToString());
      }
    }

    /// <summary>
    /// The choices (formulas) offered when SourceType is Choice.
    /// </summary>
    public CollectionManualItems ManualItems
    {
      get
      {
        if(manualItems == null)
        {
          manualItems = new CollectionManualItems(GetObject("ManualItems", true));
          manualItems.InitializeList();
        }

        return manualItems;
      }
    }

    /// <summary>
    /// The data table of the field when SourceType is Database.
    /// </summary>
    public string TableId
    {
      get
      {
        return GetProperty("TableID");
      }
      set
      {
        SetProperty("TableID", value);
      }
    }

    /// <summary>
    /// The field ("Table.Field") whose values are offered when SourceType is Database.
    /// </summary>
    public string Field
    {
      get
      {
        return GetProperty("Field");
      }
      set
      {
        SetProperty("Field", value);
      }
    }
  }
}
