using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// The sort orders the providers hand out and accept. Each column gives two entries of the form
    /// "display|id|designer name": "Col [+]|Col ASC|Col [+]" and "Col [-]|Col DESC|Col [-]". A sort
    /// description passed to ApplySort is one id ("Col ASC", "Col DESC", "Col [+]", "Col [-]" or just "Col"),
    /// or several separated by tabs.
    /// </summary>
    internal static class SortDescriptionHelper
    {
        public static ReadOnlyCollection<string> BuildSortDescriptions(IEnumerable<string> columnNames)
        {
            var result = new List<string>();
            foreach (string column in columnNames)
            {
                result.Add(column + " [+]|" + column + " ASC|" + column + " [+]");
                result.Add(column + " [-]|" + column + " DESC|" + column + " [-]");
            }
            return result.AsReadOnly();
        }

        /// <summary>The columns of a sort description with their direction (true = descending).</summary>
        public static List<KeyValuePair<string, bool>> Parse(string sortDescription)
        {
            var result = new List<KeyValuePair<string, bool>>();
            if (string.IsNullOrEmpty(sortDescription))
                return result;

            foreach (string item in sortDescription.Split('\t'))
            {
                string part = item.Trim();
                // the id of a handed-out entry may come with its display name ("Col [+]|Col ASC|...")
                if (part.Contains("|"))
                    part = part.Split('|')[1].Trim();
                if (part.Length == 0)
                    continue;

                bool descending = false;
                foreach (var suffix in new[] { " ASC", " [+]", " DESC", " [-]" })
                {
                    if (part.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
                    {
                        descending = suffix == " DESC" || suffix == " [-]";
                        part = part.Substring(0, part.Length - suffix.Length).TrimEnd();
                        break;
                    }
                }
                result.Add(new KeyValuePair<string, bool>(part, descending));
            }
            return result;
        }

        /// <summary>Compares two column values for sorting; null and DBNull sort first.</summary>
        public static int CompareValues(object a, object b)
        {
            bool aNull = a == null || a is DBNull;
            bool bNull = b == null || b is DBNull;
            if (aNull || bNull)
                return aNull == bNull ? 0 : (aNull ? -1 : 1);
            if (a is string sa && b is string sb)
                return string.Compare(sa, sb, StringComparison.CurrentCulture);
            if (a.GetType() == b.GetType() && a is IComparable ca)
                return ca.CompareTo(b);
            if (a is IConvertible && b is IConvertible && IsNumber(a) && IsNumber(b))
                return Convert.ToDecimal(a, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(b, CultureInfo.InvariantCulture));
            return Comparer.DefaultInvariant.Compare(Convert.ToString(a, CultureInfo.InvariantCulture), Convert.ToString(b, CultureInfo.InvariantCulture));
        }

        internal static bool IsNumber(object value) => IsNumericType(value.GetType());

        /// <summary>True for the .NET number types.</summary>
        internal static bool IsNumericType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
            }
            return false;
        }

        /// <summary>Sorts rows in memory by the columns of a sort description; the sort is stable.</summary>
        public static List<ITableRow> SortRows(IEnumerable<ITableRow> rows, List<KeyValuePair<string, bool>> sort)
        {
            var list = new List<ITableRow>(rows);
            if (sort.Count == 0)
                return list;

            var keyed = new List<KeyValuePair<int, ITableRow>>();
            for (int i = 0; i < list.Count; i++)
                keyed.Add(new KeyValuePair<int, ITableRow>(i, list[i]));

            keyed.Sort((x, y) =>
            {
                foreach (var column in sort)
                {
                    int c = CompareValues(GetContent(x.Value, column.Key), GetContent(y.Value, column.Key));
                    if (c != 0)
                        return column.Value ? -c : c;
                }
                return x.Key.CompareTo(y.Key);
            });
            return keyed.ConvertAll(k => k.Value);
        }

        /// <summary>The content of a named column of a row; null when the row has no such column.</summary>
        public static object GetContent(ITableRow row, string columnName)
        {
            foreach (ITableColumn column in row.Columns)
            {
                if (column.ColumnName == columnName)
                    return column.Content;
            }
            return null;
        }
    }

    /// <summary>A column value of a row.</summary>
    internal sealed class TableColumn : ITableColumn
    {
        public TableColumn(string columnName, Type dataType, object content)
        {
            ColumnName = columnName;
            DataType = dataType;
            Content = content;
        }

        public string ColumnName { get; }
        public Type DataType { get; }
        public object Content { get; }

        /// <summary>The engine type for <see cref="DataType"/>.</summary>
        public LlFieldType FieldType => Helpers.ElementCollectionBase.GetFieldType(DataType);
    }
}
