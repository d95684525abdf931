namespace evrilix.ListLabel24.Dom;
/// <summary>
/// A collection of definitions of parameters that control the subreport generation.
/// This enumerator includes all definitions of parameters from templates.
/// </summary>
public class CollectionReportParametersFromTemplates : CollectionReportParameters
{
    #region constructors

    /// <summary>
    /// Has the same behavior as the base collection and differs only in which stored node it wraps.
    /// </summary>
    internal CollectionReportParametersFromTemplates(DomItem item) : base(item)
    {
    }
    #endregion
}
