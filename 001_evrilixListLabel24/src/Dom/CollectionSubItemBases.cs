using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A data source mapping collection containing the sub-table relations of the mapping for the different table types.
/// </summary>
public class CollectionSubItemBases : CollectionSubItemBasesBase
{
    #region constructors

    /// <summary>
    /// Adds chart, crosstab and gantt entries on top of the table entries offered by the base
    /// class.
    /// </summary>
    internal CollectionSubItemBases(DomItem item) : base(item)
    {
    }
    #endregion

    #region public CollectionSubItemBases methods

    /// <summary>
    /// Adds a data source mapping chart sub-collection element to the mapping.
    /// </summary>
    /// <param name="type">the data source mapping chart sub-collection element to be added</param>
    /// <returns>the added mapping chart sub-collection element</returns>
    public SubItemChart AddNewChart(LlChartType type)
    {
        // The chart type is passed to the new element when it is created.
        return new SubItemChart(type, this);
    }

    /// <summary>
    /// Adds a data source mapping crosstab sub-collection element to the mapping.
    /// </summary>
    /// <returns>the added mapping crosstab sub-collection element</returns>
    public SubItemCrosstab AddNewCrosstab()
    {
        // Produces an entry that InitializeList wraps as SubItemCrosstab when the list is rebuilt.
        return new SubItemCrosstab(this);
    }

    /// <summary>
    /// Adds a data source mapping gantt chart sub-collection element to the mapping.
    /// </summary>
    /// <returns>the added mapping gantt chart sub-collection element</returns>
    public SubItemGanttChart AddNewGantt()
    {
        // Produces an entry that InitializeList wraps as SubItemGanttChart when the list is
        // rebuilt.
        return new SubItemGanttChart(this);
    }

    /// <summary>
    /// Gets an enumerator for the list of sub-collections of the data source mapping.
    /// </summary>
    /// <returns>the enumerator for use on the sub-collections</returns>
    public CollectionEnumerator<SubItemBase> GetEnumerator()
    {
        // Entries are returned as SubItemBase; callers cast to reach a specific sub-item kind.
        return new CollectionEnumerator<SubItemBase>(this);
    }
    #endregion
}
