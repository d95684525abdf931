using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of conditional formatting entries of a paragraph.
/// </summary>
public class CollectionConditionalFormatterItems : DomCollectionBase
{
    #region constructors

    internal CollectionConditionalFormatterItems(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the conditional formatting entry at the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public ConditionalFormatterItem this[int index]
    {
        get
        {
            return (ConditionalFormatterItem)List[index];
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<ConditionalFormatterItem> GetEnumerator()
    {
        return new CollectionEnumerator<ConditionalFormatterItem>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new ConditionalFormatterItem(DomItem[i]));
        }
    }
    #endregion
}
