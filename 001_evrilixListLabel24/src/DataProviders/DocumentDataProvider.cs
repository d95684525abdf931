using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// The provider over a tree-shaped document (JSON, XML): the nodes of one name form a table, and a
    /// table found inside a row of another gives the relation "Parent2Child" (without key columns: the
    /// nesting itself links the rows). The tables are collected on first access.
    /// </summary>
    public abstract class DocumentDataProvider<TRow> : IDataProvider
    {
        private List<ITable> _tables;
        private List<ITableRelation> _relations;
        private Dictionary<string, List<TRow>> _tableRows;
        private List<string> _tableOrder;

        internal DocumentDataProvider()
        {
        }

        /// <summary>Adds the top-level tables with <see cref="AddRows"/>.</summary>
        internal abstract void CollectTables();

        /// <summary>The child tables inside a row: their names and rows.</summary>
        internal abstract IEnumerable<KeyValuePair<string, IEnumerable<TRow>>> ChildTablesOf(TRow row);

        internal abstract ITable CreateTable(string tableName, List<TRow> rows);

        /// <summary>Makes the next access collect the tables anew.</summary>
        protected void Reset()
        {
            _tables = null;
        }

        private void Init()
        {
            if (_tables != null)
                return;
            _tableRows = new Dictionary<string, List<TRow>>();
            _relations = new List<ITableRelation>();
            _tableOrder = new List<string>();
            CollectTables();
            _tables = _tableOrder.Select(name => CreateTable(name, _tableRows[name])).ToList();
        }

        /// <summary>Adds rows to a table, and the tables inside them with their relations.</summary>
        internal void AddRows(string tableName, IEnumerable<TRow> rows)
        {
            List<TRow> list;
            if (!_tableRows.TryGetValue(tableName, out list))
            {
                list = new List<TRow>();
                _tableRows.Add(tableName, list);
                _tableOrder.Add(tableName);
            }

            foreach (TRow row in rows)
            {
                list.Add(row);
                foreach (var child in ChildTablesOf(row))
                {
                    string relationName = tableName + "2" + child.Key;
                    if (!_relations.Exists(r => r.RelationName == relationName))
                        _relations.Add(new ODataTableRelation(relationName, tableName, child.Key, string.Empty, string.Empty));
                    AddRows(child.Key, child.Value);
                }
            }
        }

        bool IDataProvider.SupportsAnyBaseTable => true;

        ReadOnlyCollection<ITable> IDataProvider.Tables
        {
            get { Init(); return _tables.AsReadOnly(); }
        }

        ReadOnlyCollection<ITableRelation> IDataProvider.Relations
        {
            get { Init(); return _relations.AsReadOnly(); }
        }

        ITable IDataProvider.GetTable(string tableName)
        {
            Init();
            List<TRow> rows;
            return _tableRows.TryGetValue(tableName, out rows) ? CreateTable(tableName, rows) : null;
        }

        ITableRelation IDataProvider.GetRelation(string relationName)
        {
            Init();
            return _relations.Find(r => r.RelationName == relationName);
        }
    }
}
