using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of chart foreground shape items.
/// </summary>
public class CollectionForegroundShapesItems : DomCollectionBase
{
    #region constructors

    internal CollectionForegroundShapesItems(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the chart foreground shape at the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public PropertyForegroundShapesItem this[int index]
    {
        get
        {
            // No bounds check here; an invalid index fails in the underlying list.
            return (PropertyForegroundShapesItem)List[index];
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<PropertyForegroundShapesItem> GetEnumerator()
    {
        return new CollectionEnumerator<PropertyForegroundShapesItem>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // Every stored child is wrapped as a foreground shape, keeping the stored order.
            Insert(i, new PropertyForegroundShapesItem(DomItem[i]));
        }
    }
    #endregion
}
