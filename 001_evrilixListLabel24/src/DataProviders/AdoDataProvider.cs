/*
 * Exposes ADO.NET data to the engine as tables, relations and rows. Each constructor registers one
 * DataView per table, keyed by table name, and relations come only from a DataSet. Every table
 * handed out is an AdoTable with a DataView of its own, so its sorting and filtering start from
 * the registered view's settings and never change that view. Rows become AdoRow objects, which ask
 * the provider to resolve a relation and then build an AdoChildTable from the child rows or an
 * AdoRow for the parent row.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// Provides the data of a <see cref="DataSet"/> (all its tables and relations), of a single
    /// <see cref="DataTable"/>, or of a <see cref="DataView"/> (its table, filtered and sorted as the view is).
    /// Tables filter with the <see cref="DataView.RowFilter"/> syntax; a relation with several key columns
    /// names them separated by tabs.
    /// </summary>
    public sealed class AdoDataProvider : IDataProvider
    {
        /// <summary>
        /// One AdoTable per registered view, listed by Tables; GetTable builds a fresh AdoTable
        /// from _views.
        /// </summary>
        private readonly List<ITable> _tables = new List<ITable>();
        private readonly List<ITableRelation> _relations = new List<ITableRelation>();
        /// <summary>
        /// Keyed by DataTable.TableName, which is also how the engine names the table.
        /// </summary>
        private readonly Dictionary<string, DataView> _views = new Dictionary<string, DataView>();

        public AdoDataProvider(DataSet dataSet)
        {
            if (dataSet == null)
                throw new ArgumentNullException(nameof(dataSet));
            // The DefaultView's current RowFilter and Sort become the base filter and sort of the
            // table.
            foreach (DataTable table in dataSet.Tables)
                AddView(table.DefaultView);
            // Only this constructor fills the relations; the DataTable and DataView constructors
            // leave the list empty, so GetRelation returns null for them.
            foreach (DataRelation relation in dataSet.Relations)
                _relations.Add(new AdoRelation(relation));
        }

        public AdoDataProvider(DataTable dataTable)
        {
            if (dataTable == null)
                throw new ArgumentNullException(nameof(dataTable));
            AddView(dataTable.DefaultView);
        }

        public AdoDataProvider(DataView dataView)
        {
            if (dataView == null)
                throw new ArgumentNullException(nameof(dataView));
            AddView(dataView);
        }

        private void AddView(DataView view)
        {
            // A second view with the same table name throws rather than silently replacing the
            // first entry.
            if (_views.ContainsKey(view.Table.TableName))
                throw new ListLabelIdenticalTableNamesException(view.Table.TableName);
            _views.Add(view.Table.TableName, view);
            _tables.Add(new AdoTable(view, this));
        }

        /// <summary>
        /// Resolves the relation to a DataRelation for AdoRow. An AdoRelation carries it directly.
        /// Any other ITableRelation, for example one from another provider in a
        /// DataProviderCollection, is looked up by name in the table's DataSet. The result is null
        /// when the table belongs to no DataSet or the DataSet has no relation of that name.
        /// </summary>
        internal DataRelation FindDataRelation(ITableRelation relation, DataTable table)
        {
            var adoRelation = relation as AdoRelation;
            if (adoRelation != null)
                return adoRelation.DataRelation;
            DataSet dataSet = table.DataSet;
            return dataSet != null && dataSet.Relations.Contains(relation.RelationName) ? dataSet.Relations[relation.RelationName] : null;
        }

        bool IDataProvider.SupportsAnyBaseTable => true;

        ReadOnlyCollection<ITable> IDataProvider.Tables => _tables.AsReadOnly();

        ReadOnlyCollection<ITableRelation> IDataProvider.Relations => _relations.AsReadOnly();

        /// <summary>A new table instance, filtered and sorted like the provider's view, that can be filtered and sorted on its own.</summary>
        ITable IDataProvider.GetTable(string tableName)
        {
            DataView view;
            // An unknown name gives null. Every call builds a new AdoTable, so a filter or sort
            // applied to one instance does not affect another.
            return _views.TryGetValue(tableName, out view) ? new AdoTable(view, this) : null;
        }

        ITableRelation IDataProvider.GetRelation(string relationName)
        {
            // First relation whose name matches exactly (ordinal comparison).
            return _relations.Find(r => r.RelationName == relationName);
        }
    }

    /// <summary>A <see cref="DataRelation"/> as relation; several key columns are separated by tabs.</summary>
    internal sealed class AdoRelation : ITableRelation
    {
        public AdoRelation(DataRelation relation)
        {
            DataRelation = relation;
        }

        public DataRelation DataRelation { get; }
        public string RelationName => DataRelation.RelationName;
        public string ParentTableName => DataRelation.ParentTable.TableName;
        public string ChildTableName => DataRelation.ChildTable.TableName;
        /// <summary>
        /// Key columns are joined with tabs; for example, key columns OrderId and Line give
        /// "OrderId\tLine".
        /// </summary>
        public string ParentColumnName => string.Join("\t", DataRelation.ParentColumns.Select(c => c.ColumnName));
        public string ChildColumnName => string.Join("\t", DataRelation.ChildColumns.Select(c => c.ColumnName));
    }

    /// <summary>A data table seen through a view of its own that starts with the filter and sort of the provider's view.</summary>
    internal sealed class AdoTable : ITable
    {
        private readonly DataView _view;
        private readonly string _baseFilter;
        private readonly string _baseSort;
        private readonly AdoDataProvider _provider;
        private string _filter;

        public AdoTable(DataView baseView, AdoDataProvider provider)
        {
            _provider = provider;
            // The base filter and sort are kept so that ApplySort and ApplyFilter can fall back to
            // them when they are cleared.
            _baseFilter = baseView.RowFilter;
            _baseSort = baseView.Sort;
            // A separate view over the same DataTable, also copying the RowStateFilter, so changes
            // here leave the provider's view untouched.
            _view = new DataView(baseView.Table, _baseFilter, _baseSort, baseView.RowStateFilter);
        }

        public string TableName => _view.Table.TableName;
        public bool SupportsCount => true;
        public bool SupportsSorting => true;
        public bool SupportsAdvancedSorting => false;
        public bool SupportsFiltering => true;
        /// <summary>
        /// Counts rows through the current filter.
        /// </summary>
        public int Count => _view.Count;

        public IEnumerable<ITableRow> Rows
        {
            get
            {
                // a copy, so that a change of the view while printing does not break the enumeration
                DataRow[] rows = _view.Cast<DataRowView>().Select(v => v.Row).ToArray();
                // The snapshot is taken when enumeration starts, because the iterator is lazy, not
                // when Rows is read.
                foreach (DataRow row in rows)
                    yield return new AdoRow(row, _provider);
            }
        }

        public ReadOnlyCollection<string> SortDescriptions => SortDescriptionHelper.BuildSortDescriptions(_view.Table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));

        /// <summary>
        /// A row without values that carries only the column names and types.
        /// </summary>
        public ITableRow SchemaRow => new AdoRow(_view.Table, _provider);

        public void ApplySort(string sortDescription)
        {
            var parts = new List<string>();
            foreach (var item in SortDescriptionHelper.Parse(sortDescription))
            {
                // Names that are not columns of the table are dropped without an error.
                if (_view.Table.Columns.Contains(item.Key))
                    parts.Add("[" + item.Key.Replace("]", "\\]") + "]" + (item.Value ? " DESC" : " ASC"));
            }
            // When no part survives, the sort returns to the base sort.
            _view.Sort = parts.Count == 0 ? _baseSort : string.Join(", ", parts);
        }

        /// <summary>A <see cref="DataView.RowFilter"/> expression, combined with the provider view's filter; empty removes it.</summary>
        public void ApplyFilter(string filter)
        {
            // Null and empty both clear the filter. A new filter replaces the previous one;
            // filters do not accumulate.
            _filter = string.IsNullOrEmpty(filter) ? null : filter;
            if (_filter == null)
                _view.RowFilter = _baseFilter;
            else if (string.IsNullOrEmpty(_baseFilter))
                _view.RowFilter = _filter;
            else
                _view.RowFilter = "(" + _baseFilter + ") AND (" + _filter + ")";
        }
    }

    /// <summary>The child rows of a row as table.</summary>
    internal sealed class AdoChildTable : InMemoryTable
    {
        private readonly DataTable _table;
        private readonly DataRow[] _rows;
        private readonly AdoDataProvider _provider;

        /// <summary>
        /// The child rows are fixed when the table is built and are not re-queried, so Count and
        /// Rows reflect that moment.
        /// </summary>
        public AdoChildTable(DataTable table, DataRow[] rows, AdoDataProvider provider)
            : base(table.TableName)
        {
            _table = table;
            _rows = rows;
            _provider = provider;
        }

        protected override IEnumerable<ITableRow> GetRows() => _rows.Select(r => (ITableRow)new AdoRow(r, _provider));

        protected override ITableRow CreateSchemaRow() => new AdoRow(_table, _provider);
    }

    /// <summary>A data row; its columns carry the values and the .NET types of the table's columns.</summary>
    internal sealed class AdoRow : ITableRow
    {
        private readonly DataRow _row;
        private readonly DataTable _table;
        private readonly AdoDataProvider _provider;

        /// <summary>
        /// Table is taken from the row itself, so a child row's AdoRow reports the child table's
        /// name and columns.
        /// </summary>
        public AdoRow(DataRow row, AdoDataProvider provider)
        {
            _row = row;
            _table = row.Table;
            _provider = provider;
        }

        /// <summary>The schema row of a table: its columns without values.</summary>
        public AdoRow(DataTable table, AdoDataProvider provider)
        {
            // _row stays null, which marks a schema row: values read as DBNull and relation
            // navigation returns null.
            _table = table;
            _provider = provider;
        }

        public bool SupportsGetParentRow => _row != null;
        public string TableName => _table.TableName;

        public ReadOnlyCollection<ITableColumn> Columns
        {
            get
            {
                // A new list on every access; values are read from the row at that moment.
                var columns = new List<ITableColumn>(_table.Columns.Count);
                foreach (DataColumn column in _table.Columns)
                    columns.Add(new TableColumn(column.ColumnName, column.DataType, _row == null ? DBNull.Value : _row[column]));
                return columns.AsReadOnly();
            }
        }

        public ITable GetChildTable(ITableRelation relation)
        {
            // The lookup runs before the null check, but a schema row still returns null.
            DataRelation dataRelation = _provider.FindDataRelation(relation, _table);
            if (_row == null || dataRelation == null)
                return null;
            // Child rows come from DataRow.GetChildRows and are wrapped with the relation's child
            // table as the schema.
            return new AdoChildTable(dataRelation.ChildTable, _row.GetChildRows(dataRelation), _provider);
        }

        public ITableRow GetParentRow(ITableRelation relation)
        {
            DataRelation dataRelation = _provider.FindDataRelation(relation, _table);
            if (_row == null || dataRelation == null)
                return null;
            DataRow parent = _row.GetParentRow(dataRelation);
            // A row without a matching parent gives null rather than an empty row.
            return parent == null ? null : new AdoRow(parent, _provider);
        }
    }
}
