/*
 * Holds one column value for a JSON row: the name, the .NET type chosen for it and the content,
 * all set once by the constructor, while the field type is always reported as Unknown.
 */
using System.Diagnostics;

namespace evrilix.ListLabel24.DataProviders
{
    [DebuggerDisplay("Column {ColumnName} = {Content} ({FieldType})")]
    internal class JsonTableColumn : ITableColumn
    {
        public string ColumnName { get; private set; }

        public System.Type DataType { get; private set; }

        public object Content { get; private set; }

        public LlFieldType FieldType
        {
            get { return LlFieldType.Unknown; }
        }

        public JsonTableColumn(string columnName, System.Type dataType, object content)
        {
            ColumnName = columnName;
            DataType = dataType;
            Content = content;
        }
    }
}
