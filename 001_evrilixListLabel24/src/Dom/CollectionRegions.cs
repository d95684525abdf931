using System;
using System.CodeDom;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using evrilix.ListLabel24;
using evrilix.ListLabel24.ListLabelCodeDom;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of regions of a form.
/// </summary>
public class CollectionRegions : DomCollectionBase
{
    #region constructors

    internal CollectionRegions(DomItem item) : base(item)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the region with the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public Region this[int index]
    {
        get
        {
            return (Region)List[index];
        }
    }

    /// <summary>
    /// Adds a new region to the collection.
    /// </summary>
    /// <returns>the created region object</returns>
    public Region AddNew()
    {
        return new Region(this);
    }

    /// <summary>
    /// Removes all regions except the last one.
    /// </summary>
    public void Clear()
    {
        // A snapshot is taken first because Remove changes the inner list during the loop.
        Region[] regions = new Region[InnerList.Count];
        InnerList.CopyTo(regions);
        // Stopping one short always leaves the last region, so a form never ends up with zero
        // regions. On an empty list the count is -1 and nothing is removed.
        int count = InnerList.Count - 1;
        for (int i = 0; i < count; i++)
        {
            Remove(regions[i]);
        }
    }

    /// <summary>
    /// Gets the region of the specified name.
    /// </summary>
    protected Region GetRegion(string regionName)
    {
        foreach (Region region in this)
        {
            if (region.Name == regionName)
            {
                return region;
            }
        }

        return null;
    }

    /// <summary>
    /// Gets the region of the specified name.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1720",
         Justification = "Using the name that is used by List."),
     SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public Region this[string regionName]
    {
        get
        {
            return GetRegion(regionName);
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<Region> GetEnumerator()
    {
        return new CollectionEnumerator<Region>(this);
    }
    #region base class methods

    /// <summary>
    /// Copies the collection into another one. Both collections must be of the same type.
    /// </summary>
    /// <param name="source">the collection to be copied</param>
    [SuppressMessage("Microsoft.Naming", "CA1725",
         Justification = "Using the name that is used by List & LL.")]
    public override void CopyFrom(DomCollectionBase source)
    {
        if (!Helper.ObjectsAreOfEqualType(this, source))
        {
            throw new LL_InvalidOperation_Exception("CopyFrom can only be used with equal types.");
        }

        // Clear keeps one region, so when exactly one is present it is reused as the last region.
        if (Count != 1)
        {
            //removes all items except the last one
            Clear();
        }
        // One region already exists after clearing, so only source.Count - 1 new nodes are
        // created. Example: a source of 3 regions creates 2, giving 3 in total.
        int itemCount = source.Count - 1;
        for (int i = 0; i < itemCount; i++)
        {
            NewItem(i, source.GetItem(i).InternalObjectType);
        }

        InitializeList();

        // Assumes the target now holds as many regions as the source, so indexes pair one to one.
        for (int i = 0; i < source.Count; i++)
        {
            GetItem(i).CopyFrom(source.GetItem(i));
        }
    }

    internal override void GenerateCode(System.CodeDom.CodeMemberMethod method, string prefix,
        ref Hashtable objectNames)
    {
        string variable = "";
        // A Clear() call is emitted only when more than one region exists, mirroring the kept last
        // region.
        if (Count > 1)
        {
            System.CodeDom.CodeExpression expression =
            new System.CodeDom.CodeFieldReferenceExpression(
                new System.CodeDom.CodeTypeReferenceExpression(prefix), "Clear()");
            method.Statements.Add(expression);
        }

        var iter = GetEnumerator();
        while (iter.MoveNext())
        {
            var item = iter.Current;
            variable = ListLabelCodeDomHelper.GetObjectName(item, ref objectNames, true);
            CodeExpressionCollection valueList = null;

            CodeVariableDeclarationStatement declaration = null;
            // When DeclareVariables returns null, no declaration statement is added, but the item
            // still generates its own code.
            declaration = ListLabelCodeDomHelper.DeclareVariables(item.GetType().ToString(),
                variable, prefix, valueList);

            if (declaration != null)
            {
                method.Statements.Add(declaration);
            }

            item?.GenerateCode(method, variable, objectNames);
        }
    }

    internal override void InitializeList()
    {
        InnerList.Clear();
        int count = this.DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            Insert(i, new Region(this.DomItem[i]));
        }
    }
    #endregion
}
