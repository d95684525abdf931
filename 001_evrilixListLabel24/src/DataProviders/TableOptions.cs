namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// Options a table may accept through <see cref="ISupportTableOptions"/>. Numbers from
    /// <see cref="INTERNAL_TABLE_OPTION_FIRST"/> on are the component's own options.
    /// </summary>
    public enum TableOption
    {
        /// <summary>The table reads at most this many rows (int); a negative value removes the limit.</summary>
        MaximumRecordCount = 1,
        MaximumRowCount = MaximumRecordCount,
        /// <summary>The table returns distinct rows only (bool).</summary>
        DistinctQuery = 2,
        /// <summary>Text columns report the length they need at most (int, 1 = on).</summary>
        DATAPROVIDER_TABLE_OPTION_USE_MAXIMAL_NEEDED_COLUMN_LENGTH = 3,
        INTERNAL_TABLE_OPTION_FIRST = 1000,
        /// <summary>Whether the table behind a server table must be read again (bool).</summary>
        INTERNAL_TABLE_OPTION_SERVERTABLE_NEED_REFRESH = INTERNAL_TABLE_OPTION_FIRST
    }

    /// <summary>A table that accepts <see cref="TableOption"/> settings.</summary>
    public interface ISupportTableOptions
    {
        /// <summary>Sets an option; false when the table does not support it.</summary>
        bool SetOption(TableOption option, object value);

        /// <summary>Reads an option; false when the table does not support it.</summary>
        bool GetOption(TableOption option, ref object value);
    }
}
