using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// Collection base class for a collection of special lines of a specific type T e.g. header, 
/// group header, detail lines etc
/// </summary>
/// <typeparam name="T">special table line type</typeparam>
public abstract class CollectionTableLinesTBase<T> : CollectionTableLinesBase where T : TableLineBase
{
    #region constructors

    /// <summary>
    /// T fixes the element type returned by the indexers and the enumerator.
    /// </summary>
    internal CollectionTableLinesTBase(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the table line element (specifically of type T) with the specified index
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public T this[int index]
    {
        get
        {
            // Only the upper bound is checked; a negative index is left to the underlying list.
            if (index > List.Count - 1)
                throw new System.IndexOutOfRangeException();
            return (T)List[index];
        }
    }

    /// <summary>
    /// Gets the table line element (specifically of type T) with the specified name    
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720",
         Justification = "Using the name that is used by List & LL."),
     SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public T this[string itemName]
    {
        get
        {
            return GetItem(itemName);
        }
    }

    /// <summary>
    /// The first line with a matching name wins; when nothing matches, default (null) is returned.
    /// </summary>
    private T GetItem(string itemName)
    {
        foreach (T ti in this)
        {
            if (ti.Name == itemName)
            {
                return ti;
            }
        }

        return default;
    }

    /// <summary>
    /// Gets an enumerator object for the collection
    /// </summary>
    public CollectionEnumerator<T> GetEnumerator()
    {
        // Enumerates the lines already cast to T.
        return new CollectionEnumerator<T>(this);
    }
    #endregion
}
