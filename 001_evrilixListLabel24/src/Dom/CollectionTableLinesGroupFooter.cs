namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of group footer lines of a table.
/// </summary>
public class CollectionTableLinesGroupFooter : CollectionTableLinesTBase<TableLineGroupFooter>
{
    #region constructors

    internal CollectionTableLinesGroupFooter(DomItem item) : base(item)
    {
    }
    #endregion

    #region public class methods

    /// <summary>
    /// Adds a table group footer line to the table.
    /// </summary>
    /// <returns>the created table group footer line</returns>
    public TableLineGroupFooter AddNew()
    {
        // The new group footer line is attached to this collection by its constructor.
        return new TableLineGroupFooter(this);
    }
    #endregion

    #region internal base class methods

    /// <summary>
    /// Every stored child is wrapped as a group footer line, keeping the stored order.
    /// </summary>
    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new TableLineGroupFooter(DomItem[i]));
        }
    }
    #endregion
}
