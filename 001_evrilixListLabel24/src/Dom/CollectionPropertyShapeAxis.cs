namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of chart shape axis element property.
/// </summary>
public class CollectionPropertyShapeAxis : DomCollectionBase
{
    #region constructors

    internal CollectionPropertyShapeAxis(DomItem item) : base(item)
    {
    }
    #endregion

    #region public class methods

    /// <summary>
    /// Keeps the existing chart shape axis elements; this collection is not cleared.
    /// </summary>
    public void Clear()
    {
    }

    /// <summary>
    /// Gets the chart shape axis element at the specified index.
    /// </summary>
    public PropertyShapeYAxis this[int index]
    {
        get
        {
            // No bounds check here; an invalid index fails in the underlying list.
            return (PropertyShapeYAxis)List[index];
        }
    }

    /// <summary>
    /// Gets an enumerator for the list of chart shape axis elements.
    /// </summary>
    /// <returns>the enumerator for the list of chart shape axis elements</returns>
    public CollectionEnumerator<PropertyShapeYAxis> GetEnumerator()
    {
        return new CollectionEnumerator<PropertyShapeYAxis>(this);
    }
    #endregion

    ///<summary>
    /// Copies the collection into another one. Both collection must be of the same type.
    /// </summary>
    /// <param name="source">the collection to be copied</param>
    public override void CopyFrom(DomCollectionBase source)
    {
        if (!Helper.ObjectsAreOfEqualType(this, source))
        {
            throw new LL_InvalidOperation_Exception("CopyFrom can only be used with equal types.");
        }

        // Existing axis elements are kept, and only the missing ones are appended. A source that
        // is shorter leaves the extra target elements in place.
        if (source.Count > Count)
        {
            for (int i = Count; i < source.Count; i++)
            {
                NewItem(i, source.GetItem(i).InternalObjectType);
            }
        }

        InitializeList();

        // Copies over the first source.Count elements; any further target elements are left
        // unchanged.
        for (int i = 0; i < source.Count; i++)
        {
            GetItem(i).CopyFrom(source.GetItem(i));
        }
    }

    #region base class methods

    internal override void InitializeList()
    {
        InnerList.Clear();
        // Each stored node is wrapped as a shape axis element.
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new PropertyShapeYAxis(DomItem[i]));
        }
    }
    #endregion
}
