using System.Collections.Generic;
using System.Data;
using System.Text;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>Helpers shared by the component and the data providers.</summary>
    internal static class DataProviderHelper
    {
        /// <summary>
        /// Adds to <paramref name="result"/> the names of all tables reachable from <paramref name="tableName"/>
        /// as children through the provider's relations, recursively; each name is added once.
        /// </summary>
        public static void GetChildTableNames(IDataProvider dataProvider, string tableName, ref List<string> result)
        {
            if (result == null)
                result = new List<string>();

            var relations = dataProvider.Relations;
            if (relations == null)
                return;

            foreach (ITableRelation relation in relations)
            {
                if (relation.ParentTableName != tableName || result.Contains(relation.ChildTableName))
                    continue;

                result.Add(relation.ChildTableName);
                GetChildTableNames(dataProvider, relation.ChildTableName, ref result);
            }
        }

        /// <summary>Writes the columns and rows of a (schema) table to the debug log.</summary>
        public static void LogDataTableStructure(ILlLogger logger, DataTable table)
        {
            if (logger == null || table == null || !logger.WantOutput(LogLevels.Debug, LogCategory.DataProvider))
                return;

            logger.Debug(LogCategory.DataProvider, "Table '{0}': {1} columns, {2} rows", table.TableName, table.Columns.Count, table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                var line = new StringBuilder();
                foreach (DataColumn column in table.Columns)
                {
                    if (line.Length > 0)
                        line.Append("; ");
                    line.Append(column.ColumnName).Append('=').Append(row[column]);
                }
                logger.Debug(LogCategory.DataProvider, "   {0}", line.ToString());
            }
        }
    }
}
