namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// Base of the providers for a database connection. None derives from it here; the component only asks a
    /// provider of this type whether it translates filters and switches off its column caching.
    /// </summary>
    public abstract class DbConnectionDataProvider
    {
        /// <summary>Whether filters of a report may be translated into SQL conditions of the database.</summary>
        public bool SupportsAdvancedFiltering { get; set; } = true;

        /// <summary>Whether the column layout of each table is read once and kept.</summary>
        public bool ColumnCaching { get; set; }
    }
}
