using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of chart rows of a chart.
/// </summary>
public class CollectionChartRows : DomCollectionBase
{
    #region constructors

    internal CollectionChartRows(DomItem item) : base(item)
    {
    }
    #endregion

    #region public CollectionChartRows methods & properties

    /// <summary>
    /// Gets the chart rows with the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public ChartRow this[int index]
    {
        get
        {
            // No bounds check here; an invalid index fails in the underlying list.
            return (ChartRow)List[index];
        }
    }

    /// <summary>
    /// Adds a chart row to the collection of chart rows.
    /// </summary>
    /// <returns>the created chart row</returns>
    public ChartRow AddNewChartRow()
    {
        // The new row is attached to this collection by its constructor.
        return new ChartRow(this);
    }

    /// <summary>
    /// Gets an enumerator to iterate over the collection
    /// </summary>
    /// <returns>the enumerator to iterate over the collection of chart rows</returns>
    public CollectionEnumerator<ChartRow> GetEnumerator()
    {
        return new CollectionEnumerator<ChartRow>(this);
    }
    #endregion

    #region base class methods overloads

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // Every stored child is wrapped as a chart row, keeping the stored order.
            Insert(i, new ChartRow(DomItem[i]));
        }
    }
    #endregion
}
