using System;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of the choices of a report parameter; each entry is a formula text.
/// </summary>
public class CollectionManualItems : DomCollectionBase
{
    #region constructors

    internal CollectionManualItems(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the choice at the specified index.
    /// </summary>
    public string this[int index]
    {
        get
        {
            return (string)List[index];
        }
    }

    /// <summary>
    /// Adds a choice at the end of the collection.
    /// </summary>
    /// <param name="value">the formula of the choice</param>
    public void Add(string value)
    {
        int index = Count;
        NewItem(index, "").SetProperty("Contents", value);
        Insert(index, value);
    }

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<string> GetEnumerator()
    {
        return new CollectionEnumerator<string>(this);
    }
    #endregion

    #region base class methods

    /// <summary>
    /// Copies the choices of another collection of choices.
    /// </summary>
    public override void CopyFrom(DomCollectionBase source)
    {
        if (!Helper.ObjectsAreOfEqualType(this, source))
        {
            throw new LL_InvalidOperation_Exception("CopyFrom can only be used with equal types.");
        }

        Clear();
        foreach (string value in (CollectionManualItems)source)
        {
            Add(value);
        }
    }

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, DomItem[i].GetProperty("Contents"));
        }
    }
    #endregion
}
