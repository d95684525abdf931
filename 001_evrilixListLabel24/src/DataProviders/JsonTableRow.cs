/*
 * Turns one JSON value into a report row whose columns are built on the first read of Columns and
 * then cached. Object members become typed columns, and nested objects that the provider accepts
 * as flattable are expanded into dot-named columns. A non-object value gets a single column named
 * by the provider's ArrayValueName. Strings containing a dash are normalized to a
 * seven-digit-fraction round-trip form and tried as dates. Child tables are looked up in this
 * row's data by the relation's child table name, and parent rows are not supported.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace evrilix.ListLabel24.DataProviders
{
    internal class JsonTableRow : ITableRow
    {
        private JsonData _data;
        private JsonDataProvider _provider;
        private List<ITableColumn> _columns;
        /// <summary>
        /// Captures the date-time part, an optional fraction and an optional zone. The match is not
        /// anchored, so it can be found inside a longer string, and any text around it is dropped.
        /// </summary>
        private const string iso8601FormatRegex = @"(?<time>[0-9]{4}-(1[0-2]|0[1-9])-(3[01]|0[1-9]|[12][0-9])T(2[0-3]|[01][0-9]):([0-5][0-9]):([0-5][0-9]))(\.(?<fraction>[0-9]+))?(?<zone>(Z|([\+\-](2[0-3]|[01][0-9]?:([0-5][0-9])))))?";

        public JsonTableRow(JsonData data, string tableName, JsonDataProvider provider)
        {
            _data = data;
            this.TableName = tableName;
            _provider = provider;
        }

        public bool SupportsGetParentRow { get { return false; } }

        public string TableName { get; private set; }

        private static JsonTableColumn ColumnFromJsonData(string columnName, JsonData data)
        {
            if (data == null)
            {
                // A JSON null still yields a column, typed as string with the text "(NULL)", so
                // the column is present rather than omitted.
                return new JsonTableColumn(columnName, typeof(string), "(NULL)");
            }
            else if (data.IsBoolean)
            {
                return new JsonTableColumn(columnName, typeof(bool), (bool)data);
            }
            else if (data.IsString)
            {
                string str = data.ToString();
                // Only strings containing a dash are tried as dates; any other string stays a
                // string without running the regex.
                if (str.Contains("-"))
                {
                    DateTime dateTime;
                    // The "o" round-trip pattern needs the exact form the converter builds. If
                    // parsing fails, as for "2020-13-01", which the regex does not match and which
                    // is passed on unchanged, the text is kept as a string column.
                    if (DateTime.TryParseExact(ConvertToSupportedIso8601Format(str), "o", CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dateTime))
                    {
                        return new JsonTableColumn(columnName, typeof(DateTime), dateTime);
                    }
                    else
                    {
                        return new JsonTableColumn(columnName, typeof(string), str);
                    }
                }
                else
                {
                    return new JsonTableColumn(columnName, typeof(string), str);
                }
            }
            else if (data.IsDouble)
            {
                return new JsonTableColumn(columnName, typeof(double), (double)data);
            }
            else if (data.IsInt)
            {
                return new JsonTableColumn(columnName, typeof(int), (int)data);
            }
            else if (data.IsLong)
            {
                return new JsonTableColumn(columnName, typeof(long), (long)data);
            }
            else
            {
                // Arrays, objects and other kinds give null, and every caller adds no column for
                // null.
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the matched value with seven fraction digits: "2020-01-05T10:20:30Z" becomes
        /// "2020-01-05T10:20:30.0000000Z", and a fraction of "123" becomes ".1230000". Input the
        /// regex does not match is returned unchanged.
        /// </summary>
        private static string ConvertToSupportedIso8601Format(string s)
        {
            Match match = Regex.Match(s, iso8601FormatRegex);
            if (!match.Success)
            {
                return s;
            }

            var fraction = match.Groups["fraction"].Value;
            var zone = match.Groups["zone"].Value;
            var time = match.Groups["time"].Value;

            var sb = new StringBuilder();
            sb.Append(time);
            if (string.IsNullOrEmpty(fraction))
            {
                sb.Append(".0000000");
            }
            else
            {
                // A fraction longer than seven digits gets no padding, so the exact parse fails
                // and the value stays a string.
                sb.Append(".");
                sb.Append(fraction);

                // pad the fraction to 7 digits
                for (int i = 0; i < 7 - fraction.Length; i++)
                {
                    sb.Append("0");
                }
            }

            if (!string.IsNullOrEmpty(zone))
            {
                sb.Append(zone);
            }

            return sb.ToString();
        }

        public ReadOnlyCollection<ITableColumn> Columns
        {
            get
            {
                // Columns are computed once per row and cached in _columns; later reads return a
                // read-only view of the same list.
                if (_columns != null)
                    return _columns.AsReadOnly();

                _columns = new List<ITableColumn>();
                _columns.AddRange(GetColumnsFromJsonData(_data));

                return _columns.AsReadOnly();
            }
        }

        /// <summary>
        /// Object members become columns named with a dot path, e.g. {"a":{"b":1}} gives "a.b". A
        /// non-object value becomes a single column named by the provider's ArrayValueName under
        /// the current prefix; an array gives no column.
        /// </summary>
        private IEnumerable<ITableColumn> GetColumnsFromJsonData(JsonData data, string prefix = "")
        {
            List<ITableColumn> columns = new List<ITableColumn>();
            // Each recursion level adds a dot, so {"a":{"b":{"c":1}}} yields the column "a.b.c".
            string actualPrefix = prefix != "" ? prefix + "." : "";

            if (data == null || !data.IsObject)
            {
                // With an empty prefix, this column is named just ArrayValueName.
                var column = ColumnFromJsonData(actualPrefix + _provider.ArrayValueName, data);
                if (column != null)
                {
                    columns.Add(column);
                }
                return columns.AsReadOnly();
            }

            foreach (string key in ((System.Collections.IDictionary)data).Keys)
            {
                // An object member is expanded only if the provider's IsFlattable accepts it.
                // Otherwise it falls to ColumnFromJsonData, which returns null for an object, so
                // no column is added.
                if (data[key] != null && data[key].IsObject && _provider.IsFlattable(data[key]))
                {
                    // we found an object within the outer object, so flatten it out
                    foreach (KeyValuePair<string, JsonData> innerKeyValuePair in (System.Collections.IEnumerable)data[key])
                    {
                        var innerColumnName = actualPrefix + key + "." + innerKeyValuePair.Key;
                        var columnData = innerKeyValuePair.Value;
                        // This nested object is recursed into without an IsFlattable check of its
                        // own; its members are checked inside the recursion.
                        if (columnData != null && columnData.IsObject)
                        {
                            columns.AddRange(GetColumnsFromJsonData(columnData, innerColumnName));
                        }
                        else
                        {
                            var column = ColumnFromJsonData(innerColumnName, columnData);
                            if (column != null)
                            {
                                columns.Add(column);
                            }
                        }
                    }
                }
                else
                {
                    var column = ColumnFromJsonData(actualPrefix + key, data[key]);
                    if (column != null)
                    {
                        columns.Add(column);
                    }
                }
            }

            return columns;
        }

        public ITable GetChildTable(ITableRelation relation)
        {
            try
            {
                // A missing key surfaces here as KeyNotFoundException and is reported as null,
                // meaning this row has no such child table.
                return new JsonTable(relation.ChildTableName, _data[relation.ChildTableName], _provider);
            }
            catch (KeyNotFoundException)
            {
                return null;
            }
        }

        public ITableRow GetParentRow(ITableRelation relation)
        {
            // Matches SupportsGetParentRow returning false.
            throw new NotSupportedException();
        }
    }
}
