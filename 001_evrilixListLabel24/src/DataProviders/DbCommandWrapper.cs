/*
 * Turns one database command into a table the report engine can read, count, relate, filter, sort
 * and aggregate. For text commands, every request becomes SQL that BuildSelect builds around the
 * command, with relation keys and filter constants bound as parameters named LLK0… and LLFP0…,
 * which CreateCommand adds in the same order as their markers. Rows come from ExecuteReader, a
 * lazy iterator that opens its connection on first use and registers a release action, so that
 * Dispose can end reads still in progress. Stored procedures skip the SQL building, and their key
 * match, sort and row limit are applied in memory. DbCommandRow holds one read row and hands
 * relation navigation back to the wrapper that produced it.
 */
using evrilix.ListLabel24.DataProviders.SqlTokenizer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// A table of a <see cref="DbCommandSetDataProvider"/>. For a text command the provider's SQL is run as a
    /// derived table, so that relations, filters, sorting and counts become conditions of an outer SELECT:
    /// <c>SELECT * FROM (command text) LL_T WHERE ... ORDER BY ...</c>. Stored procedures are run as they are;
    /// their rows are matched to a relation and sorted in memory. Every query runs on a connection of its
    /// own, cloned from the command's connection (an in-memory database keeps its single connection).
    /// </summary>
    internal sealed class DbCommandWrapper : ITable, IAdvancedFiltering, ISupportNativeAggregateFunctions, ISupportTableOptions, IDisposable
    {
        /// <summary>
        /// The alias every built SELECT gives the command text when it is used as a derived table.
        /// </summary>
        private const string DerivedTableAlias = "LL_T";
        /// <summary>
        /// Prefixes of generated parameter names: LLK0, LLK1… for relation key columns, and LLFP0,
        /// LLFP1… for filter and aggregate constants.
        /// </summary>
        private const string KeyParameterPrefix = "LLK";
        private const string FilterParameterPrefix = "LLFP";

        private readonly DbCommandSetDataProvider _provider;
        private readonly string _identifierDelimiterFormat;
        private readonly DbCommandType _commandType;
        /// <summary>
        /// Guards _openResources, which the enumerating thread and Dispose may touch at the same
        /// time.
        /// </summary>
        private readonly object _resourceLock = new object();
        /// <summary>
        /// One release action for each ExecuteReader enumeration that has started and not yet
        /// finished; Dispose runs whatever is left.
        /// </summary>
        private readonly List<Action> _openResources = new List<Action>();

        private string _filter;
        private string _advancedFilter;
        private object[] _advancedFilterParameters;
        /// <summary>
        /// Sort columns in order, each paired with true for descending, as both the ORDER BY and
        /// the in-memory sort read them.
        /// </summary>
        private List<KeyValuePair<string, bool>> _sort = new List<KeyValuePair<string, bool>>();
        /// <summary>
        /// The cached relation condition for text commands; null while no relation key is set.
        /// </summary>
        private CachedRelationQuery _keyQuery;
        /// <summary>
        /// Parallel arrays: the key column names of one relation side, and the values those columns
        /// must hold.
        /// </summary>
        private string[] _keyColumns;
        private object[] _keyValues;
        /// <summary>
        /// -1 means no limit; any value of 0 or more caps both the rows read and the count.
        /// </summary>
        private int _maximumRecordCount = -1;
        private bool _distinct;
        /// <summary>
        /// Filled on the first SchemaRow access, from the provider cache or from a query, and
        /// reused afterwards.
        /// </summary>
        private ITableRow _schemaRow;
        private bool _disposed;

        public DbCommandWrapper(DbCommandSetDataProvider provider, IDbCommand command, ITokenizedSqlQuery tokenizedSql, string tableName, string identifierDelimiterFormat, DbCommandType commandType, Dictionary<string, string> userDefinedAliases)
        {
            _provider = provider;
            BaseCommand = command;
            TableName = tableName;
            // Without a format, identifiers are inserted as they are, e.g. Amount rather than
            // [Amount].
            _identifierDelimiterFormat = string.IsNullOrEmpty(identifierDelimiterFormat) ? "{0}" : identifierDelimiterFormat;
            _commandType = commandType;
            UserDefinedAliases = userDefinedAliases ?? new Dictionary<string, string>();
        }

        /// <summary>The provider's own copy of the command; it serves as template and is never executed itself.</summary>
        internal IDbCommand BaseCommand { get; }

        /// <summary>The "expression AS alias" entries of the command's select list.</summary>
        internal Dictionary<string, string> UserDefinedAliases { get; }

        public bool SupportGetParentRow { get; set; }

        /// <summary>Whether counts are queried with COUNT(*) instead of reading the rows.</summary>
        public bool MinimalSelect { get; set; }

        /// <summary>True for the instance the provider keeps; the instances handed out are clones.</summary>
        public bool IsMasterInstance { get; set; }

        /// <summary>
        /// Any command type other than Text is treated like a stored procedure, and no SQL is built
        /// around it.
        /// </summary>
        private bool IsText => BaseCommand.CommandType == CommandType.Text;

        /// <summary>A new instance on the same command, with the same settings and no filter, sort or relation.</summary>
        public DbCommandWrapper Clone()
        {
            // Filter, sort, relation key, row limit, distinct flag and schema row start empty.
            // IsMasterInstance false keeps a clone's Dispose from disposing the shared command.
            return new DbCommandWrapper(_provider, BaseCommand, null, TableName, _identifierDelimiterFormat, _commandType, UserDefinedAliases)
            {
                SupportGetParentRow = SupportGetParentRow,
                SupportsSorting = SupportsSorting,
                SupportsCount = SupportsCount,
                MinimalSelect = MinimalSelect,
                IsMasterInstance = false
            };
        }

        #region ITable

        public bool SupportsCount { get; set; }
        public bool SupportsSorting { get; set; }
        public bool SupportsAdvancedSorting => false;
        /// <summary>
        /// Only text commands can take a WHERE clause, so only they filter.
        /// </summary>
        public bool SupportsFiltering => IsText;
        public string TableName { get; }

        public int Count
        {
            get
            {
                int count;
                // COUNT(*) is used only for text commands with MinimalSelect; otherwise every row
                // is read and counted, stored procedures included.
                if (MinimalSelect && IsText)
                {
                    // With DISTINCT, the distinct rows are selected in an inner query and counted
                    // outside it, because COUNT(*) over the plain select would count duplicates.
                    // The count query carries no ORDER BY.
                    string sql = _distinct
                        ? "SELECT COUNT(*) FROM (" + BuildSelect("DISTINCT *", false, null) + ") LL_C"
                        : BuildSelect("COUNT(*)", false, null);
                    count = Convert.ToInt32(ExecuteScalar(sql, null), CultureInfo.InvariantCulture);
                }
                else
                {
                    count = 0;
                    foreach (ITableRow row in ReadRows())
                        count++;
                }
                // The row limit is applied again here, because COUNT(*) ignores it. Example: 250
                // matching rows with MaximumRecordCount 100 give 100; with -1 they give 250.
                return _maximumRecordCount >= 0 ? Math.Min(count, _maximumRecordCount) : count;
            }
        }

        public IEnumerable<ITableRow> Rows => ReadRows();

        public ReadOnlyCollection<string> SortDescriptions
        {
            get
            {
                if (!SupportsSorting)
                    return null;
                // Built from the schema column names, so reading SortDescriptions may run the
                // schema query.
                return SortDescriptionHelper.BuildSortDescriptions(SchemaRow.Columns.Select(c => c.ColumnName));
            }
        }

        public ITableRow SchemaRow
        {
            get
            {
                if (_schemaRow != null)
                    return _schemaRow;

                // With ColumnCaching, instances with the same table name share one schema row
                // through the provider's cache, so the schema query runs once per name. The lock
                // keeps two instances from both running it.
                if (_provider.ColumnCaching)
                {
                    lock (_provider.SchemaRowCacheLock)
                    {
                        if (!_provider.SchemaRowCache.TryGetValue(TableName, out _schemaRow))
                        {
                            _schemaRow = ReadSchemaRow();
                            _provider.SchemaRowCache[TableName] = _schemaRow;
                        }
                    }
                }
                else
                {
                    _schemaRow = ReadSchemaRow();
                }
                return _schemaRow;
            }
        }

        public void ApplySort(string sortDescription)
        {
            var sort = new List<KeyValuePair<string, bool>>();
            // Known column names, matched exactly; the check reads the schema row, which may cost
            // a query on first use.
            var columns = new HashSet<string>(SchemaRow.Columns.Select(c => c.ColumnName));
            foreach (var item in SortDescriptionHelper.Parse(sortDescription))
            {
                if (columns.Contains(item.Key))
                    sort.Add(item);
                else
                    _provider.Logger.Warn(LogCategory.DataProvider, "Table '{0}': the sort column '{1}' does not exist and is ignored.", TableName, item.Key);
            }
            // The whole order is replaced, never merged; an order made only of unknown columns
            // leaves the table unsorted.
            _sort = sort;
        }

        /// <summary>Restricts the rows with a SQL condition on the columns of the command; empty removes it.</summary>
        public void ApplyFilter(string filter)
        {
            if (string.IsNullOrEmpty(filter))
            {
                _filter = null;
                return;
            }
            // Only a non-empty filter on a stored procedure throws; clearing the filter always
            // works.
            if (!IsText)
                throw new ListLabelException("The table '" + TableName + "' is a stored procedure and cannot be filtered.");
            _filter = filter;
        }

        #endregion

        #region relations

        /// <summary>Restricts the rows to those whose key columns (one side of a relation) hold the given values.</summary>
        private void SetRelationKey(ITableRelation relation, bool childSide, object[] values)
        {
            // Multi-column keys are tab-separated, so each key column gets its value at the same
            // index in values.
            _keyColumns = (childSide ? relation.ChildColumnName : relation.ParentColumnName).Split('\t');
            _keyValues = values;

            // Stored procedures keep only the columns and values; KeyMatches compares them in
            // memory while rows are read.
            if (!IsText)
                return;

            // The condition depends only on the relation and its side, so it is built once and
            // shared by every instance through the provider's map. The lock guards that shared
            // dictionary.
            Dictionary<ITableRelation, CachedRelationQuery> map = childSide ? _provider.SqlChildQueryMap : _provider.SqlParentQueryMap;
            lock (map)
            {
                if (!map.TryGetValue(relation, out _keyQuery))
                {
                    var names = new string[_keyColumns.Length];
                    var condition = new StringBuilder();
                    // Example with delimiter format [{0}] and marker format @{0}: child columns
                    // "OrderID\tLine" give "[OrderID] = @LLK0 AND [Line] = @LLK1".
                    for (int i = 0; i < _keyColumns.Length; i++)
                    {
                        names[i] = KeyParameterPrefix + i.ToString(CultureInfo.InvariantCulture);
                        if (i > 0)
                            condition.Append(" AND ");
                        condition.Append(QuoteIdentifier(_keyColumns[i])).Append(" = ").Append(GetParameterMarker(names[i]));
                    }
                    _keyQuery = new CachedRelationQuery(condition.ToString(), names);
                    map[relation] = _keyQuery;
                }
            }
        }

        internal ITable GetChildTable(DbCommandRow row, ITableRelation relation)
        {
            // The provider hands out a table instance for the child name. The parent row's values
            // in the parent key columns become its key, so it yields only the matching child rows.
            var child = ((IDataProvider)_provider).GetTable(relation.ChildTableName) as DbCommandWrapper;
            if (child == null)
                return null;
            child.SetRelationKey(relation, true, row.GetValues(relation.ParentColumnName.Split('\t')));
            return child;
        }

        internal ITableRow GetParentRow(DbCommandRow row, ITableRelation relation)
        {
            object[] key = row.GetValues(relation.ChildColumnName.Split('\t'));
            // A key with a null or DBNull part cannot match a parent row, so no query runs.
            if (key.Any(v => v == null || v is DBNull))
                return null;

            var parent = ((IDataProvider)_provider).GetTable(relation.ParentTableName) as DbCommandWrapper;
            if (parent == null)
                return null;
            // Returning from inside the foreach disposes the enumerator, which runs
            // ExecuteReader's finally and releases its reader and connection. The using then
            // disposes this instance.
            using (parent)
            {
                parent.SetRelationKey(relation, false, key);
                // Only the first matching row is taken.
                foreach (ITableRow parentRow in parent.ReadRows())
                    return parentRow;
            }
            return null;
        }

        #endregion

        #region query building and execution

        private string QuoteIdentifier(string name)
        {
            return string.Format(CultureInfo.InvariantCulture, _identifierDelimiterFormat, name);
        }

        /// <summary>
        /// The marker of a named parameter in the connection's format; a format without a name part ("?")
        /// is positional, so parameters are always added in the order their markers appear.
        /// </summary>
        private string GetParameterMarker(string name)
        {
            string format;
            // Formats are looked up by connection type. A missing or empty format, or a bare
            // "{0}", falls back to "@{0}". Example: ":{0}" with LLK0 gives ":LLK0", while "?"
            // gives "?" for every name.
            if (!_provider.ParameterFormatMap.TryGetValue(BaseCommand.Connection.GetType(), out format) || string.IsNullOrEmpty(format) || format == "{0}")
                format = "@{0}";
            return format.Contains("{0}") ? string.Format(CultureInfo.InvariantCulture, format, name) : format;
        }

        /// <summary>
        /// SELECT over the command as derived table with all conditions of this instance (relation key,
        /// filter, advanced filter and an optional extra condition) and, if asked for, the sort order.
        /// </summary>
        private string BuildSelect(string selectList, bool withSort, string extraCondition)
        {
            var sql = new StringBuilder();
            // The command text is placed unchanged inside FROM ( ), so it has to be valid as a
            // subquery.
            sql.Append("SELECT ").Append(selectList).Append(" FROM (").Append(BaseCommand.CommandText).Append(") ").Append(DerivedTableAlias);

            // Condition order matters for positional markers. CreateCommand adds the key
            // parameters first and the filter parameters after, which matches the order key,
            // filter, advanced filter, extra condition used here. Each part is either
            // parenthesized or a plain AND chain, so joining them with AND keeps their meaning.
            var conditions = new List<string>();
            if (_keyQuery != null)
                conditions.Add(_keyQuery.Condition);
            if (!string.IsNullOrEmpty(_filter))
                conditions.Add("(" + _filter + ")");
            if (!string.IsNullOrEmpty(_advancedFilter))
                conditions.Add("(" + _advancedFilter + ")");
            if (!string.IsNullOrEmpty(extraCondition))
                conditions.Add(extraCondition);
            if (conditions.Count > 0)
                sql.Append(" WHERE ").Append(string.Join(" AND ", conditions));

            if (withSort && _sort.Count > 0)
            {
                sql.Append(" ORDER BY ");
                for (int i = 0; i < _sort.Count; i++)
                {
                    if (i > 0)
                        sql.Append(", ");
                    string column = QuoteIdentifier(_sort[i].Key);
                    // When comparisons are not case-sensitive, text columns sort on UPPER(column).
                    // Example: sort [(Name, false), (Date, true)] gives ORDER BY UPPER([Name])
                    // ASC, [Date] DESC.
                    if (!_provider.CaseSensitive && GetColumnType(_sort[i].Key) == typeof(string))
                        column = "UPPER(" + column + ")";
                    sql.Append(column).Append(_sort[i].Value ? " DESC" : " ASC");
                }
            }
            return sql.ToString();
        }

        /// <summary>
        /// A linear search by exact name, returning null for an unknown column;
        /// TranslateFilterSyntax uses that null to reject fields.
        /// </summary>
        private Type GetColumnType(string columnName)
        {
            foreach (ITableColumn column in SchemaRow.Columns)
            {
                if (column.ColumnName == columnName)
                    return column.DataType;
            }
            return null;
        }

        /// <summary>Adds a parameter, named by its marker for named formats and by its name for positional ones.</summary>
        private void AddParameter(IDbCommand command, string name, object value)
        {
            IDbDataParameter parameter = command.CreateParameter();
            string marker = GetParameterMarker(name);
            // With "@{0}" the parameter is named "@LLK0"; with "?" the marker holds no name, so
            // the parameter is named "LLK0".
            parameter.ParameterName = marker.Contains(name) ? marker : name;
            // Null becomes DBNull, which ADO.NET providers use for SQL NULL.
            parameter.Value = value ?? DBNull.Value;
            command.Parameters.Add(parameter);
        }

        /// <summary>
        /// A command on <paramref name="connection"/> with the given text, the command's own parameters
        /// (with their bound values) and then the relation key and filter parameters.
        /// </summary>
        private IDbCommand CreateCommand(IDbConnection connection, string commandText, bool addConditionParameters)
        {
            IDbCommand command = connection.CreateCommand();
            command.CommandText = commandText;
            // a stored procedure runs as it is; every SQL the wrapper builds is text
            command.CommandType = !IsText && commandText == BaseCommand.CommandText ? BaseCommand.CommandType : CommandType.Text;
            command.CommandTimeout = BaseCommand.CommandTimeout;

            IDbCommand parameterSource;
            // The provider's command for this table name supplies the parameters and their current
            // values when it has one; otherwise the base command does. Each parameter keeps its
            // direction.
            if (!_provider.CommandMap.TryGetValue(TableName, out parameterSource))
                parameterSource = BaseCommand;
            foreach (IDbDataParameter source in parameterSource.Parameters)
            {
                IDbDataParameter parameter = command.CreateParameter();
                parameter.ParameterName = source.ParameterName;
                parameter.Value = source.Value ?? DBNull.Value;
                parameter.Direction = source.Direction;
                command.Parameters.Add(parameter);
            }

            // This is false for the schema query and for stored procedures, whose text contains
            // none of the LLK or LLFP markers.
            if (addConditionParameters)
            {
                if (_keyQuery != null)
                {
                    for (int i = 0; i < _keyQuery.ParameterNames.Length; i++)
                        AddParameter(command, _keyQuery.ParameterNames[i], _keyValues[i]);
                }
                // Filter parameters are bound only while an advanced filter is set.
                if (!string.IsNullOrEmpty(_advancedFilter) && _advancedFilterParameters != null)
                {
                    for (int i = 0; i < _advancedFilterParameters.Length; i++)
                        AddParameter(command, FilterParameterPrefix + i.ToString(CultureInfo.InvariantCulture), _advancedFilterParameters[i]);
                }
            }
            return command;
        }

        /// <summary>A connection for one query, opened; <paramref name="shared"/> tells that it must stay open.</summary>
        private IDbConnection OpenConnection(out bool shared)
        {
            // CloneConnection may return the very same connection, as for an in-memory database;
            // that one is only opened here and never disposed.
            IDbConnection connection = _provider.CloneConnection(BaseCommand.Connection);
            shared = ReferenceEquals(connection, BaseCommand.Connection);
            // SafeOpen closes a broken connection before opening it, and leaves an open one as it
            // is.
            DbCommandSetDataProviderHelper.SafeOpen(connection);
            return connection;
        }

        private static void ReleaseConnection(IDbConnection connection, bool shared)
        {
            if (!shared)
                connection.Dispose();
        }

        private object ExecuteScalar(string sql, Action<IDbCommand> addParameters)
        {
            bool shared;
            IDbConnection connection = OpenConnection(out shared);
            try
            {
                // The condition parameters are added first, then the caller's, and then the
                // provider's ExecuteDbCommand handlers may replace the command. Whichever command
                // results is the one logged, run and disposed.
                IDbCommand command = CreateCommand(connection, sql, true);
                addParameters?.Invoke(command);
                _provider.OnExecuteDbCommand(ref command);
                _provider.LogExecutedCommand(command);
                using (command)
                {
                    object result = command.ExecuteScalar();
                    // DBNull becomes null, e.g. for SUM over no rows.
                    return result is DBNull ? null : result;
                }
            }
            finally
            {
                ReleaseConnection(connection, shared);
            }
        }

        /// <summary>The rows of the table; each enumeration runs the query again.</summary>
        private IEnumerable<ITableRow> ReadRows()
        {
            // This check runs when Rows is read, because ReadRows itself is not an iterator; the
            // query runs only once the rows are enumerated.
            if (_disposed)
                throw new ObjectDisposedException(TableName);

            if (!IsText)
            {
                // stored procedure: the relation key and the sort order are applied in memory
                IEnumerable<ITableRow> rows = ExecuteReader(CreateCommandFor(BaseCommand.CommandText, false), int.MaxValue);
                if (_keyColumns != null)
                    rows = rows.Where(r => KeyMatches((DbCommandRow)r));
                if (_sort.Count > 0)
                    rows = SortDescriptionHelper.SortRows(rows, _sort);
                return _maximumRecordCount >= 0 ? rows.Take(_maximumRecordCount) : rows;
            }

            // Sorting is added only when SupportsSorting is set. The row limit goes to
            // ExecuteReader, which stops reading once the limit is reached.
            string sql = BuildSelect(_distinct ? "DISTINCT *" : "*", SupportsSorting, null);
            return ExecuteReader(CreateCommandFor(sql, true), _maximumRecordCount >= 0 ? _maximumRecordCount : int.MaxValue);
        }

        private Func<IDbConnection, IDbCommand> CreateCommandFor(string sql, bool addConditionParameters)
        {
            // A factory, because the command can be created only after ExecuteReader has opened
            // its connection.
            return connection => CreateCommand(connection, sql, addConditionParameters);
        }

        private bool KeyMatches(DbCommandRow row)
        {
            object[] values = row.GetValues(_keyColumns);
            for (int i = 0; i < values.Length; i++)
            {
                // Every key column must compare equal through ValuesEqual; the first mismatch
                // rejects the row.
                if (!CrossProviderTableRelation.ValuesEqual(values[i], _keyValues[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// A lazy iterator: the connection opens on the first MoveNext, and the finally block
        /// releases reader, command and connection when the enumeration ends, fails or is disposed
        /// early.
        /// </summary>
        private IEnumerable<ITableRow> ExecuteReader(Func<IDbConnection, IDbCommand> commandFactory, int maximumRows)
        {
            bool shared;
            IDbConnection connection = OpenConnection(out shared);
            IDbCommand command = null;
            IDataReader reader = null;
            bool finished = false;
            // Each reference is cleared after it is released, so a second run of this action, from
            // Dispose or from the finally, finds nothing left to release.
            Action release = () =>
            {
                if (reader != null)
                {
                    // finished is still false only when the consumer stopped early or reading
                    // failed. In that case the command is cancelled first when CancelBeforeClose
                    // is set, and a failing cancel is only logged.
                    if (!finished && _provider.CancelBeforeClose)
                    {
                        try { command.Cancel(); }
                        catch (Exception ex) { _provider.Logger.Debug(LogCategory.DataProvider, "Cancelling the command failed: {0}", ex.Message); }
                    }
                    reader.Dispose();
                    reader = null;
                }
                command?.Dispose();
                command = null;
                if (connection != null)
                {
                    ReleaseConnection(connection, shared);
                    connection = null;
                }
            };
            // Registered before the query runs, so Dispose can end this read even while the
            // consumer pauses between rows.
            lock (_resourceLock)
                _openResources.Add(release);

            try
            {
                command = commandFactory(connection);
                _provider.OnExecuteDbCommand(ref command);
                _provider.LogExecutedCommand(command);
                reader = command.ExecuteReader();

                int fieldCount = reader.FieldCount;
                var names = new string[fieldCount];
                var types = new Type[fieldCount];
                var converters = new FieldValueConverter[fieldCount];
                for (int i = 0; i < fieldCount; i++)
                {
                    names[i] = reader.GetName(i);
                    types[i] = reader.GetFieldType(i);
                    // Converters are looked up once per column, not once per row; a null converter
                    // keeps the value as read.
                    converters[i] = _provider.GetFieldValueConverter(TableName, names[i]);
                }

                int read = 0;
                // The limit is checked before Read, so no extra row is fetched once maximumRows
                // rows have been returned.
                while (read < maximumRows && reader.Read())
                {
                    var columns = new List<ITableColumn>(fieldCount);
                    for (int i = 0; i < fieldCount; i++)
                    {
                        object value = reader.GetValue(i);
                        if (converters[i] != null)
                            value = converters[i](value);
                        columns.Add(new TableColumn(names[i], types[i], value));
                    }
                    read++;
                    yield return new DbCommandRow(this, columns.AsReadOnly());
                }
                finished = true;
            }
            finally
            {
                // The action is removed before it runs, so Dispose cannot pick it up again for
                // this enumeration.
                lock (_resourceLock)
                    _openResources.Remove(release);
                release();
            }
        }

        private ITableRow ReadSchemaRow()
        {
            bool shared;
            IDbConnection connection = OpenConnection(out shared);
            try
            {
                IDbCommand command;
                CommandBehavior behavior;
                if (IsText)
                {
                    // WHERE 1 = 0 returns the column layout and no rows; no condition parameters
                    // are bound because this query holds no markers.
                    command = CreateCommand(connection, "SELECT * FROM (" + BaseCommand.CommandText + ") " + DerivedTableAlias + " WHERE 1 = 0", false);
                    behavior = CommandBehavior.Default;
                }
                else
                {
                    command = CreateCommand(connection, BaseCommand.CommandText, false);
                    // SchemaOnly asks the reader for column information without result rows, since
                    // a stored procedure cannot be wrapped in a SELECT.
                    behavior = CommandBehavior.SchemaOnly;
                }
                _provider.OnExecuteDbCommand(ref command);
                _provider.LogExecutedCommand(command);
                using (command)
                using (IDataReader reader = command.ExecuteReader(behavior))
                {
                    var columns = new List<ITableColumn>(reader.FieldCount);
                    for (int i = 0; i < reader.FieldCount; i++)
                        columns.Add(new TableColumn(reader.GetName(i), reader.GetFieldType(i), DBNull.Value));
                    // Every value is DBNull; the row carries only names and types.
                    return new DbCommandRow(this, columns.AsReadOnly());
                }
            }
            finally
            {
                ReleaseConnection(connection, shared);
            }
        }

        #endregion

        #region IAdvancedFiltering

        /// <summary>
        /// Applies a SQL condition assembled from <see cref="TranslateFilterSyntax"/> parts; its constants are
        /// bound as the parameters LLFP0, LLFP1, … in the order of <paramref name="parameters"/>.
        /// </summary>
        public void ApplyAdvancedFilter(string filter, object[] parameters)
        {
            // An empty filter clears both the filter and its parameters, even for stored
            // procedures.
            if (string.IsNullOrEmpty(filter))
            {
                _advancedFilter = null;
                _advancedFilterParameters = null;
                return;
            }
            if (!IsText)
                throw new ListLabelException("The table '" + TableName + "' is a stored procedure and cannot be filtered.");
            _advancedFilter = filter;
            _advancedFilterParameters = parameters;
        }

        public object TranslateFilterSyntax(LlExpressionPart part, ref object name, int argumentCount, object[] arguments)
        {
            object result = null;
            // When the provider's handler takes the part, its result is returned as it is and the
            // switch below is skipped.
            if (_provider.OnTranslateFilterSyntax(part, argumentCount, ref name, arguments, ref result))
                return result;

            // Argument i as invariant-culture text, or null when it is absent.
            string Arg(int index) => arguments != null && index < arguments.Length ? Convert.ToString(arguments[index], CultureInfo.InvariantCulture) : null;

            switch (part)
            {
                case LlExpressionPart.Boolean:
                case LlExpressionPart.Text:
                case LlExpressionPart.Number:
                case LlExpressionPart.Date:
                    {
                        // For constants, name carries the index of the constant. It is replaced by
                        // the parameter name, and the marker is returned. Example: index 2 gives
                        // the name LLFP2 and, with the default format, the marker @LLFP2, which
                        // binds parameters[2] of ApplyAdvancedFilter.
                        string parameterName = FilterParameterPrefix + Convert.ToInt32(name, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                        name = parameterName;
                        return GetParameterMarker(parameterName);
                    }
                case LlExpressionPart.Field:
                    {
                        string field = Arg(0);
                        if (string.IsNullOrEmpty(field))
                            return null;
                        string column;
                        // Fields of this table may be qualified or not: in table Orders,
                        // "Orders.Amount" and "Amount" both give column Amount, while
                        // "Customers.Name" gives null.
                        if (field.StartsWith(TableName + ".", StringComparison.Ordinal))
                            column = field.Substring(TableName.Length + 1);
                        else if (!field.Contains("."))
                            column = field;
                        else
                            return null;
                        // A column the schema lacks yields null instead of SQL.
                        return GetColumnType(column) == null ? null : QuoteIdentifier(column);
                    }
                case LlExpressionPart.UnaryOperatorSign:
                    return "(-" + Arg(0) + ")";
                case LlExpressionPart.UnaryOperatorNegation:
                    return "(NOT " + Arg(0) + ")";
                case LlExpressionPart.BinaryOperatorAdd:
                    return Binary(Arg(0), "+", Arg(1));
                case LlExpressionPart.BinaryOperatorSubtract:
                    return Binary(Arg(0), "-", Arg(1));
                case LlExpressionPart.BinaryOperatorMultiply:
                    return Binary(Arg(0), "*", Arg(1));
                case LlExpressionPart.BinaryOperatorDivide:
                    return Binary(Arg(0), "/", Arg(1));
                case LlExpressionPart.BinaryOperatorModulo:
                    // Oracle has no % operator, so MOD(a, b) is used there.
                    return _commandType == DbCommandType.OracleCommand ? "MOD(" + Arg(0) + ", " + Arg(1) + ")" : Binary(Arg(0), "%", Arg(1));
                case LlExpressionPart.RelationXor:
                    // XOR is written with AND, OR and NOT only, so each operand appears twice in
                    // the result.
                    return "((" + Arg(0) + " AND NOT " + Arg(1) + ") OR (NOT " + Arg(0) + " AND " + Arg(1) + "))";
                case LlExpressionPart.RelationOr:
                    return Binary(Arg(0), "OR", Arg(1));
                case LlExpressionPart.RelationAnd:
                    return Binary(Arg(0), "AND", Arg(1));
                case LlExpressionPart.RelationEqual:
                    return Binary(Arg(0), "=", Arg(1));
                case LlExpressionPart.RelationNotEqual:
                    return Binary(Arg(0), "<>", Arg(1));
                case LlExpressionPart.RelationGreaterThan:
                    return Binary(Arg(0), ">", Arg(1));
                case LlExpressionPart.RelationGreaterThanOrEqual:
                    return Binary(Arg(0), ">=", Arg(1));
                case LlExpressionPart.RelationLessThan:
                    return Binary(Arg(0), "<", Arg(1));
                case LlExpressionPart.RelationLessThanOrEqual:
                    return Binary(Arg(0), "<=", Arg(1));
                case LlExpressionPart.Function:
                    return TranslateFunction(Convert.ToString(name, CultureInfo.InvariantCulture), arguments, argumentCount);
                default:
                    return null;
            }
        }

        /// <summary>
        /// A null operand makes the result null, so a part that cannot be translated makes every
        /// operation enclosing it null as well.
        /// </summary>
        private static string Binary(string left, string op, string right)
        {
            if (left == null || right == null)
                return null;
            return "(" + left + " " + op + " " + right + ")";
        }

        /// <summary>The SQL for the report functions that have a direct counterpart; null for all others.</summary>
        private string TranslateFunction(string function, object[] arguments, int argumentCount)
        {
            // Null when the arguments are missing, or when fewer of them arrived than
            // argumentCount announces.
            if (arguments == null || argumentCount < 1 || arguments.Length < argumentCount)
                return null;
            string a = Convert.ToString(arguments[0], CultureInfo.InvariantCulture);
            switch ((function ?? string.Empty).ToUpperInvariant())
            {
                case "UPPER$":
                    return "UPPER(" + a + ")";
                case "LOWER$":
                    return "LOWER(" + a + ")";
                case "LEN":
                    // SQL Server and Access name the string length function LEN; the other command
                    // types use LENGTH.
                    return (_commandType == DbCommandType.SqlCommand || _commandType == DbCommandType.AccessCommand ? "LEN(" : "LENGTH(") + a + ")";
                case "ABS":
                    return "ABS(" + a + ")";
                case "ROUND":
                    // The optional second argument, the number of decimals, is passed through as
                    // given.
                    return argumentCount > 1 ? "ROUND(" + a + ", " + arguments[1] + ")" : "ROUND(" + a + ")";
                case "LTRIM$":
                    return "LTRIM(" + a + ")";
                case "RTRIM$":
                    return "RTRIM(" + a + ")";
                case "ALLTRIM$":
                    return "LTRIM(RTRIM(" + a + "))";
                case "ISNULL":
                    return "(" + a + " IS NULL)";
                default:
                    return null;
            }
        }

        #endregion

        #region ISupportNativeAggregateFunctions

        /// <summary>The aggregates whose SQL name is the same in all databases.</summary>
        public bool SupportsNativeAggregateFunction(NativeAggregateFunction function)
        {
            // Stored procedures cannot be wrapped in an aggregate SELECT, so they support no
            // aggregate.
            if (!IsText)
                return false;
            switch (function)
            {
                case NativeAggregateFunction.Avg:
                case NativeAggregateFunction.Count:
                case NativeAggregateFunction.Max:
                case NativeAggregateFunction.Min:
                case NativeAggregateFunction.Sum:
                    return true;
                default:
                    return false;
            }
        }

        private string BuildAggregateSelect(ExecuteNativeAggregateFunctionArguments args, string extraCondition)
        {
            string function = _provider.GetSqlAggregateFunctionName(args.Function);
            // the flag the arguments carry as Distinct is the caller's forceTotalRow: the table aggregates all its rows anyway
            string select = function + "(" + args.Expression + ")";
            // Example: function SUM, expression [Amount], filter [Qty] > @LLFP0 and no extra
            // condition give SELECT SUM([Amount]) FROM (command) LL_T WHERE ([Qty] > @LLFP0). Any
            // relation key, filter and advanced filter conditions come before that one.
            string condition = string.IsNullOrEmpty(args.Filter) ? extraCondition : "(" + args.Filter + ")" + (extraCondition == null ? string.Empty : " AND " + extraCondition);
            return BuildSelect(select, false, condition);
        }

        private void AddAggregateParameters(IDbCommand command, ExecuteNativeAggregateFunctionArguments args)
        {
            // Skipped while an advanced filter is set: that filter's own parameters already use
            // the names LLFP0, LLFP1…, and the aggregate's parameters would repeat them.
            if (args.FilterParameters != null && string.IsNullOrEmpty(_advancedFilter))
            {
                for (int i = 0; i < args.FilterParameters.Length; i++)
                    AddParameter(command, FilterParameterPrefix + i.ToString(CultureInfo.InvariantCulture), args.FilterParameters[i]);
            }
        }

        public object ExecuteNativeAggregateFunction(ExecuteNativeAggregateFunctionArguments args)
        {
            // Unsupported functions and empty expressions throw instead of returning null.
            if (!SupportsNativeAggregateFunction(args.Function) || string.IsNullOrEmpty(args.Expression))
                throw new ListLabelException("The aggregate " + args.Function + " cannot be computed by table '" + TableName + "'.");
            return ExecuteScalar(BuildAggregateSelect(args, null), command => AddAggregateParameters(command, args));
        }

        /// <summary>Checks the call by running it on no rows; a database error becomes the error text.</summary>
        public bool CheckNativeAggregateFunctionSyntax(CheckNativeAggregateFunctionSyntaxArguments args)
        {
            if (!SupportsNativeAggregateFunction(args.Function) || string.IsNullOrEmpty(args.Expression))
                return false;
            try
            {
                // The extra condition 1 = 0 lets the database check the SQL without aggregating
                // any rows.
                ExecuteScalar(BuildAggregateSelect(args, "1 = 0"), command => AddAggregateParameters(command, args));
                return true;
            }
            catch (Exception ex) when (!(ex is OutOfMemoryException))
            {
                // The database's message is handed back as the error text; out-of-memory errors
                // still propagate.
                args.ErrorText = ex.Message;
                return false;
            }
        }

        #endregion

        #region ISupportTableOptions

        public bool SetOption(TableOption option, object value)
        {
            switch (option)
            {
                case TableOption.MaximumRecordCount:
                    // Any negative value removes the limit, while 0 yields no rows and a count of
                    // 0.
                    _maximumRecordCount = Convert.ToInt32(value, CultureInfo.InvariantCulture);
                    return true;
                case TableOption.DistinctQuery:
                    // Distinct adds DISTINCT to the row query and switches Count to the nested
                    // COUNT(*) form.
                    _distinct = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                    return true;
                default:
                    // Unknown options return false and change nothing.
                    return false;
            }
        }

        public bool GetOption(TableOption option, ref object value)
        {
            switch (option)
            {
                case TableOption.MaximumRecordCount:
                    value = _maximumRecordCount;
                    return true;
                case TableOption.DistinctQuery:
                    value = _distinct;
                    return true;
                default:
                    return false;
            }
        }

        #endregion

        /// <summary>
        /// Ends open reads; the master instance also disposes the command and its connection (an in-memory
        /// database connection stays open).
        /// </summary>
        public void Dispose()
        {
            // Repeated calls do nothing.
            if (_disposed)
                return;
            _disposed = true;

            Action[] open;
            lock (_resourceLock)
            {
                // The actions are copied and the list cleared under the lock, then run outside it,
                // so an enumeration finishing at the same time cannot change the list being
                // walked.
                open = _openResources.ToArray();
                _openResources.Clear();
            }
            foreach (Action release in open)
                release();

            // Clones share BaseCommand with the master, so only the master disposes the command
            // and its connection.
            if (IsMasterInstance)
            {
                IDbConnection connection = BaseCommand.Connection;
                if (_provider.CancelBeforeClose)
                {
                    try { BaseCommand.Cancel(); }
                    catch (Exception ex) { _provider.Logger.Debug(LogCategory.DataProvider, "Cancelling the command failed: {0}", ex.Message); }
                }
                BaseCommand.Dispose();
                // An in-memory database's connection is left undisposed, which matches
                // OpenConnection sharing that connection instead of cloning it.
                if (connection != null && !_provider.IsInMemoryDatabase(connection))
                    connection.Dispose();
            }
        }
    }

    /// <summary>A row read by a <see cref="DbCommandWrapper"/>.</summary>
    internal sealed class DbCommandRow : ITableRow
    {
        private readonly DbCommandWrapper _table;

        public DbCommandRow(DbCommandWrapper table, ReadOnlyCollection<ITableColumn> columns)
        {
            _table = table;
            Columns = columns;
        }

        /// <summary>
        /// Whether parent navigation is supported follows the wrapper that read the row.
        /// </summary>
        public bool SupportsGetParentRow => _table.SupportGetParentRow;
        public string TableName => _table.TableName;
        public ReadOnlyCollection<ITableColumn> Columns { get; }

        /// <summary>
        /// Navigation goes back to the wrapper, which holds the provider and builds the relation
        /// condition.
        /// </summary>
        public ITable GetChildTable(ITableRelation relation) => _table.GetChildTable(this, relation);

        public ITableRow GetParentRow(ITableRelation relation) => _table.GetParentRow(this, relation);

        internal object[] GetValues(string[] columnNames)
        {
            var values = new object[columnNames.Length];
            for (int i = 0; i < columnNames.Length; i++)
            {
                // A linear search with an exact, case-sensitive name match; a missing key column
                // raises a structure error rather than giving a null value.
                ITableColumn column = Columns.FirstOrDefault(c => c.ColumnName == columnNames[i]);
                if (column == null)
                    throw new LL_BadDatabaseStructure_Exception(string.Format("The column '{0}' does not exist in table '{1}'.", columnNames[i], TableName));
                values[i] = column.Content;
            }
            return values;
        }
    }
}
