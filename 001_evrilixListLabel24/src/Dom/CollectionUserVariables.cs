using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of user variables.
/// </summary>
public class CollectionUserVariables : DomCollectionBase
{
    #region constructors

    internal CollectionUserVariables(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the user variable at the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public UserVariable this[int index]
    {
        get
        {
            return (UserVariable)List[index];
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<UserVariable> GetEnumerator()
    {
        return new CollectionEnumerator<UserVariable>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new UserVariable(DomItem[i]));
        }
    }
    #endregion
}
