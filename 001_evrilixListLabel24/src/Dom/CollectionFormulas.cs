using System;
using System.CodeDom;
using System.Collections;
using evrilix.ListLabel24;
using evrilix.ListLabel24.ListLabelCodeDom;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of formulas.
/// </summary>
public class CollectionFormulas : DomCollectionBase
{
    #region constructors

    internal CollectionFormulas(DomItem item) : base(item)
    {
    }
    #endregion

    #region public CollectionFormulas properties

    /// <summary>
    /// Gets the formula with the specified index.
    /// </summary>
    public string this[int index]
    {
        get
        {
            if (index > List.Count - 1)
                throw new IndexOutOfRangeException();
            // Entries are the formula strings themselves, not wrapper objects.
            return (string)List[index];
        }
    }
    #endregion

    #region public CollectionFormulas methods

    /// <summary>
    /// Adds a new formula to the collection. 
    /// The formula is the first element of the collection.
    /// </summary>
    /// <param name="value">the formula to be added to the collection</param>
    public void Add(string value)
    {
        // The stored node is created at position 0 and the cached list is also inserted at 0, so
        // the two stay in the same order.
        domItem.CreateSubobject(0, "Grouping").SetProperty("Contents", value);
        List.Insert(0, value);
    }
    #endregion

    #region internal base class methods

    /// <summary>
    /// Emits one Add call per formula, last formula first, because Add puts each formula first.
    /// </summary>
    internal override void GenerateCode(CodeMemberMethod method, string prefix, ref Hashtable objectNames)
    {
        for (int i = Count - 1; i >= 0; i--)
        {
            CodeExpression[] arguments = { new CodePrimitiveExpression(this[i]) };
            CodeMethodInvokeExpression codeMethod = new CodeMethodInvokeExpression(
                new CodeTypeReferenceExpression(prefix), "Add", arguments);
            method.Statements.Add(codeMethod);
        }
    }

    /// <summary>
    /// Copies the collection into another one. Both collections must be of the same type.
    /// </summary>
    /// <param name="source">the collection to be copied</param>
    public override void CopyFrom(DomCollectionBase source)
    {
        if (!Helper.ObjectsAreOfEqualType(this, source))
        {
            throw new LL_InvalidOperation_Exception("CopyFrom can only be used with equal types.");
        }

        // Adding formulas in reversed order to keep the order of the collection
        // As adding a formula always inserts it at position 0 of the formula collection

        Clear();
        var sourceFormulas = source as CollectionFormulas;
        // Iterating backwards combined with insertion at index 0 reproduces the source order.
        // Example: source [a, b, c] adds c, then b, then a, which gives [a, b, c].
        for (int i = sourceFormulas.Count - 1; i >= 0; i--)
        {
            // A formula that raises an expression error is skipped and the rest are still copied,
            // so the copy can end up shorter than the source.
            try
            {
                Add(sourceFormulas[i]);
            }
            catch (LL_Expression_Exception)
            {
            }
        }
    }

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // Each entry is the "Contents" property of the stored grouping node.
            Insert(i, DomItem[i].GetProperty("Contents"));
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<string> GetEnumerator()
    {
        return new CollectionEnumerator<string>(this);
    }
}
