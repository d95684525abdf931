namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of data lines of a table.
/// </summary>
public class CollectionTableLinesData : CollectionTableLinesTBase<TableLineData>
{
    #region constructors

    internal CollectionTableLinesData(DomItem item) : base(item)
    {
    }
    #endregion

    #region public class methods

    /// <summary>
    /// Adds a table data line to the table.
    /// </summary>
    /// <returns>the created table data line</returns>
    public TableLineData AddNew()
    {
        // The new line is attached to this collection by its constructor.
        return new TableLineData(this);
    }
    #endregion

    #region internal base class methods

    /// <summary>
    /// Every stored child is wrapped as a data line, in stored order.
    /// </summary>
    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new TableLineData(DomItem[i]));
        }
    }
    #endregion
}
