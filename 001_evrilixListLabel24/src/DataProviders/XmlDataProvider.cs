using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// Provides the data of an XML document. Elements are rows; their attributes are columns. A child element
    /// is a column when it holds only text (<see cref="FlattenNodesWithNoAttributes"/>) or, flattened into
    /// "child.column" columns, when it holds no repeated elements (<see cref="FlattenStructure"/>); a child that
    /// occurs more than once in any element of its parent's name, and any other child, forms with the child
    /// elements of its name a child table with a relation from the parent's table.
    /// Text directly inside an element with attributes or children is the column "Text", that of a text-only
    /// row the column "Value". The document element is a table if it has columns; otherwise its child tables
    /// are the top-level tables.
    /// </summary>
    public sealed class XmlDataProvider : DocumentDataProvider<XmlElement>
    {
        private readonly XmlDocument _document;
        private bool _flattenStructure;
        private bool _flattenNodesWithNoAttributes;
        private HashSet<string> _repeated;

        public XmlDataProvider(XmlDocument document)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
        }

        /// <summary>Whether child elements that occur once and hold no repeated elements become columns of their row.</summary>
        public bool FlattenStructure
        {
            get { return _flattenStructure; }
            set { _flattenStructure = value; Reset(); }
        }

        /// <summary>Whether child elements with text only (no attributes, no children) become columns of their row.</summary>
        public bool FlattenNodesWithNoAttributes
        {
            get { return _flattenNodesWithNoAttributes; }
            set { _flattenNodesWithNoAttributes = value; Reset(); }
        }

        private static IEnumerable<XmlElement> ChildElements(XmlElement element) => element.ChildNodes.OfType<XmlElement>();

        private static bool IsTextOnly(XmlElement element) => element.Attributes.Count == 0 && !ChildElements(element).Any();

        private static string DirectText(XmlElement element)
        {
            string text = string.Concat(element.ChildNodes.OfType<XmlNode>().Where(n => n is XmlText || n is XmlCDataSection).Select(n => n.Value)).Trim();
            return text.Length == 0 ? null : text;
        }

        /// <summary>Whether elements of this name occur more than once in some element of its parent's name, so that all of them form child tables.</summary>
        private bool IsRepeated(XmlElement child)
        {
            if (_repeated == null)
            {
                _repeated = new HashSet<string>();
                foreach (XmlElement element in _document.GetElementsByTagName("*"))
                {
                    foreach (var group in ChildElements(element).GroupBy(e => e.LocalName))
                    {
                        if (group.Count() > 1)
                            _repeated.Add(element.LocalName + "/" + group.Key);
                    }
                }
            }
            return _repeated.Contains(child.ParentNode.LocalName + "/" + child.LocalName);
        }

        /// <summary>Whether a child element becomes columns of its parent's row rather than a child table.</summary>
        internal bool IsColumnElement(XmlElement child)
        {
            if (IsRepeated(child))
                return false;
            if (IsTextOnly(child))
                return FlattenNodesWithNoAttributes;
            return FlattenStructure && IsFlattable(child);
        }

        private bool IsFlattable(XmlElement element)
        {
            foreach (var group in ChildElements(element).GroupBy(e => e.LocalName))
            {
                if (!IsColumnElement(group.First()))
                    return false;
            }
            return true;
        }

        /// <summary>The columns of a row element, in document order.</summary>
        internal List<ITableColumn> GetColumns(XmlElement element, string prefix, bool isRow)
        {
            var columns = new List<ITableColumn>();
            foreach (XmlAttribute attribute in element.Attributes)
            {
                if (attribute.Prefix == "xmlns" || attribute.Name == "xmlns")
                    continue;
                columns.Add(new TableColumn(prefix + attribute.LocalName, typeof(string), attribute.Value));
            }

            string text = DirectText(element);
            var children = ChildElements(element).ToList();
            if (text != null)
            {
                if (isRow && columns.Count == 0 && children.Count == 0)
                    columns.Add(new TableColumn(prefix + "Value", typeof(string), text));
                else
                    columns.Add(new TableColumn(prefix + "Text", typeof(string), text));
            }

            foreach (var group in children.GroupBy(e => e.LocalName))
            {
                XmlElement child = group.First();
                if (!IsColumnElement(child))
                    continue;
                if (IsTextOnly(child))
                    columns.Add(new TableColumn(prefix + child.LocalName, typeof(string), child.InnerText));
                else
                    columns.AddRange(GetColumns(child, prefix + child.LocalName + ".", false));
            }
            return columns;
        }

        /// <summary>The child elements of a row element that form child tables, grouped by name.</summary>
        internal IEnumerable<IGrouping<string, XmlElement>> GetChildTables(XmlElement element)
        {
            foreach (var group in ChildElements(element).GroupBy(e => e.LocalName))
            {
                if (!IsColumnElement(group.First()))
                    yield return group;
            }
        }

        internal override void CollectTables()
        {
            XmlElement root = _document.DocumentElement;
            if (root == null)
                return;
            if (GetColumns(root, string.Empty, true).Count > 0)
            {
                AddRows(root.LocalName, new[] { root });
            }
            else
            {
                foreach (var group in GetChildTables(root))
                    AddRows(group.Key, group);
            }
        }

        internal override IEnumerable<KeyValuePair<string, IEnumerable<XmlElement>>> ChildTablesOf(XmlElement row)
        {
            return GetChildTables(row).Select(group => new KeyValuePair<string, IEnumerable<XmlElement>>(group.Key, group));
        }

        internal override ITable CreateTable(string tableName, List<XmlElement> rows) => new XmlTable(tableName, rows, this);
    }

    /// <summary>A table of an XML document: elements of one name.</summary>
    internal sealed class XmlTable : InMemoryTable
    {
        private readonly List<XmlElement> _rows;
        private readonly XmlDataProvider _provider;
        private readonly ITableRow _schemaRow;

        /// <param name="schemaRow">The schema of the whole table when <paramref name="rows"/> are only some of its rows, or null.</param>
        public XmlTable(string tableName, List<XmlElement> rows, XmlDataProvider provider, ITableRow schemaRow = null)
            : base(tableName)
        {
            _rows = rows;
            _provider = provider;
            _schemaRow = schemaRow;
        }

        /// <summary>Each row with every column of the table: one an element lacks is DBNull, so no value carries over from the row before.</summary>
        protected override IEnumerable<ITableRow> GetRows()
        {
            var schema = SchemaRow.Columns;
            foreach (XmlElement row in _rows)
            {
                var own = _provider.GetColumns(row, string.Empty, true);
                yield return new XmlTableRow(row, TableName, _provider, schema.Select(s => own.Find(c => c.ColumnName == s.ColumnName) ?? s).ToList());
            }
        }

        /// <summary>A row with every column found in any row, without values.</summary>
        protected override ITableRow CreateSchemaRow()
        {
            if (_schemaRow != null)
                return _schemaRow;
            var columns = new List<ITableColumn>();
            var names = new HashSet<string>();
            foreach (XmlElement row in _rows)
            {
                foreach (ITableColumn column in _provider.GetColumns(row, string.Empty, true))
                {
                    if (names.Add(column.ColumnName))
                        columns.Add(new TableColumn(column.ColumnName, column.DataType, DBNull.Value));
                }
            }
            return new XmlTableRow(null, TableName, _provider, columns);
        }
    }

    /// <summary>A row of an XML table: one element.</summary>
    internal sealed class XmlTableRow : ITableRow
    {
        private readonly XmlElement _element;
        private readonly XmlDataProvider _provider;
        private ReadOnlyCollection<ITableColumn> _columns;

        public XmlTableRow(XmlElement element, string tableName, XmlDataProvider provider, List<ITableColumn> columns = null)
        {
            _element = element;
            TableName = tableName;
            _provider = provider;
            _columns = columns?.AsReadOnly();
        }

        public bool SupportsGetParentRow => false;
        public string TableName { get; }

        public ReadOnlyCollection<ITableColumn> Columns => _columns ?? (_columns = _provider.GetColumns(_element, string.Empty, true).AsReadOnly());

        /// <summary>The child elements named after the relation's child table, with the columns of the whole table.</summary>
        public ITable GetChildTable(ITableRelation relation)
        {
            if (_element == null)
                return null;
            var rows = _provider.GetChildTables(_element).Where(g => g.Key == relation.ChildTableName).SelectMany(g => g).ToList();
            ITable table = ((IDataProvider)_provider).Tables.FirstOrDefault(t => t.TableName == relation.ChildTableName);
            return new XmlTable(relation.ChildTableName, rows, _provider, table?.SchemaRow);
        }

        public ITableRow GetParentRow(ITableRelation relation)
        {
            throw new NotSupportedException();
        }
    }
}
