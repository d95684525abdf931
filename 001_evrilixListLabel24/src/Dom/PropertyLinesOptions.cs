namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// Options of the footer lines of a table.
  /// </summary>
  public class PropertyFooterLinesOptions : DomItem
  {
    internal PropertyFooterLinesOptions(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// Options of the group footer lines of a table.
  /// </summary>
  public class PropertyGroupFooterLinesOptions : DomItem
  {
    internal PropertyGroupFooterLinesOptions(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// Options of the group header lines of a table.
  /// </summary>
  public class PropertyGroupHeaderLinesOptions : DomItem
  {
    internal PropertyGroupHeaderLinesOptions(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// Options of the data lines of a static table.
  /// </summary>
  public class PropertyDataLinesOptionsStaticTable : DomItem
  {
    internal PropertyDataLinesOptionsStaticTable(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }
}
