using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// Provides the data of a JSON document. Arrays are tables and their elements rows; the scalar members of
    /// an element are its columns (nested objects become "a.b" columns when <see cref="FlattenStructure"/> is
    /// on and they hold no arrays). An array or nested object inside an element is a child table, named after
    /// the member, with a relation from the element's table. A document that is an array, or an object with
    /// scalar members, is the table <see cref="RootTableName"/>; an object with only arrays and objects gives
    /// one table per member.
    /// </summary>
    public sealed class JsonDataProvider : DocumentDataProvider<JsonData>
    {
        private readonly JsonData _document;
        private string _rootTableName = "Root";
        private bool _flattenStructure = true;

        public JsonDataProvider(string json)
        {
            _document = JsonMapper.ToObject(json);
        }

        /// <summary>Reads the document from <paramref name="reader"/> and closes it.</summary>
        public JsonDataProvider(TextReader reader)
        {
            using (reader)
                _document = JsonMapper.ToObject(reader);
        }

        /// <summary>The name of the table the document itself forms ("Root" by default).</summary>
        public string RootTableName
        {
            get { return _rootTableName; }
            set { _rootTableName = value; Reset(); }
        }

        /// <summary>Whether nested objects without arrays become columns of their row (on by default).</summary>
        public bool FlattenStructure
        {
            get { return _flattenStructure; }
            set { _flattenStructure = value; Reset(); }
        }

        /// <summary>The column name of the value of an array element that is not an object.</summary>
        public string ArrayValueName { get; } = "Value";

        /// <summary>Whether <paramref name="data"/> is an object that becomes columns of its row: flattening is on and it holds no arrays at any depth.</summary>
        internal bool IsFlattable(JsonData data)
        {
            if (!FlattenStructure || data == null || !data.IsObject)
                return false;
            foreach (DictionaryEntry member in (IDictionary)data)
            {
                var value = (JsonData)member.Value;
                if (value == null)
                    continue;
                if (value.IsArray || (value.IsObject && !IsFlattable(value)))
                    return false;
            }
            return true;
        }

        /// <summary>Whether a member value forms a child table of its row.</summary>
        private bool IsTableMember(JsonData value)
        {
            return value != null && (value.IsArray || (value.IsObject && !IsFlattable(value)));
        }

        internal override void CollectTables()
        {
            if (_document.IsArray)
            {
                AddRows(RootTableName, RowsOf(_document));
            }
            else if (_document.IsObject)
            {
                bool rootHasColumns = false;
                foreach (DictionaryEntry member in (IDictionary)_document)
                {
                    if (!IsTableMember((JsonData)member.Value))
                        rootHasColumns = true;
                }

                if (rootHasColumns)
                {
                    AddRows(RootTableName, new[] { _document });
                }
                else
                {
                    foreach (DictionaryEntry member in (IDictionary)_document)
                        AddRows((string)member.Key, RowsOf((JsonData)member.Value));
                }
            }
            else
            {
                // a single value: one row with one column
                AddRows(RootTableName, new[] { _document });
            }
        }

        /// <summary>The rows an array or object member gives: the elements of an array (without nested arrays), or the object itself.</summary>
        private static IEnumerable<JsonData> RowsOf(JsonData data)
        {
            if (data == null)
                yield break;
            if (data.IsArray)
            {
                foreach (JsonData element in (IList)data)
                {
                    if (element == null || !element.IsArray)
                        yield return element;
                }
            }
            else
            {
                yield return data;
            }
        }

        internal override IEnumerable<KeyValuePair<string, IEnumerable<JsonData>>> ChildTablesOf(JsonData row)
        {
            if (row == null || !row.IsObject)
                yield break;
            foreach (DictionaryEntry member in (IDictionary)row)
            {
                var value = (JsonData)member.Value;
                if (IsTableMember(value))
                    yield return new KeyValuePair<string, IEnumerable<JsonData>>((string)member.Key, RowsOf(value));
            }
        }

        internal override ITable CreateTable(string tableName, List<JsonData> rows) => new JsonTable(tableName, rows, this);
    }

    /// <summary>A table of a JSON document: an array (or a single object) whose elements are rows.</summary>
    internal sealed class JsonTable : InMemoryTable
    {
        private readonly List<JsonData> _rows;
        private readonly JsonDataProvider _provider;

        /// <summary>The table a member of a row forms: the elements of an array, an object as single row, or none for null.</summary>
        public JsonTable(string tableName, JsonData data, JsonDataProvider provider)
            : base(tableName)
        {
            _provider = provider;
            _rows = new List<JsonData>();
            if (data == null)
                return;
            if (data.IsArray)
            {
                foreach (JsonData element in (IList)data)
                {
                    if (element == null || !element.IsArray)
                        _rows.Add(element);
                }
            }
            else
            {
                _rows.Add(data);
            }
        }

        public JsonTable(string tableName, List<JsonData> rows, JsonDataProvider provider)
            : base(tableName)
        {
            _rows = rows;
            _provider = provider;
        }

        protected override IEnumerable<ITableRow> GetRows()
        {
            foreach (JsonData row in _rows)
                yield return new JsonTableRow(row, TableName, _provider);
        }

        /// <summary>A row over an object with the first value of every member found in the rows.</summary>
        protected override ITableRow CreateSchemaRow()
        {
            var merged = new JsonData();
            merged.SetJsonType(LitJson.JsonType.Object);
            bool anyObject = false;
            foreach (JsonData row in _rows)
            {
                if (row == null || !row.IsObject)
                    continue;
                anyObject = true;
                foreach (DictionaryEntry member in (IDictionary)row)
                {
                    if (!((IDictionary)merged).Contains(member.Key))
                        merged[(string)member.Key] = (JsonData)member.Value;
                }
            }
            if (!anyObject && _rows.Count > 0)
                return new JsonTableRow(_rows[0] ?? merged, TableName, _provider);
            return new JsonTableRow(merged, TableName, _provider);
        }
    }
}
