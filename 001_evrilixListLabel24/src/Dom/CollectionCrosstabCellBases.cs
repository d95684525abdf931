using System.CodeDom;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using evrilix.ListLabel24;
using evrilix.ListLabel24.ListLabelCodeDom;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of crosstab cell base (CrosstabCellBase) objects.
/// </summary>
public class CollectionCrosstabCellBases : DomCollectionBase
{
    #region constructors

    /// <summary>
    /// The cell type decides which wrapper class every entry in this collection receives.
    /// </summary>
    internal CollectionCrosstabCellBases(DomItem item, EnumCrosstabCellType type) : base(item)
    {
        cellType = type;
    }
    #endregion

    #region private members

    /// <summary>
    /// Set only in the constructor; InitializeList and the enumerator both depend on it.
    /// </summary>
    private EnumCrosstabCellType cellType;
    #endregion

    #region public CollectionCrosstabCellBases methods

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CrosstabCellBaseEnumerator GetEnumerator()
    {
        // The enumerator is handed the cell type so that Current can cast entries to the matching
        // class.
        return new CrosstabCellBaseEnumerator(this, cellType);
    }

    /// <summary>
    /// A strongly-typed enumerator for iterating through mapping table fields in a defined order.
    /// </summary>
    public class CrosstabCellBaseEnumerator : IEnumerator
    {
        private IEnumerator baseEnumerator;
        private IEnumerable collection;
        private EnumCrosstabCellType cellType;

        internal CrosstabCellBaseEnumerator(CollectionCrosstabCellBases
            cells, EnumCrosstabCellType type)
        {
            collection = cells;
            baseEnumerator = collection.GetEnumerator();
            cellType = type;
        }

        /// <summary>
        /// Gets the current mapping table field object in the collection.
        /// </summary>
        public CrosstabCellBase Current
        {
            get
            {
                // The cast follows the cell type of the collection; any other cell type yields
                // null instead of throwing.
                switch (cellType)
                {
                    case EnumCrosstabCellType.GroupLabel:
                        {
                            return (CrosstabCellGroupLabel)baseEnumerator.Current;
                        }
                    case EnumCrosstabCellType.SumLabel:
                        {
                            return (CrosstabCellSumLabel)baseEnumerator.Current;
                        }
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// The non-generic Current returns the raw entry without the cast.
        /// </summary>
        object IEnumerator.Current
        {
            get { return baseEnumerator.Current; }
        }

        /// <summary>
        /// Moves to the next mapping table field object in the collection.
        /// </summary>
        /// <returns>true, if the mapping is a valid table field object, false if the end of the collection is reached</returns>
        public bool MoveNext()
        {
            return baseEnumerator.MoveNext();
        }

        bool IEnumerator.MoveNext()
        {
            return baseEnumerator.MoveNext();
        }

        /// <summary>
        /// Resets the object to its original state. The object will not be assigned to a specific mapping table field object in the collection.
        /// </summary>
        public void Reset()
        {
            baseEnumerator.Reset();
        }

        void IEnumerator.Reset()
        {
            baseEnumerator.Reset();
        }
    }
    #endregion

    #region base methods

    /// <summary>
    /// Copies the collection into another one. Both collections must be of the same type.
    /// </summary>
    /// <param name="source">the collection to be copied</param>
    [SuppressMessage("Microsoft.Naming", "CA1725", Justification = "Using the name that is used by List & LL."),]
    public override void CopyFrom(DomCollectionBase source)
    {
        // Only existing items are copied, one by one; no items are created or removed, so the
        // target must already hold at least as many items as the source.
        if (!Helper.ObjectsAreOfEqualType(this, source))
        {
            throw new LL_InvalidOperation_Exception("CopyFrom can only be used with equal types.");
        }

        for (int i = 0; i < source.Count; i++)
        {
            GetItem(i).CopyFrom(source.GetItem(i));
        }
    }

    /// <summary>
    /// For each cell, declares a typed local variable, assigns the cast indexer value prefix[i] to
    /// it, and then lets the cell generate its own code against that variable.
    /// </summary>
    internal override void GenerateCode(CodeMemberMethod method, string prefix, ref Hashtable objectNames)
    {
        var iter = GetEnumerator();
        int i = 0;
        while (iter.MoveNext())
        {
            var item = (DomItem)iter.Current;
            var variable = ListLabelCodeDomHelper.GetObjectName(item, ref objectNames, true);
            CodeVariableDeclarationStatement declaration;
            declaration = new CodeVariableDeclarationStatement(new CodeTypeReference(item.GetType()),
                variable);
            method.Statements.Add(declaration);

            // The index is emitted as a literal snippet and must match the position of the cell in
            // this collection.
            CodeExpression[] indexArguments = { new CodeSnippetExpression(i.ToString()) };
            CodeIndexerExpression indexer = new CodeIndexerExpression(
                new CodeVariableReferenceExpression(prefix), indexArguments);

            CodeCastExpression cast =
                new CodeCastExpression(item.GetType(), indexer);
            CodeSnippetExpression target = new CodeSnippetExpression(declaration.Name);
            ListLabelCodeDomHelper.WriteValue(method, target, cast);
            i++;

            item?.GenerateCode(method, variable, objectNames);
        }
    }

    internal override void InitializeList()
    {
        // With the default cell type no wrapper class is known, so the list is left untouched and
        // not even cleared.
        if (cellType == default(EnumCrosstabCellType))
        {
            return;
        }

        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            switch (cellType)
            {
                case EnumCrosstabCellType.GroupLabel:
                    Insert(i, new CrosstabCellGroupLabel(DomItem[i]));
                    break;
                case EnumCrosstabCellType.SumLabel:
                    Insert(i, new CrosstabCellSumLabel(DomItem[i]));
                    break;
                default:
                    break;
            }
        }
    }
    #endregion
}
