using System;
using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// Base class of a base class of a data source mapping collection containing the sub-table relations of the mapping for the different table types.
/// </summary>
public class CollectionSubItemBasesBase : DomCollectionBase
{
    #region constructors

    internal CollectionSubItemBasesBase(DomItem item) : base(item)
    {
    }
    #endregion

    #region public CollectionSubItemBases methods


    /// <summary>
    /// Copies the collection into another one. These two collections must be of the same type.
    /// </summary>
    /// <param name="source">the collection to be copied</param>
    [SuppressMessage("Microsoft.Naming", "CA1725", Justification = "Using the name that is used by List & LL.")]
    public override void CopyFrom(DomCollectionBase source)
    {
        // Both collections must be of the same runtime type; otherwise the copy is refused before
        // anything in this collection is touched.
        if (!Helper.ObjectsAreOfEqualType(this, source))
        {
            throw new LL_InvalidOperation_Exception("CopyFrom can only be used with equal types.");
        }

        // Existing entries are dropped so that the copied entries occupy indexes from zero and
        // line up with the source.
        if (Count != 0)
        {
            Clear();
        }

        for (int i = 0; i < source.Count; i++)
        {
            var sourceItem = source.GetItem(i);
            // Each new stored node is created with the source's internal object type, so the
            // wrapper chosen later by InitializeList matches the source kind.
            var item = NewItem(i, sourceItem.InternalObjectType);

            // Not every sub-item kind carries a TableID; for those the unknown-property exception
            // is swallowed and the node is kept without one.
            try
            {
                // TableID is set before the wrappers are built, because InitializeList reads it to
                // choose between a static table and a regular table.
                item.SetProperty("TableID", sourceItem.GetProperty("TableID"));
            }
            catch (LL_UnknownProperty_Exception)
            {
            }
        }

        // The wrappers are rebuilt from the stored nodes so that GetItem(i) returns typed objects
        // for the copy below.
        InitializeList();

        // The copy runs only after every node exists, so that item i here corresponds to source
        // item i.
        for (int i = 0; i < source.Count; i++)
        {
            GetItem(i).CopyFrom(source.GetItem(i));
        }
    }
    #endregion

    #region internal base class methods

    /// <summary>
    /// Rebuilds the wrapper list from the stored child nodes, choosing a wrapper class by object
    /// type and keeping the stored order.
    /// </summary>
    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // The plain wrapper is used only to read the object type; it is replaced by a typed
            // wrapper in each case below.
            var item = new SubItemBase(string.Empty, DomItem[i]);
            switch (item.ObjectType)
            {
                case "Table":
                    SubItemTableBase tableBase = new SubItemTableBase(DomItem[i]);
                    // A table whose TableId is "LLStaticTable" gets the static table wrapper;
                    // every other table id gets the regular table wrapper.
                    if (tableBase.TableId == "LLStaticTable")
                    {
                        item = new SubItemStaticTable(DomItem[i]);
                    }
                    else
                    {
                        item = new SubItemTable(DomItem[i]);
                    }
                    break;
                case "Crosstab":
                    item = new SubItemCrosstab(DomItem[i]);
                    break;
                case "Chart":
                    item = new SubItemChart(DomItem[i]);
                    break;
                case "Gantt":
                    item = new SubItemGanttChart(DomItem[i]);
                    break;
                // Unknown object types keep a plain SubItemBase wrapper instead of failing.
                default:
                    item = new SubItemBase(string.Empty, DomItem[i]);
                    break;
            }

            Insert(i, item);
        }
    }

    /// <summary>
    /// Linear search by name; the first match wins when names repeat, and null is returned when no
    /// entry matches.
    /// </summary>
    private SubItemBase GetItem(string itemName)
    {
        foreach (SubItemBase si in this)
        {
            if (si.Name == itemName)
            {
                return si;
            }
        }

        return null;
    }
    #endregion

    #region public base class properties

    /// <summary>
    /// Gets the SubItemBase with the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public SubItemBase this[int index]
    {
        get
        {
            // Only the upper bound is checked here; a negative index is left to the underlying
            // list.
            if (index > List.Count - 1)
                throw new IndexOutOfRangeException();
            return (SubItemBase)List[index];
        }
    }

    /// <summary>
    /// Gets the SubItemBase with the specified item name.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720",
         Justification = "Using the name that is used by List & LL."),
     SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public SubItemBase this[string itemName]
    {
        get
        {
            // Returns null for an unknown name rather than throwing.
            return GetItem(itemName);
        }
    }
    #endregion

    #region public CollectionSubItemBases methods

    /// <summary>
    /// Adds a data source mapping table sub-collection element to the mapping.
    /// </summary>
    /// <returns>the added mapping table sub-collection element</returns>
    public SubItemTable AddNewTable()
    {
        // The constructor receives this collection, which is where the new element gets attached
        // to it.
        return new SubItemTable(this);
    }

    /// <summary>
    /// Adds a data source mapping static table sub-collection element to the mapping.
    /// </summary>
    /// <returns>the added mapping static table sub-collection element</returns>
    public SubItemStaticTable AddNewStaticTable()
    {
        // Produces a static table element; InitializeList recognizes such an element by the
        // TableId "LLStaticTable".
        return new SubItemStaticTable(this);
    }
    #endregion
}
