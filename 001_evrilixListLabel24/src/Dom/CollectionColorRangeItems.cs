using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of color range items.
/// </summary>
public class CollectionColorRangeItems : DomCollectionBase
{
    #region constructors

    internal CollectionColorRangeItems(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the color range item with the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public ColorRangeItem this[int index]
    {
        get
        {
            // Only the upper bound is checked; a negative index is left to the underlying list.
            if (index > List.Count - 1)
                throw new System.IndexOutOfRangeException();
            return (ColorRangeItem)List[index];
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<ColorRangeItem> GetEnumerator()
    {
        return new CollectionEnumerator<ColorRangeItem>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // Every stored child is wrapped as a color range item, keeping the stored order.
            Insert(i, new ColorRangeItem(DomItem[i]));
        }
    }
    #endregion
}
