/*
 * Links the rows of a table in one data provider to the rows of a table in another, by comparing
 * the values of paired key columns. A derived class must call Init before any other member is
 * used. ResolveChildTable wraps the child table in a KeyFilteredTable, which yields only the
 * matching rows while it is enumerated. ResolveParentRow scans the parent table for the first row
 * whose key matches. Both paths read keys through GetKey, which keeps the column positions per
 * table name in a cache guarded by _cacheLock; InvalidateColumnsLayoutCache drops one table's
 * entry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// A relation whose parent and child tables may belong to different providers; it resolves child
    /// tables and parent rows itself by comparing the key values.
    /// </summary>
    public interface ICrossProviderTableRelation : ITableRelation
    {
        bool SupportsGetParentRow { get; }
        ITable ResolveChildTable(ITableRow parentRow);
        ITableRow ResolveParentRow(ITableRow childRow);

        /// <summary>Forgets what is cached about the columns of <paramref name="tableName"/>.</summary>
        void InvalidateColumnsLayoutCache(string tableName);

        /// <summary>Whether <paramref name="identifier"/> is reached through this relation as a 1:1 (parent) relation.</summary>
        bool Matches1to1Identifier(string identifier);
    }

    /// <summary>A provider that holds cross-provider relations.</summary>
    public interface ICrossRelationProvider
    {
        void NotifyTableUsedIdentifiersChanged(string tableName);
        bool IsCrossRelationIdentifier(string identifier);
    }

    /// <summary>
    /// A relation between a table of one provider and a table of another (or the same) provider. The
    /// child table of a parent row holds the rows of the child table whose key equals the parent's key;
    /// the parent row of a child row is the first parent row whose key equals the child's key.
    /// </summary>
    public class CrossProviderTableRelation : ICrossProviderTableRelation
    {
        private IDataProvider _parentProvider;
        private IDataProvider _childProvider;
        /// <summary>
        /// Key column names, split from the tab-separated column names; entry i of the parent array
        /// pairs with entry i of the child array.
        /// </summary>
        private string[] _parentColumns;
        private string[] _childColumns;
        /// <summary>
        /// Maps a table name to the positions of its key columns in a row's Columns, as GetKey last
        /// found them; every access goes through _cacheLock.
        /// </summary>
        private readonly Dictionary<string, int[]> _columnIndexCache = new Dictionary<string, int[]>();
        private readonly object _cacheLock = new object();

        /// <summary>A derived class sets the relation up with <see cref="Init"/>.</summary>
        protected CrossProviderTableRelation()
        {
        }

        /// <summary>
        /// Multi-column keys are tab-separated: "Id\tYear" against "OrderId\tOrderYear" gives two
        /// pairs, while "Id" against "A\tB" throws ListLabelInvalidRelationException.
        /// </summary>
        protected void Init(string relationName, IDataProvider parentProvider, string parentTableName, string parentColumnName, IDataProvider childProvider, string childTableName, string childColumnName, bool supportsGetParentRow)
        {
            RelationName = relationName;
            _parentProvider = parentProvider ?? throw new ArgumentNullException(nameof(parentProvider));
            _childProvider = childProvider ?? throw new ArgumentNullException(nameof(childProvider));
            ParentTableName = parentTableName;
            ParentColumnName = parentColumnName;
            ChildTableName = childTableName;
            ChildColumnName = childColumnName;
            SupportsGetParentRow = supportsGetParentRow;
            _parentColumns = parentColumnName.Split('\t');
            _childColumns = childColumnName.Split('\t');
            if (_parentColumns.Length != _childColumns.Length)
                throw new ListLabelInvalidRelationException(relationName);
        }

        public string RelationName { get; private set; }
        public string ParentColumnName { get; private set; }
        public string ChildColumnName { get; private set; }
        public string ParentTableName { get; private set; }
        public string ChildTableName { get; private set; }
        public bool SupportsGetParentRow { get; private set; }

        public ITable ResolveChildTable(ITableRow parentRow)
        {
            // The child table is not read here; the returned wrapper filters it lazily. A parent
            // whose key holds null or DBNull gets a table with no rows, because ValuesEqual never
            // matches those values.
            object[] key = GetKey(parentRow, ParentTableName, _parentColumns);
            ITable childTable = _childProvider.GetTable(ChildTableName);
            if (childTable == null)
                return null;
            return new KeyFilteredTable(this, childTable, key);
        }

        public ITableRow ResolveParentRow(ITableRow childRow)
        {
            object[] key = GetKey(childRow, ChildTableName, _childColumns);
            // A null or DBNull part can never match in ValuesEqual, so the scan of the parent
            // table is skipped.
            if (key.Any(v => v == null || v is DBNull))
                return null;

            ITable parentTable = _parentProvider.GetTable(ParentTableName);
            if (parentTable == null)
                return null;
            try
            {
                // A linear scan. Non-matching rows are disposed, and the matching row goes to the
                // caller undisposed. The finally block disposes the parent table even when a row
                // is returned.
                foreach (ITableRow row in parentTable.Rows)
                {
                    if (KeysEqual(GetKey(row, ParentTableName, _parentColumns), key))
                        return row;
                    (row as IDisposable)?.Dispose();
                }
                return null;
            }
            finally
            {
                (parentTable as IDisposable)?.Dispose();
            }
        }

        public void InvalidateColumnsLayoutCache(string tableName)
        {
            lock (_cacheLock)
                _columnIndexCache.Remove(tableName);
        }

        public bool Matches1to1Identifier(string identifier)
        {
            if (string.IsNullOrEmpty(identifier))
                return false;
            string prefix = (ChildTableName + "." + ChildColumnName + "@" + ParentTableName + "." + ParentColumnName).Replace('\t', '_') + ":";
            return identifier.StartsWith(prefix, StringComparison.Ordinal) || identifier.Contains(":" + prefix);
        }

        /// <summary>The values of the key columns of a row; the positions of the columns are cached per table.</summary>
        private object[] GetKey(ITableRow row, string tableName, string[] keyColumns)
        {
            ReadOnlyCollection<ITableColumn> columns = row.Columns;
            int[] indices;
            lock (_cacheLock)
            {
                // A cached entry is reused only when its positions still name the same columns in
                // this row. A table whose column order changed is searched again, not read at
                // stale positions.
                if (!_columnIndexCache.TryGetValue(tableName, out indices) || !IndicesMatch(indices, columns, keyColumns))
                {
                    indices = new int[keyColumns.Length];
                    for (int i = 0; i < keyColumns.Length; i++)
                    {
                        indices[i] = -1;
                        for (int c = 0; c < columns.Count; c++)
                        {
                            if (columns[c].ColumnName == keyColumns[i])
                            {
                                indices[i] = c;
                                break;
                            }
                        }
                        // A key column missing from the row makes the relation unusable for this
                        // table, so GetKey throws instead of returning a partial key.
                        if (indices[i] < 0)
                            throw new LL_BadDatabaseStructure_Exception(string.Format("The column '{0}' of relation '{1}' was not found in table '{2}'.", keyColumns[i], RelationName, tableName));
                    }
                    _columnIndexCache[tableName] = indices;
                }
            }

            // Only the positions are read under the lock; the values are copied from this row
            // outside it, through the local indices array.
            var key = new object[indices.Length];
            for (int i = 0; i < indices.Length; i++)
                key[i] = columns[indices[i]].Content;
            return key;
        }

        private static bool IndicesMatch(int[] indices, ReadOnlyCollection<ITableColumn> columns, string[] keyColumns)
        {
            for (int i = 0; i < indices.Length; i++)
            {
                // The bounds check guards against a cached entry from a row that had more columns.
                if (indices[i] >= columns.Count || columns[indices[i]].ColumnName != keyColumns[i])
                    return false;
            }
            return true;
        }

        private static bool KeysEqual(object[] a, object[] b)
        {
            // Both arrays come from GetKey with column arrays whose lengths Init made equal, so a
            // single length is enough.
            for (int i = 0; i < a.Length; i++)
            {
                if (!ValuesEqual(a[i], b[i]))
                    return false;
            }
            return true;
        }

        /// <summary>Compares key values across providers: numbers by value, everything else by its text.</summary>
        internal static bool ValuesEqual(object a, object b)
        {
            // Null and DBNull match nothing, not even each other, so rows with empty keys are
            // never linked.
            if (a == null || a is DBNull || b == null || b is DBNull)
                return false;
            // When Equals fails, values of different types can still match. Two values that
            // SortDescriptionHelper.IsNumber accepts compare as decimals, so an int 5 equals a
            // long 5L; any other pair compares by ordinal invariant-culture text.
            if (a.Equals(b))
                return true;
            if (SortDescriptionHelper.IsNumber(a) && SortDescriptionHelper.IsNumber(b))
                return Convert.ToDecimal(a) == Convert.ToDecimal(b);
            return string.Equals(Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture), Convert.ToString(b, System.Globalization.CultureInfo.InvariantCulture), StringComparison.Ordinal);
        }


        /// <summary>The rows of a child table whose key equals a parent key.</summary>
        private sealed class KeyFilteredTable : ITable, IDisposable
        {
            private readonly CrossProviderTableRelation _relation;
            private readonly ITable _table;
            private readonly object[] _key;

            public KeyFilteredTable(CrossProviderTableRelation relation, ITable table, object[] key)
            {
                _relation = relation;
                _table = table;
                _key = key;
            }

            /// <summary>
            /// The number of matching rows is unknown without a full scan, so counting is reported
            /// as unsupported and Count is 0.
            /// </summary>
            public bool SupportsCount => false;
            public bool SupportsSorting => _table.SupportsSorting;
            public bool SupportsAdvancedSorting => _table.SupportsAdvancedSorting;
            public bool SupportsFiltering => _table.SupportsFiltering;
            public int Count => 0;
            public string TableName => _table.TableName;
            public ReadOnlyCollection<string> SortDescriptions => _table.SortDescriptions;
            public ITableRow SchemaRow => _table.SchemaRow;

            public IEnumerable<ITableRow> Rows
            {
                get
                {
                    // Each enumeration scans the whole child table again. Rows that do not match
                    // are disposed, and matching rows pass to the caller, who then owns them.
                    foreach (ITableRow row in _table.Rows)
                    {
                        if (KeysEqual(_relation.GetKey(row, _relation.ChildTableName, _relation._childColumns), _key))
                            yield return row;
                        else
                            (row as IDisposable)?.Dispose();
                    }
                }
            }

            public void ApplySort(string sortDescription) => _table.ApplySort(sortDescription);
            public void ApplyFilter(string filter) => _table.ApplyFilter(filter);

            /// <summary>
            /// The wrapper owns the child table that ResolveChildTable obtained from the child
            /// provider, so disposing the wrapper disposes that table.
            /// </summary>
            public void Dispose()
            {
                (_table as IDisposable)?.Dispose();
            }
        }
    }
}
