using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of sum variables.
/// </summary>
public class CollectionSumVariables : DomCollectionBase
{
    #region constructors

    internal CollectionSumVariables(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the sum variable at the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public SumVariable this[int index]
    {
        get
        {
            return (SumVariable)List[index];
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<SumVariable> GetEnumerator()
    {
        return new CollectionEnumerator<SumVariable>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new SumVariable(DomItem[i]));
        }
    }
    #endregion
}
