using System;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of group label elements of a crosstab.
/// </summary>
public class CollectionCrosstabCellGroupLabels : CollectionCrosstabCellBases
{
    #region constructors

    /// <summary>
    /// The GroupLabel cell type makes InitializeList and the enumerator wrap every entry as
    /// CrosstabCellGroupLabel.
    /// </summary>
    internal CollectionCrosstabCellGroupLabels(DomItem item) : base(item, EnumCrosstabCellType.GroupLabel)
    {
    }
    #endregion

    #region public members

    /// <summary>
    /// Gets the crosstab group label at the specified index.
    /// </summary>
    public CrosstabCellGroupLabel this[int index]
    {
        get
        {
            // Only the upper bound is checked; a negative index is left to the underlying list.
            if (index > List.Count - 1)
                throw new IndexOutOfRangeException();
            return (CrosstabCellGroupLabel)List[index];
        }
    }
    #endregion
}
