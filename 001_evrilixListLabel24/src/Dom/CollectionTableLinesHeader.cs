namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of header lines of a table.
/// </summary>
public class CollectionTableLinesHeader : CollectionTableLinesTBase<TableLineHeader>
{
    #region constructors

    internal CollectionTableLinesHeader(DomItem item) : base(item)
    {
    }
    #endregion

    #region public CollectionTableLinesHeader methods

    /// <summary>
    /// Adds a table header line to the table.
    /// </summary>
    /// <returns>the created table header line</returns>
    public TableLineHeader AddNew()
    {
        // The new header line is attached to this collection by its constructor.
        return new TableLineHeader(this);
    }
    #endregion

    #region internal base class methods

    /// <summary>
    /// Every stored child is wrapped as a header line, keeping the stored order.
    /// </summary>
    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new TableLineHeader(DomItem[i]));
        }
    }
    #endregion
}
