using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of data entries of a chart script.
/// </summary>
public class CollectionRScriptEntryItems : DomCollectionBase
{
    #region constructors

    internal CollectionRScriptEntryItems(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the data entry at the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public RScriptDataEntryItem this[int index]
    {
        get
        {
            return (RScriptDataEntryItem)List[index];
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<RScriptDataEntryItem> GetEnumerator()
    {
        return new CollectionEnumerator<RScriptDataEntryItem>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new RScriptDataEntryItem(DomItem[i]));
        }
    }
    #endregion
}
