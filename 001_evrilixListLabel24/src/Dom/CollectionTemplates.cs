using System.Diagnostics.CodeAnalysis;
using evrilix.ListLabel24;
using evrilix.ListLabel24.ListLabelCodeDom;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of templates.
/// </summary>
public class CollectionTemplates : DomCollectionBase
{
    #region constructors

    internal CollectionTemplates(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Adds a new template to the collection.
    /// </summary>
    /// <returns>the created template</returns>
    public Template AddNew()
    {
        // The new template is attached to this collection by its constructor.
        return new Template(this);
    }

    /// <summary>
    /// Gets the template with the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public Template this[int index]
    {
        get
        {
            // No bounds check here; an invalid index fails in the underlying list.
            return (Template)List[index];
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<Template> GetEnumerator()
    {
        return new CollectionEnumerator<Template>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // Every stored child is wrapped as a template, keeping the stored order.
            Insert(i, new Template(DomItem[i]));
        }
    }
    #endregion
}
