using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of ruler guides.
/// </summary>
public class CollectionRulerGuides : DomCollectionBase
{
    #region constructors

    internal CollectionRulerGuides(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the ruler guide at the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public RulerGuide this[int index]
    {
        get
        {
            return (RulerGuide)List[index];
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<RulerGuide> GetEnumerator()
    {
        return new CollectionEnumerator<RulerGuide>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new RulerGuide(DomItem[i]));
        }
    }
    #endregion
}
