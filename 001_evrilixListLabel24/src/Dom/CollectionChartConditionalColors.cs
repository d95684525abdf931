using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of chart conditional color style elements of a chart.
/// </summary>
public class CollectionChartConditionalColors : DomCollectionBase
{
    #region constructors

    internal CollectionChartConditionalColors(DomItem item) : base(item)
    {
    }
    #endregion

    #region public class methods

    /// <summary>
    /// Gets the chart conditional color style at the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public PropertyChartConditionalColor this[int index]
    {
        get
        {
            // No bounds check here; an invalid index fails in the underlying list.
            return (PropertyChartConditionalColor)List[index];
        }
    }

    /// <summary>
    /// Gets an enumerator for the list of chart conditional colors
    /// </summary>
    /// <returns>the enumerator for the list of chart conditional colors</returns>
    public CollectionEnumerator<PropertyChartConditionalColor> GetEnumerator()
    {
        // Enumerates the entries already typed as conditional color styles.
        return new CollectionEnumerator<PropertyChartConditionalColor>(this);
    }
    #endregion

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // Every stored child is wrapped in stored order.
            Insert(i, new PropertyChartConditionalColor(DomItem[i]));
        }
    }
}
