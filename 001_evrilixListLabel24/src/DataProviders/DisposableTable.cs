using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// Wraps a table obtained from a provider so that it can be used in a using block: disposing the
    /// wrapper disposes the table when the table is disposable.
    /// </summary>
    internal sealed class DisposableTable : IDisposable
    {
        private DisposableTable(ITable table)
        {
            Table = table;
        }

        /// <summary>A wrapper for <paramref name="table"/>, or null when the table is null.</summary>
        public static DisposableTable GetDisposableTable(ITable table)
        {
            return table == null ? null : new DisposableTable(table);
        }

        /// <summary>Disposes the wrapper, if any, and sets the reference to null.</summary>
        public static void TryDispose(ref DisposableTable table)
        {
            if (table != null)
            {
                table.Dispose();
                table = null;
            }
        }

        public ITable Table { get; private set; }

        public string TableName => Table.TableName;
        public IEnumerable<ITableRow> Rows => Table.Rows;
        public int Count => Table.Count;
        public bool SupportsCount => Table.SupportsCount;
        public bool SupportsFiltering => Table.SupportsFiltering;
        public ITableRow SchemaRow => Table.SchemaRow;

        public void ApplyFilter(string filter) => Table.ApplyFilter(filter);
        public void ApplySort(string sortDescription) => Table.ApplySort(sortDescription);

        public void Dispose()
        {
            (Table as IDisposable)?.Dispose();
        }
    }

    /// <summary>
    /// Wraps a row obtained from a table; disposing the wrapper disposes the row when the row is disposable.
    /// </summary>
    internal sealed class DisposableTableRow : ITableRow, IDisposable
    {
        private readonly ITableRow _row;

        public DisposableTableRow(ITableRow row)
        {
            _row = row;
        }

        public bool SupportsGetParentRow => _row.SupportsGetParentRow;
        public string TableName => _row.TableName;
        public ReadOnlyCollection<ITableColumn> Columns => _row.Columns;
        public ITable GetChildTable(ITableRelation relation) => _row.GetChildTable(relation);
        public ITableRow GetParentRow(ITableRelation relation) => _row.GetParentRow(relation);

        public void Dispose()
        {
            (_row as IDisposable)?.Dispose();
        }
    }

    /// <summary>
    /// A row with the columns of a schema row and no values (DBNull), standing in for a parent row that
    /// does not exist.
    /// </summary>
    internal sealed class NullTableRow : ITableRow
    {
        private readonly ReadOnlyCollection<ITableColumn> _columns;

        public NullTableRow(ITableRow schemaRow)
        {
            TableName = schemaRow.TableName;
            var columns = new List<ITableColumn>();
            foreach (ITableColumn column in schemaRow.Columns)
                columns.Add(new NullColumn(column));
            _columns = columns.AsReadOnly();
        }

        public bool SupportsGetParentRow => false;
        public string TableName { get; }
        public ReadOnlyCollection<ITableColumn> Columns => _columns;

        /// <summary>A missing row has no children.</summary>
        public ITable GetChildTable(ITableRelation relation) => null;

        public ITableRow GetParentRow(ITableRelation relation) => null;

        private sealed class NullColumn : ITableColumn
        {
            public NullColumn(ITableColumn schemaColumn)
            {
                ColumnName = schemaColumn.ColumnName;
                DataType = schemaColumn.DataType;
                FieldType = schemaColumn.FieldType;
            }

            public string ColumnName { get; }
            public Type DataType { get; }
            public object Content => DBNull.Value;
            public LlFieldType FieldType { get; }
        }
    }
}
