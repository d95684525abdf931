/*
 * Reads one SharePoint list over REST and exposes it as a table whose columns and rows are built
 * from JSON answers. The constructor loads the visible fields once and registers a relation on the
 * shared provider for each lookup field. Reading Rows sends the current key filter, filter and
 * order as query options and follows next links page by page. Rows navigate to parent and child
 * rows through copies made by WithKey, which share the field list and add a key filter, so each
 * navigation sends its own requests.
 */
using evrilix.ListLabel24.DataProviders.Rest;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// A SharePoint list as table, read through the REST API (JSON, odata=verbose): the visible fields are
    /// its columns (lists/getbytitle('…')/fields) and the items its rows (…/items, following the next
    /// links). A lookup field is the column "FieldId" holding the id of the looked-up item and gives a
    /// relation from the looked-up list (column "Id"). Sorting and filtering are passed on as
    /// $orderby and $filter.
    /// </summary>
    internal sealed class SharePointList : ITable
    {
        private readonly SharePointDataProvider _provider;
        private readonly List<SharePointField> _fields;
        /// <summary>
        /// Comma-joined "Column asc|desc" terms built by ApplySort; null sends no $orderby.
        /// </summary>
        private string _orderBy;
        private string _filter;
        /// <summary>
        /// Set only on copies made by WithKey, and joined with _filter by "and" when rows are read.
        /// </summary>
        private string _keyFilter;
        /// <summary>
        /// Built on first use of SchemaRow and then reused.
        /// </summary>
        private ITableRow _schemaRow;

        /// <summary>The ids of the lists that lookup fields of this list refer to.</summary>
        internal List<string> _lookupLists = new List<string>();

        /// <param name="title">The list title.</param>
        /// <param name="provider">The provider the list belongs to.</param>
        /// <param name="lookupOnly">True for a list that is only offered as target of lookups: its own lookups are not followed.</param>
        public SharePointList(string title, SharePointDataProvider provider, bool lookupOnly)
        {
            TableName = title;
            _provider = provider;
            _fields = new List<SharePointField>();

            // Only fields that are not hidden become columns; "%20" is an already encoded space
            // inside the query option.
            string response = provider.SendRestRequest(ListPath(title) + "/fields?$filter=Hidden%20eq%20false", SharePointResponseType.Json);
            foreach (JsonData field in Results(JsonMapper.ToObject(response)))
            {
                // The third argument is true only when DisplayFormat is present, not null and
                // reads "1"; SharePointField uses it only for URL fields, to read them as images.
                var spField = new SharePointField((string)field["InternalName"], (string)field["TypeAsString"], HasMember(field, "DisplayFormat") && field["DisplayFormat"] != null && field["DisplayFormat"].ToString() == "1");
                // Duplicates are judged by column name, so a lookup field "Customer" (column
                // "CustomerId") and a field named "CustomerId" clash, and the first one wins.
                if (_fields.Exists(f => f.ColumnName == spField.ColumnName))
                    continue;
                _fields.Add(spField);

                // A list built with lookupOnly keeps its lookup columns but registers no
                // relations, so lookups are not followed further than one level.
                if (spField.IsLookup && !lookupOnly && HasMember(field, "LookupList") && field["LookupList"] != null)
                {
                    // The braces around the id are trimmed. An empty id skips the relation, but
                    // the field has already been added as a column.
                    string listId = field["LookupList"].ToString().Trim('{', '}');
                    if (listId.Length == 0)
                        continue;
                    if (!_lookupLists.Contains(listId))
                        _lookupLists.Add(listId);

                    string parentTitle = GetListTitle(listId);
                    // Example: looked-up list "Customers", this list "Orders" and field "Customer"
                    // give "Customers2Orders_Customer"; the looked-up title is passed before this
                    // list's title, with the columns "CustomerId" and "Id".
                    string relationName = parentTitle + "2" + title + "_" + spField.InternalName;
                    // The relation list lives on the provider and is shared, so a name already
                    // registered is not added twice.
                    if (!provider._relations.Exists(r => r.RelationName == relationName))
                        provider._relations.Add(new SharePointListRelation(relationName, parentTitle, title, spField.ColumnName, "Id"));
                }
            }
            // Guarantees an integer "Id" column at the front, which key lookups and relations can
            // rely on.
            if (!_fields.Exists(f => f.ColumnName == "Id"))
                _fields.Insert(0, new SharePointField("Id", "Counter", false));
        }

        /// <summary>
        /// Shares the field and lookup lists by reference and sends no request; sort, filter, key
        /// filter and schema row start empty.
        /// </summary>
        internal SharePointList(SharePointList template)
        {
            TableName = template.TableName;
            _provider = template._provider;
            _fields = template._fields;
            _lookupLists = template._lookupLists;
        }

        /// <summary>
        /// Prefers the provider's id-to-title map; otherwise one request selects only the title and
        /// reads it from d.Title.
        /// </summary>
        private string GetListTitle(string listId)
        {
            string title;
            if (_provider._listIds != null && _provider._listIds.TryGetValue(listId, out title))
                return title;
            JsonData list = JsonMapper.ToObject(_provider.SendRestRequest("lists(guid'" + listId + "')?$select=Title", SharePointResponseType.Json));
            return (string)list["d"]["Title"];
        }

        private static string ListPath(string title)
        {
            // Single quotes are doubled for the OData string literal, then the title is escaped.
            // Example: "My List" becomes lists/getbytitle('My%20List').
            return "lists/getbytitle('" + Uri.EscapeDataString(title.Replace("'", "''")) + "')";
        }

        /// <summary>
        /// False for arrays and scalars, so reading their members never throws.
        /// </summary>
        private static bool HasMember(JsonData data, string name) => data.IsObject && ((IDictionary)data).Contains(name);

        /// <summary>The entries of a verbose OData answer: d.results, or d itself for a single entry.</summary>
        private static IEnumerable<JsonData> Results(JsonData answer)
        {
            // Yields d.results, else d.value, else nothing.
            JsonData d = HasMember(answer, "d") ? answer["d"] : answer;
            if (HasMember(d, "results"))
            {
                foreach (JsonData entry in (IList)d["results"])
                    yield return entry;
            }
            else if (HasMember(d, "value"))
            {
                foreach (JsonData entry in (IList)d["value"])
                    yield return entry;
            }
        }

        /// <summary>The link to the next page of a verbose OData answer, or null.</summary>
        private static string NextLink(JsonData answer)
        {
            JsonData d = HasMember(answer, "d") ? answer["d"] : answer;
            if (HasMember(d, "__next") && d["__next"] != null)
                return d["__next"].ToString();
            return null;
        }

        public string TableName { get; }
        /// <summary>
        /// Counting is not offered, so Count always reports 0.
        /// </summary>
        public bool SupportsCount => false;
        public bool SupportsSorting => true;
        public bool SupportsAdvancedSorting => false;
        public bool SupportsFiltering => true;
        public int Count => 0;

        /// <summary>
        /// Image columns are not offered for sorting.
        /// </summary>
        public ReadOnlyCollection<string> SortDescriptions => SortDescriptionHelper.BuildSortDescriptions(_fields.Where(f => !f.IsImage).Select(f => f.ColumnName));

        public ITableRow SchemaRow
        {
            get
            {
                // Every value of the schema row is DBNull; only names and types matter.
                if (_schemaRow == null)
                    _schemaRow = new SharePointListRow(this, _fields.Select(f => (ITableColumn)new TableColumn(f.ColumnName, f.DataType, DBNull.Value)).ToList().AsReadOnly());
                return _schemaRow;
            }
        }

        public void ApplySort(string sortDescription)
        {
            // Unknown column names are dropped silently, and a true value means descending.
            // Example: ("Title", false) and ("Created", true) give "Title asc,Created desc"; if no
            // name is known, _orderBy becomes null and the sort is removed.
            var parts = new List<string>();
            foreach (var item in SortDescriptionHelper.Parse(sortDescription))
            {
                if (_fields.Exists(f => f.ColumnName == item.Key))
                    parts.Add(item.Key + (item.Value ? " desc" : " asc"));
            }
            _orderBy = parts.Count == 0 ? null : string.Join(",", parts);
        }

        /// <summary>An OData $filter expression on the fields of the list; empty removes it.</summary>
        public void ApplyFilter(string filter)
        {
            // The text is passed to the service as it is, without checks.
            _filter = string.IsNullOrEmpty(filter) ? null : filter;
        }

        public IEnumerable<ITableRow> Rows
        {
            get
            {
                var query = new List<string>();
                // Each part is parenthesised so an "or" in the user filter cannot bind across the
                // key filter. Example: "(CustomerId eq 5) and (Status eq 'Open')".
                string filter = string.Join(" and ", new[] { _keyFilter, _filter }.Where(f => f != null).Select(f => "(" + f + ")"));
                if (filter.Length > 0)
                    query.Add("$filter=" + Uri.EscapeDataString(filter));
                if (_orderBy != null)
                    query.Add("$orderby=" + Uri.EscapeDataString(_orderBy));
                // Rows is a lazy iterator: each enumeration starts again from the first page and
                // sends its requests anew.
                string request = ListPath(TableName) + "/items" + (query.Count > 0 ? "?" + string.Join("&", query) : string.Empty);

                // Ends when the answer has no next link or the link holds no "/_api/".
                while (request != null)
                {
                    JsonData answer = JsonMapper.ToObject(_provider.SendRestRequest(request, SharePointResponseType.Json));
                    foreach (JsonData item in Results(answer))
                        yield return new SharePointListRow(this, ReadColumns(item));

                    request = NextLink(answer);
                    if (request != null)
                    {
                        // the next link is absolute; the provider adds its own base address
                        int api = request.IndexOf("/_api/", StringComparison.OrdinalIgnoreCase);
                        // Keeps only the part after "/_api/" as the new relative request.
                        request = api >= 0 ? request.Substring(api + "/_api/".Length) : null;
                    }
                }
            }
        }

        private ReadOnlyCollection<ITableColumn> ReadColumns(JsonData item)
        {
            var columns = new List<ITableColumn>(_fields.Count);
            foreach (SharePointField field in _fields)
            {
                // A member missing from the item becomes null, which Convert turns into DBNull.
                JsonData value = HasMember(item, field.ColumnName) ? item[field.ColumnName] : null;
                columns.Add(new TableColumn(field.ColumnName, field.DataType, field.Convert(value, _provider)));
            }
            return columns.AsReadOnly();
        }

        /// <summary>A copy of this list restricted to the items whose column equals a value.</summary>
        private SharePointList WithKey(string columnName, object value)
        {
            var copy = new SharePointList(this);
            // Example: WithKey("CustomerId", 5) sets "CustomerId eq 5".
            copy._keyFilter = columnName + " eq " + FormatLiteral(value);
            return copy;
        }

        private static string FormatLiteral(object value)
        {
            switch (value)
            {
                case string text:
                    // Quotes are doubled: it's becomes 'it''s'.
                    return "'" + text.Replace("'", "''") + "'";
                case bool flag:
                    return flag ? "true" : "false";
                case DateTime date:
                    // Written without a time zone, in the datetime'…' literal form.
                    return "datetime'" + date.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "'";
                default:
                    // Invariant culture, so 1.5 is written "1.5" and never "1,5".
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        internal ITable GetChildTable(SharePointListRow row, ITableRelation relation)
        {
            // The child list comes from the provider and is narrowed to the items whose child
            // column equals this row's parent-column value; a null or DBNull key yields no table.
            var child = ((IDataProvider)_provider).GetTable(relation.ChildTableName) as SharePointList;
            object key = SortDescriptionHelper.GetContent(row, relation.ParentColumnName);
            if (child == null || key == null || key is DBNull)
                return null;
            return child.WithKey(relation.ChildColumnName, key);
        }

        internal ITableRow GetParentRow(SharePointListRow row, ITableRelation relation)
        {
            var parent = ((IDataProvider)_provider).GetTable(relation.ParentTableName) as SharePointList;
            object key = SortDescriptionHelper.GetContent(row, relation.ChildColumnName);
            if (parent == null || key == null || key is DBNull)
                return null;
            // Sends a request for the parent list narrowed by the key and returns its first item,
            // or null.
            return parent.WithKey(relation.ParentColumnName, key).Rows.FirstOrDefault();
        }

        /// <summary>A field of a list: its column name and type, and how a value is read.</summary>
        private sealed class SharePointField
        {
            public SharePointField(string internalName, string type, bool imageUrl)
            {
                InternalName = internalName;
                TypeName = type ?? string.Empty;
                IsLookup = TypeName == "Lookup";
                IsImage = TypeName == "URL" && imageUrl;
                // A lookup "Customer" becomes the integer column "CustomerId" holding the
                // looked-up item's id.
                ColumnName = IsLookup ? internalName + "Id" : internalName;
                switch (TypeName)
                {
                    case "Counter":
                    case "Integer":
                    case "Lookup":
                        DataType = typeof(int);
                        break;
                    case "Number":
                    case "Currency":
                        DataType = typeof(double);
                        break;
                    case "DateTime":
                        DataType = typeof(DateTime);
                        break;
                    case "Boolean":
                        DataType = typeof(bool);
                        break;
                    default:
                        // Any other type name is read as text, except a URL field flagged as
                        // image, which is read as Image.
                        DataType = IsImage ? typeof(Image) : typeof(string);
                        break;
                }
            }

            public string InternalName { get; }
            public string TypeName { get; }
            public string ColumnName { get; }
            public Type DataType { get; }
            public bool IsLookup { get; }
            public bool IsImage { get; }

            public object Convert(JsonData value, SharePointDataProvider provider)
            {
                if (value == null)
                    return DBNull.Value;
                if (TypeName == "URL")
                {
                    // A URL value may be an object with a Url member or plain text. An image is
                    // loaded through the provider, and an empty URL stays a string.
                    string url = value.IsObject && HasMember(value, "Url") && value["Url"] != null ? value["Url"].ToString() : value.ToString();
                    return IsImage && !string.IsNullOrEmpty(url) ? provider.GetImage(url) : (object)url;
                }
                // Other structured values, such as multi-choice answers, are kept as their JSON
                // text.
                if (value.IsObject || value.IsArray)
                    return value.ToJson();
                try
                {
                    if (DataType == typeof(int))
                        return System.Convert.ToInt32(value.ToString(), CultureInfo.InvariantCulture);
                    if (DataType == typeof(double))
                        return System.Convert.ToDouble(value.ToString(), CultureInfo.InvariantCulture);
                    if (DataType == typeof(DateTime))
                        return DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
                    if (DataType == typeof(bool))
                        return value.IsBoolean ? (bool)value : bool.Parse(value.ToString());
                }
                catch (FormatException)
                {
                    // Only FormatException becomes DBNull; other parse exceptions pass out of
                    // Convert.
                    return DBNull.Value;
                }
                // Text columns and unmatched types end here as the value's string form.
                return value.ToString();
            }
        }
    }

    /// <summary>An item of a SharePoint list.</summary>
    internal sealed class SharePointListRow : ITableRow
    {
        /// <summary>
        /// Navigation is delegated to the list that produced the row, so it uses that list's
        /// provider and relations.
        /// </summary>
        private readonly SharePointList _list;

        public SharePointListRow(SharePointList list, ReadOnlyCollection<ITableColumn> columns)
        {
            _list = list;
            Columns = columns;
        }

        public bool SupportsGetParentRow => true;
        public string TableName => _list.TableName;
        public ReadOnlyCollection<ITableColumn> Columns { get; }
        public ITable GetChildTable(ITableRelation relation) => _list.GetChildTable(this, relation);
        public ITableRow GetParentRow(ITableRelation relation) => _list.GetParentRow(this, relation);
    }
}
