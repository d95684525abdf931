using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// A table whose rows are in memory (JSON, XML, object providers): counted and sorted in memory; it
    /// has no filter syntax.
    /// </summary>
    internal abstract class InMemoryTable : ITable
    {
        private List<KeyValuePair<string, bool>> _sort = new List<KeyValuePair<string, bool>>();
        private ITableRow _schemaRow;

        protected InMemoryTable(string tableName)
        {
            TableName = tableName;
        }

        /// <summary>The rows in their original order.</summary>
        protected abstract IEnumerable<ITableRow> GetRows();

        /// <summary>A row with all columns the rows of the table have.</summary>
        protected abstract ITableRow CreateSchemaRow();

        public string TableName { get; }
        public bool SupportsCount => true;
        public bool SupportsSorting => true;
        public bool SupportsAdvancedSorting => false;
        public bool SupportsFiltering => false;
        public int Count => GetRows().Count();

        public IEnumerable<ITableRow> Rows => _sort.Count == 0 ? GetRows() : SortDescriptionHelper.SortRows(GetRows(), _sort);

        public ITableRow SchemaRow => _schemaRow ?? (_schemaRow = CreateSchemaRow());

        public ReadOnlyCollection<string> SortDescriptions => SortDescriptionHelper.BuildSortDescriptions(SchemaRow.Columns.Select(c => c.ColumnName));

        public void ApplySort(string sortDescription)
        {
            _sort = SortDescriptionHelper.Parse(sortDescription);
        }

        /// <summary>Only the empty filter is accepted: the rows of an in-memory table cannot be filtered.</summary>
        public void ApplyFilter(string filter)
        {
            if (!string.IsNullOrEmpty(filter))
                throw new ListLabelException("The table '" + TableName + "' does not support filtering.");
        }
    }
}
