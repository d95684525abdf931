namespace evrilix.ListLabel24.Dom
{
  /// <summary>
  /// Base of the cells of a crosstab.
  /// </summary>
  public class CrosstabCellBase : DomItem
  {
    internal CrosstabCellBase(DomItem item)
      : base(item.Parent, item.Handle)
    {
    }
  }

  /// <summary>
  /// A group label cell of a crosstab.
  /// </summary>
  public class CrosstabCellGroupLabel : CrosstabCellBase
  {
    internal CrosstabCellGroupLabel(DomItem item)
      : base(item)
    {
    }
  }

  /// <summary>
  /// A sum label cell of a crosstab.
  /// </summary>
  public class CrosstabCellSumLabel : CrosstabCellBase
  {
    internal CrosstabCellSumLabel(DomItem item)
      : base(item)
    {
    }
  }
}
