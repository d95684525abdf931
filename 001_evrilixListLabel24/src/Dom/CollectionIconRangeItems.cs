using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of icon range items.
/// </summary>
public class CollectionIconRangeItems : DomCollectionBase
{
    #region constructors

    internal CollectionIconRangeItems(DomItem item) : base(item)
    {
    }
    #endregion

    #region public class methods

    /// <summary>
    /// Gets the icon range item at the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public IconRangeItem this[int index]
    {
        get
        {
            // Only the upper bound is checked; a negative index is left to the underlying list.
            if (index > List.Count - 1)
                throw new System.IndexOutOfRangeException();
            return (IconRangeItem)List[index];
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<IconRangeItem> GetEnumerator()
    {
        return new CollectionEnumerator<IconRangeItem>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // Every stored child is wrapped as an icon range item, keeping the stored order.
            Insert(i, new IconRangeItem(DomItem[i]));
        }
    }
    #endregion
}
