namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of footer lines of a table.
/// </summary>
public class CollectionTableLinesFooter : CollectionTableLinesTBase<TableLineFooter>
{
    #region constructors

    internal CollectionTableLinesFooter(DomItem item) : base(item)
    {
    }
    #endregion

    #region public class methods

    /// <summary>
    /// Adds a table footer line to the table.
    /// </summary>
    /// <returns>the created table footer line</returns>
    public TableLineFooter AddNew()
    {
        // The new footer line is attached to this collection by its constructor.
        return new TableLineFooter(this);
    }
    #endregion

    #region internal base class methods

    /// <summary>
    /// Every stored child is wrapped as a footer line, keeping the stored order.
    /// </summary>
    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new TableLineFooter(DomItem[i]));
        }
    }
    #endregion
}
