namespace evrilix.ListLabel24.Dom;

/// <summary>
/// Base class of the collections of special lines of a form or table.
/// </summary>
public abstract class CollectionTableLinesBase : DomCollectionBase
{
    #region constructors

    /// <summary>
    /// Concrete subclasses decide which line type each stored node is wrapped in.
    /// </summary>
    internal CollectionTableLinesBase(DomItem item) : base(item)
    {
    }
    #endregion
}
