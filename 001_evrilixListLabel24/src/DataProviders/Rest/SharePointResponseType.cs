namespace evrilix.ListLabel24.DataProviders.Rest
{
    /// <summary>The format a SharePoint REST request asks for.</summary>
    public enum SharePointResponseType
    {
        Xml,
        Json
    }
}
