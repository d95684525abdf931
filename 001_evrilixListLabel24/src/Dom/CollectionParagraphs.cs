using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of paragraphs of a text.
/// </summary>
public class CollectionParagraphs : DomCollectionBase
{
    #region constructors

    internal CollectionParagraphs(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the paragraph at the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public Paragraph this[int index]
    {
        get
        {
            return (Paragraph)List[index];
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<Paragraph> GetEnumerator()
    {
        return new CollectionEnumerator<Paragraph>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new Paragraph(DomItem[i]));
        }
    }
    #endregion
}
