using System.Collections;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A strongly typed enumerator over a collection of the project object model.
/// </summary>
/// <typeparam name="T">the type of the entries</typeparam>
public class CollectionEnumerator<T> : IEnumerator
{
    private readonly IEnumerator baseEnumerator;

    internal CollectionEnumerator(IEnumerable collection)
    {
        baseEnumerator = collection.GetEnumerator();
    }

    /// <summary>
    /// Gets the current entry.
    /// </summary>
    public T Current => (T)baseEnumerator.Current;

    object IEnumerator.Current => baseEnumerator.Current;

    /// <summary>
    /// Moves to the next entry; false at the end of the collection.
    /// </summary>
    public bool MoveNext()
    {
        return baseEnumerator.MoveNext();
    }

    /// <summary>
    /// Moves before the first entry.
    /// </summary>
    public void Reset()
    {
        baseEnumerator.Reset();
    }
}
