namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of the objects of a project (report containers, texts, ...).
/// </summary>
public class CollectionObjects : DomCollectionBase
{
    #region constructors

    internal CollectionObjects(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the object at the specified index.
    /// </summary>
    public ObjectBase this[int index]
    {
        get
        {
            return (ObjectBase)List[index];
        }
    }

    /// <summary>
    /// Adds a report container, which holds the tables of a list.
    /// </summary>
    /// <returns>the created report container</returns>
    public ObjectReportContainer AddNewReportContainer()
    {
        return new ObjectReportContainer(this);
    }

    /// <summary>
    /// Adds a text object.
    /// </summary>
    /// <returns>the created text object</returns>
    public ObjectText AddNewText()
    {
        return new ObjectText(this);
    }

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<ObjectBase> GetEnumerator()
    {
        return new CollectionEnumerator<ObjectBase>(this);
    }
    #endregion

    #region base class methods

    /// <summary>
    /// Wraps each stored object by its object type; other types get the plain object wrapper.
    /// </summary>
    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            DomItem item = DomItem[i];
            switch (item.ObjectType)
            {
                case "ReportContainer":
                    Insert(i, new ObjectReportContainer(item));
                    break;
                case "Text":
                    Insert(i, new ObjectText(item));
                    break;
                default:
                    Insert(i, new ObjectBase(item));
                    break;
            }
        }
    }
    #endregion
}
