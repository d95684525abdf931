using System;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of sum label elements of a crosstab.
/// </summary>
public class CollectionCrosstabCellSumLabels : CollectionCrosstabCellBases
{
    #region constructors

    /// <summary>
    /// The SumLabel cell type makes InitializeList and the enumerator wrap every entry as
    /// CrosstabCellSumLabel.
    /// </summary>
    internal CollectionCrosstabCellSumLabels(DomItem item) : base(item, EnumCrosstabCellType.SumLabel)
    {
    }
    #endregion

    /// <summary>
    /// Gets the crosstab sum label at the specified index.
    /// </summary>
    public CrosstabCellSumLabel this[int index]
    {
        get
        {
            // Only the upper bound is checked; a negative index is left to the underlying list.
            if (index > List.Count - 1)
                throw new IndexOutOfRangeException();
            return (CrosstabCellSumLabel)List[index];
        }
    }
}
