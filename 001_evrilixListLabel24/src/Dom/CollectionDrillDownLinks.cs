using System.Diagnostics.CodeAnalysis;
using evrilix.ListLabel24;
using evrilix.ListLabel24.ListLabelCodeDom;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of drill down links.
/// </summary>
public class CollectionDrillDownLinks : DomCollectionBase
{
    #region constructors

    internal CollectionDrillDownLinks(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the drill down link with the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public DrillDownLinkBase this[int index]
    {
        get
        {
            // A DrillDownType of "0" means a plain link; any other value means a link for a
            // parameterized subreport.
            if ((List[index] as DrillDownLinkBase).DrillDownType == "0")
                return (DrillDownLink)List[index];
            else
                return (DrillDownLinkForParameterizedSubreport)List[index];
        }
    }

    /// <summary>
    /// Adds a new drill down link to the collection.
    /// </summary>
    /// <returns>the created new drill down link</returns>
    public DrillDownLink AddNewDrillDownLink()
    {
        return new DrillDownLink(this);
    }

    /// <summary>
    /// Adds a new drill down link for parameterized subreport to the collection.
    /// </summary>
    /// <returns>the created new drill down link for parameterized subreport</returns>
    public DrillDownLinkForParameterizedSubreport AddNewDrillDownLinkForParameterizedSubreport()
    {
        return new DrillDownLinkForParameterizedSubreport(this);
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<DrillDownLinkBase> GetEnumerator()
    {
        return new CollectionEnumerator<DrillDownLinkBase>(this);
    }

    #region internal base class methods

    /// <summary>
    /// Copies the collection into another one. Both collections must be of the same type.
    /// </summary>
    /// <param name="source">the collection to be copied</param>
    [SuppressMessage("Microsoft.Naming", "CA1725", Justification = "Using the name that is used by List & LL.")]
    public override void CopyFrom(DomCollectionBase source)
    {
        if (!Helper.ObjectsAreOfEqualType(this, source))
        {
            throw new LL_InvalidOperation_Exception("CopyFrom can only be used with equal types.");
        }

        if (Count != 0)
        {
            Clear();
        }

        for (int i = 0; i < source.Count; i++)
        {
            DomItem childNode = source.GetItem(i);
            DomItem item = NewItem(i, childNode.InternalObjectType);
            // The drill-down type is copied before the wrappers are built, because InitializeList
            // uses it to pick the wrapper class.
            item.SetProperty("DrillDownType", childNode.GetProperty("DrillDownType"));
        }

        // The wrappers are rebuilt so that GetItem(i) returns the class that matches the type just
        // set.
        InitializeList();

        for (int i = 0; i < source.Count; i++)
        {
            GetItem(i).CopyFrom(source.GetItem(i));
        }
    }

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // A base wrapper is created only to read the type, then replaced by the matching
            // class.
            var baseLink = new DrillDownLinkBase(DomItem[i]);
            if (baseLink.DrillDownType == "0")
                Insert(i, new DrillDownLink(DomItem[i]));
            else
                Insert(i, new DrillDownLinkForParameterizedSubreport(DomItem[i]));
        }
    }

    #endregion internal base class methods
}
