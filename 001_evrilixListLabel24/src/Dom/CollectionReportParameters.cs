using System.Diagnostics.CodeAnalysis;

namespace evrilix.ListLabel24.Dom;

/// <summary>
/// A collection of definitions of parameters that control the subreport generation.
/// </summary>
public class CollectionReportParameters : DomCollectionBase
{
    #region constructors

    internal CollectionReportParameters(DomItem item) : base(item)
    {
    }
    #endregion

    #region public class methods

    /// <summary>
    /// Adds a new report parameter to the collection.
    /// </summary>
    /// <returns>the created report parameter</returns>
    public ReportParameter AddNew()
    {
        // The new parameter is attached to this collection by its constructor.
        return new ReportParameter(this);
    }

    /// <summary>
    /// Gets the report parameter at the specified index.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1818",
         Justification = "We know, what we are doing.")]
    public ReportParameter this[int index]
    {
        get
        {
            // No bounds check here; an invalid index fails in the underlying list.
            return (ReportParameter)List[index];
        }
    }
    #endregion

    /// <summary>
    /// Returns a strong typed enumerator for iterating over the collection.
    /// </summary>
    /// <returns>the enumerator to iterate over the collection</returns>
    public CollectionEnumerator<ReportParameter> GetEnumerator()
    {
        return new CollectionEnumerator<ReportParameter>(this);
    }

    #region base class methods

    internal override void InitializeList()
    {
        Clear();
        int count = DomItem.ItemCount;
        for (int i = 0; i < count; i++)
        {
            // Every stored child is wrapped as a report parameter, keeping the stored order.
            Insert(i, new ReportParameter(DomItem[i]));
        }
    }
    #endregion
}
