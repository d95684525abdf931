namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of group header lines of a table.
/// </summary>
public class CollectionTableLinesGroupHeader : CollectionTableLinesTBase<TableLineGroupHeader>
{
    #region constructors

    internal CollectionTableLinesGroupHeader(DomItem item) : base(item)
    {
    }
    #endregion

    #region public class methods

    /// <summary>
    /// Adds a table group header line to the table.
    /// </summary>
    /// <returns>the created table group header line</returns>
    public TableLineGroupHeader AddNew()
    {
        // The new group header line is attached to this collection by its constructor.
        return new TableLineGroupHeader(this);
    }
    #endregion

    #region internal base class methods

    /// <summary>
    /// Every stored child is wrapped as a group header line, keeping the stored order.
    /// </summary>
    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new TableLineGroupHeader(DomItem[i]));
        }
    }
    #endregion
}
