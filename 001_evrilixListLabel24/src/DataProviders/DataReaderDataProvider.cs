/*
 * Wraps a forward-only IDataReader as the single table of a data provider, so that the report
 * engine can enumerate it more than once. DataReaderTable takes the column names and types once,
 * then pulls rows on demand under a lock and caches each one. Later enumerations replay the cache
 * and go on reading where the reader stopped. Disposing the provider closes the reader through
 * CloseReader, which also stops any further reading.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// Provides the rows of an <see cref="IDataReader"/> as one table named "Data". The reader is read forward
    /// once; rows already read are kept, so that every enumeration of the table yields all rows. The table
    /// can neither be counted, sorted nor filtered.
    /// </summary>
    public sealed class DataReaderDataProvider : IDataProvider, IDisposable
    {
        internal const string DefaultTableName = "Data";
        private readonly DataReaderTable _table;

        public DataReaderDataProvider(IDataReader reader)
        {
            // A null reader fails here at once instead of at the first FieldCount access in the
            // table's constructor.
            _table = new DataReaderTable(reader ?? throw new ArgumentNullException(nameof(reader)), DefaultTableName);
        }

        bool IDataProvider.SupportsAnyBaseTable => true;
        ReadOnlyCollection<ITable> IDataProvider.Tables => new List<ITable> { _table }.AsReadOnly();
        /// <summary>
        /// An empty collection rather than null: the table has no relations.
        /// </summary>
        ReadOnlyCollection<ITableRelation> IDataProvider.Relations => new List<ITableRelation>().AsReadOnly();
        /// <summary>
        /// Matching is exact and case-sensitive: only "Data" returns the table, while "data" gives
        /// null.
        /// </summary>
        ITable IDataProvider.GetTable(string tableName) => tableName == _table.TableName ? _table : null;
        ITableRelation IDataProvider.GetRelation(string relationName) => null;

        /// <summary>Closes the reader.</summary>
        public void Dispose() => _table.CloseReader();
    }

    internal sealed class DataReaderTable : ITable
    {
        private readonly IDataReader _reader;
        /// <summary>
        /// Every row read so far, in reader order; enumerations replay this list before reading
        /// further.
        /// </summary>
        private readonly List<ITableRow> _rowsRead = new List<ITableRow>();
        /// <summary>
        /// Guards the reader, the cache and _endReached, since several enumerations may advance the
        /// one reader.
        /// </summary>
        private readonly object _lock = new object();
        private readonly string[] _names;
        private readonly Type[] _types;
        /// <summary>
        /// Set once Read returns false or the reader is closed; after that no enumeration calls
        /// Read again.
        /// </summary>
        private bool _endReached;

        public DataReaderTable(IDataReader reader, string tableName)
        {
            _reader = reader;
            TableName = tableName;
            // Names and types are taken once here, so every row and the schema row share the
            // reader's column layout as it was at construction.
            _names = new string[reader.FieldCount];
            _types = new Type[reader.FieldCount];
            for (int i = 0; i < _names.Length; i++)
            {
                _names[i] = reader.GetName(i);
                _types[i] = reader.GetFieldType(i);
            }
        }

        public string TableName { get; }
        public bool SupportsCount => false;
        public bool SupportsSorting => false;
        public bool SupportsAdvancedSorting => false;
        public bool SupportsFiltering => false;
        /// <summary>
        /// Always 0; SupportsCount is false, so callers must enumerate Rows to learn the number.
        /// </summary>
        public int Count => 0;
        public ReadOnlyCollection<string> SortDescriptions => null;

        /// <summary>
        /// Each access builds a new row with the reader's columns and DBNull values, without moving
        /// the reader.
        /// </summary>
        public ITableRow SchemaRow => CreateRow(i => DBNull.Value);

        public IEnumerable<ITableRow> Rows
        {
            get
            {
                // No end condition: the loop ends only through yield break, once the cache is
                // exhausted and the reader has no more rows. Example: enumeration A has read rows
                // 0 to 2; enumeration B yields those three from the cache, then reads row 3 from
                // the reader and caches it, so A later finds it there.
                for (int index = 0; ; index++)
                {
                    ITableRow row;
                    lock (_lock)
                    {
                        if (index >= _rowsRead.Count)
                        {
                            // _endReached is checked first so that a finished or closed reader is
                            // not asked to Read again.
                            if (_endReached || !_reader.Read())
                            {
                                _endReached = true;
                                yield break;
                            }
                            // Values are read now, while the reader is positioned on this row and
                            // before any later Read moves it.
                            _rowsRead.Add(CreateRow(i => _reader.GetValue(i)));
                        }
                        row = _rowsRead[index];
                    }
                    // The yield happens outside the lock, so a slow consumer does not block other
                    // enumerations.
                    yield return row;
                }
            }
        }

        private ITableRow CreateRow(Func<int, object> value)
        {
            var columns = new List<ITableColumn>(_names.Length);
            for (int i = 0; i < _names.Length; i++)
                columns.Add(new TableColumn(_names[i], _types[i], value(i)));
            return new DataReaderRow(TableName, columns.AsReadOnly());
        }

        public void ApplySort(string sortDescription)
        {
            // An empty or null order is accepted and does nothing, so callers that reset sorting
            // do not fail.
            if (!string.IsNullOrEmpty(sortDescription))
                throw new ListLabelException("The rows of a data reader cannot be sorted.");
        }

        public void ApplyFilter(string filter)
        {
            if (!string.IsNullOrEmpty(filter))
                throw new ListLabelException("The rows of a data reader cannot be filtered.");
        }

        internal void CloseReader()
        {
            lock (_lock)
            {
                // The end is marked first, so enumerations that resume after closing stop at the
                // cached rows instead of reading the disposed reader.
                _endReached = true;
                _reader.Dispose();
            }
        }

        private sealed class DataReaderRow : ITableRow
        {
            public DataReaderRow(string tableName, ReadOnlyCollection<ITableColumn> columns)
            {
                TableName = tableName;
                Columns = columns;
            }

            public bool SupportsGetParentRow => false;
            public string TableName { get; }
            public ReadOnlyCollection<ITableColumn> Columns { get; }
            public ITable GetChildTable(ITableRelation relation) => null;
            public ITableRow GetParentRow(ITableRelation relation) => null;
        }
    }
}
