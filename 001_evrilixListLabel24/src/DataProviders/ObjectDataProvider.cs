using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Reflection;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// Provides the data of an enumeration of objects. The objects are the rows of the root table, named after
    /// their type; their public readable properties of simple types (numbers, text, dates, booleans, enums,
    /// Guid, byte arrays, images, and the nullable forms) are the columns. A property that is an enumeration
    /// (but not a string) is a child table named after the property, with a relation from its owner's table;
    /// the elements of such a table are read the same way, recursively. Elements of a simple type give one
    /// column named "Value".
    /// </summary>
    public sealed class ObjectDataProvider : IDataProvider
    {
        private readonly IEnumerable _data;
        private readonly Dictionary<string, ObjectTableInfo> _tableInfos = new Dictionary<string, ObjectTableInfo>();
        private readonly List<string> _tableOrder = new List<string>();
        private readonly List<ITableRelation> _relations = new List<ITableRelation>();
        private readonly string _rootTableName;

        public ObjectDataProvider(IEnumerable data)
        {
            _data = data ?? throw new ArgumentNullException(nameof(data));
            Type elementType = GetElementType(data.GetType(), data);
            _rootTableName = elementType.Name;
            AddTable(_rootTableName, elementType);
        }

        /// <summary>The element type of an enumeration: its IEnumerable&lt;T&gt; argument, else the type of its first element.</summary>
        private static Type GetElementType(Type enumerableType, IEnumerable instance)
        {
            Type generic = enumerableType.IsGenericType && enumerableType.GetGenericTypeDefinition() == typeof(IEnumerable<>)
                ? enumerableType
                : enumerableType.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            Type elementType = generic?.GetGenericArguments()[0];
            if ((elementType == null || elementType == typeof(object)) && instance != null)
            {
                foreach (object item in instance)
                {
                    if (item != null)
                        return item.GetType();
                }
            }
            return elementType ?? typeof(object);
        }

        internal static bool IsSimpleType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(byte[])
                || typeof(Image).IsAssignableFrom(type);
        }

        private static bool IsChildTableProperty(PropertyInfo property)
        {
            return property.PropertyType != typeof(string) && property.PropertyType != typeof(byte[]) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType);
        }

        /// <summary>Registers a table for a type and, recursively, the tables of its enumerable properties.</summary>
        private void AddTable(string tableName, Type elementType)
        {
            var info = new ObjectTableInfo(tableName, elementType);
            _tableInfos.Add(tableName, info);
            _tableOrder.Add(tableName);
            if (info.IsSimple)
                return;

            foreach (PropertyInfo property in elementType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0)
                    continue;
                if (IsSimpleType(property.PropertyType))
                {
                    info.Columns.Add(property);
                }
                else if (IsChildTableProperty(property))
                {
                    info.ChildTables.Add(property);
                    string relationName = tableName + "2" + property.Name;
                    _relations.Add(new ODataTableRelation(relationName, tableName, property.Name, string.Empty, string.Empty));
                    if (!_tableInfos.ContainsKey(property.Name))
                        AddTable(property.Name, GetElementType(property.PropertyType, null));
                }
            }
        }

        internal ObjectTableInfo GetTableInfo(string tableName)
        {
            ObjectTableInfo info;
            return _tableInfos.TryGetValue(tableName, out info) ? info : null;
        }

        /// <summary>All objects that are rows of a table: the root objects, or the elements of the named property of all rows of the parent tables.</summary>
        private IEnumerable<object> CollectRows(string tableName)
        {
            var result = new List<object>();
            var visited = new HashSet<object>(ReferenceComparer.Instance);
            Collect(_rootTableName, _data.Cast<object>(), tableName, result, visited);
            return result;
        }

        private void Collect(string currentTable, IEnumerable<object> rows, string wantedTable, List<object> result, HashSet<object> visited)
        {
            ObjectTableInfo info = _tableInfos[currentTable];
            foreach (object row in rows)
            {
                if (currentTable == wantedTable)
                    result.Add(row);
                if (row == null || info.IsSimple || (!row.GetType().IsValueType && !visited.Add(row)))
                    continue;
                foreach (PropertyInfo property in info.ChildTables)
                {
                    var children = property.GetValue(row, null) as IEnumerable;
                    if (children != null)
                        Collect(property.Name, children.Cast<object>(), wantedTable, result, visited);
                }
            }
        }

        bool IDataProvider.SupportsAnyBaseTable => true;

        ReadOnlyCollection<ITable> IDataProvider.Tables => _tableOrder.Select(name => (ITable)new ObjectTable(name, () => CollectRows(name), this)).ToList().AsReadOnly();

        ReadOnlyCollection<ITableRelation> IDataProvider.Relations => _relations.AsReadOnly();

        ITable IDataProvider.GetTable(string tableName)
        {
            if (!_tableInfos.ContainsKey(tableName))
                return null;
            if (tableName == _rootTableName)
                return new ObjectTable(tableName, () => _data.Cast<object>(), this);
            return new ObjectTable(tableName, () => CollectRows(tableName), this);
        }

        ITableRelation IDataProvider.GetRelation(string relationName)
        {
            return _relations.Find(r => r.RelationName == relationName);
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
        }
    }

    /// <summary>What a table of an object provider is made of: the element type, its column properties and its child table properties.</summary>
    internal sealed class ObjectTableInfo
    {
        public ObjectTableInfo(string tableName, Type elementType)
        {
            TableName = tableName;
            ElementType = elementType;
            IsSimple = ObjectDataProvider.IsSimpleType(elementType);
        }

        public string TableName { get; }
        public Type ElementType { get; }

        /// <summary>Whether the elements are values of a simple type (one column "Value").</summary>
        public bool IsSimple { get; }
        public List<PropertyInfo> Columns { get; } = new List<PropertyInfo>();
        public List<PropertyInfo> ChildTables { get; } = new List<PropertyInfo>();
    }

    /// <summary>A table of an object provider.</summary>
    internal sealed class ObjectTable : InMemoryTable
    {
        private readonly Func<IEnumerable<object>> _rows;
        private readonly ObjectDataProvider _provider;

        public ObjectTable(string tableName, Func<IEnumerable<object>> rows, ObjectDataProvider provider)
            : base(tableName)
        {
            _rows = rows;
            _provider = provider;
        }

        protected override IEnumerable<ITableRow> GetRows()
        {
            foreach (object item in _rows())
                yield return new ObjectRow(item, _provider.GetTableInfo(TableName), _provider);
        }

        protected override ITableRow CreateSchemaRow() => new ObjectRow(null, _provider.GetTableInfo(TableName), _provider);
    }

    /// <summary>An object as row; the schema row has no object.</summary>
    internal sealed class ObjectRow : ITableRow
    {
        private readonly object _item;
        private readonly ObjectTableInfo _info;
        private readonly ObjectDataProvider _provider;

        public ObjectRow(object item, ObjectTableInfo info, ObjectDataProvider provider)
        {
            _item = item;
            _info = info;
            _provider = provider;
        }

        public bool SupportsGetParentRow => false;
        public string TableName => _info.TableName;

        public ReadOnlyCollection<ITableColumn> Columns
        {
            get
            {
                var columns = new List<ITableColumn>();
                if (_info.IsSimple)
                {
                    columns.Add(new TableColumn("Value", Nullable.GetUnderlyingType(_info.ElementType) ?? _info.ElementType, _item ?? DBNull.Value));
                    return columns.AsReadOnly();
                }
                foreach (PropertyInfo property in _info.Columns)
                {
                    object value = _item == null ? null : property.GetValue(_item, null);
                    columns.Add(new TableColumn(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType, value ?? DBNull.Value));
                }
                return columns.AsReadOnly();
            }
        }

        /// <summary>The elements of the property named after the relation's child table.</summary>
        public ITable GetChildTable(ITableRelation relation)
        {
            if (_item == null)
                return null;
            PropertyInfo property = _info.ChildTables.FirstOrDefault(p => p.Name == relation.ChildTableName);
            if (property == null)
                return null;
            var children = property.GetValue(_item, null) as IEnumerable;
            return new ObjectTable(relation.ChildTableName, () => children == null ? Enumerable.Empty<object>() : children.Cast<object>(), _provider);
        }

        public ITableRow GetParentRow(ITableRelation relation)
        {
            throw new NotSupportedException();
        }
    }
}
