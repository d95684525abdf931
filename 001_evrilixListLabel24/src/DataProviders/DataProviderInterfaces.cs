using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// A source of data for printing and designing: a set of tables and the relations between them.
    /// </summary>
    public interface IDataProvider
    {
        /// <summary>The tables of the provider (master instances).</summary>
        ReadOnlyCollection<ITable> Tables { get; }

        /// <summary>The relations between the tables; may be null when the provider has none.</summary>
        ReadOnlyCollection<ITableRelation> Relations { get; }

        /// <summary>A table to read from, by name; null for an unknown name.</summary>
        ITable GetTable(string tableName);

        /// <summary>A relation by name; null for an unknown name.</summary>
        ITableRelation GetRelation(string relationName);

        /// <summary>Whether every table of the provider may be used as the base table of a report.</summary>
        bool SupportsAnyBaseTable { get; }
    }

    /// <summary>
    /// A table of a data provider: its rows and what it supports (count, sorting, filtering).
    /// </summary>
    public interface ITable
    {
        bool SupportsCount { get; }
        bool SupportsSorting { get; }
        bool SupportsAdvancedSorting { get; }
        bool SupportsFiltering { get; }

        /// <summary>The number of rows; meaningful only when <see cref="SupportsCount"/> is true.</summary>
        int Count { get; }

        string TableName { get; }

        IEnumerable<ITableRow> Rows { get; }

        /// <summary>The sort orders <see cref="ApplySort"/> accepts.</summary>
        ReadOnlyCollection<string> SortDescriptions { get; }

        /// <summary>A row that describes the columns (names and types) without holding data.</summary>
        ITableRow SchemaRow { get; }

        void ApplySort(string sortDescription);

        /// <summary>Restricts the rows; an empty filter removes the restriction.</summary>
        void ApplyFilter(string filter);
    }

    /// <summary>A row of a table.</summary>
    public interface ITableRow
    {
        bool SupportsGetParentRow { get; }
        string TableName { get; }
        ReadOnlyCollection<ITableColumn> Columns { get; }

        /// <summary>The rows of the child table that belong to this row through <paramref name="relation"/>.</summary>
        ITable GetChildTable(ITableRelation relation);

        /// <summary>The parent row of this row through <paramref name="relation"/>; null when there is none.</summary>
        ITableRow GetParentRow(ITableRelation relation);
    }

    /// <summary>A value of a row.</summary>
    public interface ITableColumn
    {
        string ColumnName { get; }
        Type DataType { get; }
        object Content { get; }

        /// <summary>The engine's type; Unknown lets the type follow <see cref="DataType"/>.</summary>
        LlFieldType FieldType { get; }
    }

    /// <summary>
    /// A relation from a parent table to a child table. Multi-column keys list the columns separated by tabs.
    /// </summary>
    public interface ITableRelation
    {
        string RelationName { get; }
        string ParentColumnName { get; }
        string ChildColumnName { get; }
        string ParentTableName { get; }
        string ChildTableName { get; }
    }

    /// <summary>The physical names and schemas of the two tables of a relation.</summary>
    public interface ISchemaProvider
    {
        string ParentTableSchema { get; }
        string ChildTableSchema { get; }
        string PhysicalParentTableName { get; }
        string PhysicalChildTableName { get; }
    }

    /// <summary>A provider that names the tables the designer may offer as base tables.</summary>
    public interface ISupplyBaseTables
    {
        ReadOnlyCollection<string> GetBaseTableList();
    }

    /// <summary>A provider or table that can restrict the columns it reads to the identifiers a project uses.</summary>
    public interface ICanHandleUsedIdentifiers
    {
        void SetUsedIdentifiers(ReadOnlyCollection<string> identifiers);
    }

    /// <summary>A provider that writes to a logger.</summary>
    public interface ISupportsLogger
    {
        /// <summary>Sets the logger; an existing one is replaced only with <paramref name="overrideExisting"/>.</summary>
        void SetLogger(ILlLogger logger, bool overrideExisting);
    }

    /// <summary>A table whose data may change and must be read again.</summary>
    public interface IVolatileTable
    {
        bool NeedsRefresh { get; set; }
    }
}
