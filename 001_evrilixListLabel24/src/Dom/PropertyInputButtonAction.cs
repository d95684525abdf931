namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// The action of an input button; ActionType "0" to "4" selects the typed wrapper (see
  /// Helper.SafeButtonActionCast). A typed wrapper writes its own code when the object has another.
  /// </summary>
  public class PropertyInputButtonActionBase : DomItem
  {
    internal PropertyInputButtonActionBase(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }

    internal PropertyInputButtonActionBase(string actionType, DomItem item)
      : base(item.Parent, item.Handle)
    {
      if(ActionType != actionType)
        ActionType = actionType;
    }

    public string ActionType
    {
      get
      {
        return GetProperty("ActionType");
      }
      set
      {
        SetProperty("ActionType", value);
      }
    }
  }

  /// <summary>
  /// Sends the document (action type "0").
  /// </summary>
  public class PropertyInputButtonActionSendTo : PropertyInputButtonActionBase
  {
    public PropertyInputButtonActionSendTo(PropertyInputButtonActionBase item)
      : base("0", item)
    {
    }
  }

  /// <summary>
  /// Saves the document (action type "1").
  /// </summary>
  public class PropertyInputButtonActionSaveAs : PropertyInputButtonActionBase
  {
    public PropertyInputButtonActionSaveAs(PropertyInputButtonActionBase item)
      : base("1", item)
    {
    }
  }

  /// <summary>
  /// Posts the form data over HTTP (action type "2").
  /// </summary>
  public class PropertyInputButtonActionHttpPost : PropertyInputButtonActionBase
  {
    public PropertyInputButtonActionHttpPost(PropertyInputButtonActionBase item)
      : base("2", item)
    {
    }
  }

  /// <summary>
  /// Opens a link (action type "3").
  /// </summary>
  public class PropertyInputButtonActionLink : PropertyInputButtonActionBase
  {
    public PropertyInputButtonActionLink(PropertyInputButtonActionBase item)
      : base("3", item)
    {
    }
  }

  /// <summary>
  /// Signs the PDF document (action type "4").
  /// </summary>
  public class PropertyInputButtonActionPdfSig : PropertyInputButtonActionBase
  {
    public PropertyInputButtonActionPdfSig(PropertyInputButtonActionBase item)
      : base("4", item)
    {
    }
  }
}
