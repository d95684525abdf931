using evrilix.ListLabel24.DataProviders.SqlTokenizer;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>
    /// Provides the ability to use any existing <see href="https://docs.microsoft.com/en-us/dotnet/api/system.data.idbcommand"/>-implementing 
    /// provider as data source for printouts, labels, cards and address lists.<br/>
    /// The provider supports many customizations depending on individual needs, while beeing fast with default settings also.
    /// </summary>
    [DataProviderThreadSafeness(DataProviderThreadSafeness = DataProviderThreadSafeness.Full)]
    public sealed class DbCommandSetDataProvider : IDataProvider, ICanHandleUsedIdentifiers, IDisposable, ISupportsLogger, ISupportsParameters
    {
        private readonly List<ITableRelation> _relations = new List<ITableRelation>();
        private readonly List<ITable> _tables = new List<ITable>();
        private readonly List<DbCommandWrapper> _tempTables = new List<DbCommandWrapper>();
        private readonly object _tempTableLocker = new object();
        private readonly DefaultParameterBinder _parameterBinder = new DefaultParameterBinder();
        /// <summary>
        /// Maps a physical table name to its schema; only filled when PrefixTableNameWithSchema is
        /// off.
        /// </summary>
        internal Dictionary<string, string> TableSchemas = new Dictionary<string, string>();
        /// <summary>
        /// Maps a registered table name to its schema and physical table name; stored procedures
        /// have no entry.
        /// </summary>
        internal Dictionary<string, KeyValuePair<string, string>> LocalizedTableNames = new Dictionary<string, KeyValuePair<string, string>>();
        internal Dictionary<string, string> ColumnAliases = new Dictionary<string, string>();

        // table cloning cache (used only if MinimalSelect is true)
        internal Dictionary<ITableRelation, CachedRelationQuery> SqlChildQueryMap = new Dictionary<ITableRelation, CachedRelationQuery>();
        internal Dictionary<ITableRelation, CachedRelationQuery> SqlParentQueryMap = new Dictionary<ITableRelation, CachedRelationQuery>();
        /// <summary>
        /// Keyed by the final table name, which is schema-prefixed when prefixing is on. Holds a
        /// clone per table that is used for parameter binding and disposed with the provider.
        /// </summary>
        internal Dictionary<string, IDbCommand> CommandMap = new Dictionary<string, IDbCommand>();
        /// <summary>
        /// Parameter marker format per connection type, filled by PopulateParameterFormatMap.
        /// </summary>
        internal Dictionary<Type, string> ParameterFormatMap = new Dictionary<Type, string>();
        internal Dictionary<string, ITableRow> SchemaRowCache = new Dictionary<string, ITableRow>();
        internal readonly object SchemaRowCacheLock = new object();
        /// <summary>
        /// Names of tables whose command parameters have already been bound.
        /// </summary>
        private readonly List<string> _tablesWithResolvedParameters = new List<string>();

        public DbCommandSetDataProvider()
        {
            // set defaults to current default settings

            UseJoinsForParentRow = true;
            CaseSensitive = true;
            CancelBeforeClose = true;
            SupportGetCount = true;
            SupportSorting = true;
            MinimalSelect = true;
            ColumnCaching = true;
            SupportGetParentRow = true;
            // Accepts letters, digits, space, tab, dot, hyphen, underscore, $, % and &. Quotes,
            // brackets and semicolons fail the match.
            RegExForTableName = @"^[\p{L}\p{N} \.\-_\$%&\t]+$";
        }

        internal Delegate IdentifierModificator { get; set; }

        private bool _minimalSelect;

        private bool _disposed;

        /// <summary>
        /// A regular expression that allows to validate table identifiers for common error and to be protected from SQL injection.<br/>
        /// If this property is set to null, the above mentioned processings are skipped; Be aware that this suppresses the check that ensures 
        /// that the data provider only uses allowed columns and tables without remembering it when using query caching (MinimalSelect).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public string RegExForTableName { get; set; }

        #region Provider properties

        /// <summary>
        /// Determines whether search requests for individual rows return the complete data set <em>or</em> whether the request will be modified to transmit a minimal amount information (on by default).<br/>
        /// Reducing the data volume will improve performance and reduce network traffic, but it will restrict the provider from being able to perform cached requests for related rows.<br/>
        /// In detail, this setting will modify the generated SQL query, replacing <c>SELECT *</c> with only a few columns (count(\*) for <see cref="SupportGetCount"/>), along with a sorting only if needed. The provider will use only the first result row in all use cases.
        /// </summary>
        public bool MinimalSelect
        {
            get { return _minimalSelect; }
            set
            {
                // This overwrites the value on every table already added, including tables for
                // which AddCommand forced it off. Tables added later take the value in AddCommand.
                _minimalSelect = value;

                foreach (DbCommandWrapper item in _tables)
                {
                    item.MinimalSelect = value;
                }
            }
        }

        /// <summary>
        /// Expose <see cref="SupportLevelReader.SupportGetParentRow"/> in the data provider class.
        /// </summary>
        public bool SupportGetParentRow { get; set; }

        /// <summary>
        /// Expose <see cref="SupportLevelReader.SupportSorting"/> in the data provider class.
        /// </summary>
        public bool SupportSorting { get; set; }

        /// <summary>
        /// Expose <see cref="SupportLevelReader.SupportGetCount"/> in the data provider class.
        /// </summary>
        public bool SupportGetCount { get; set; }

        /// <summary>
        /// Allows to disable case-insensitive ordering for the provider when using <c>MinimalSelect</c>.<br/>
        /// Notice: <em>Report projects will need to refresh the data manually like before and this setting ideally should not be changed midway in a project.</em>
        /// <remarks>Data report projects based on earlier versions of this provider will need to refresh the data manually like before.</remarks>
        /// </summary>
        public bool CaseSensitive { get; set; }

        /// <summary>
        /// Replaces correlated subqueries with LEFT JOINs for looking up the parent row. Beware side effects, check the wiki documentation for this &rarr; join queries are not always faster and depending on your data sources results may differ from expectation.
        /// </summary>
        public bool UseJoinsForParentRow { get; set; }

        internal bool UseMsAccessSqlSyntax { get; set; }

        /// <inherit />
        public bool SupportsAnyBaseTable
        {
            get { return true; }
        }

        /// <summary>
        /// By default, this provider will use a Schema-qualified identifier for tables to avoid conflicts.<br/>
        /// Because very few data providers do not support these names, you may disable schema qualified identifiers and rely on unqualified names.
        /// </summary>
        public bool PrefixTableNameWithSchema { get; set; }

        /// <summary>
        /// Configures this provider to call a <see cref="IDbCommand.Cancel"/> on provided commands prior to calling <see cref="IDbCommand.Dispose"/>.<br/>
        /// By default, this is done in case the query was not cleaned up properly before (for example if a print call is cancelled, a command might still run).
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public bool CancelBeforeClose { get; set; }

        /// <summary>
        /// Determines if the provider disposes the provided <see cref="IDbCommand"/> and <see cref="IDbConnection"/> when it is disposed.<br/>
        /// Usually, this is enabled only when using multiple table sets and if these disposable elements are not reused.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public bool DisposeCommand { get; set; }

        /// <summary>
        /// Dynamically describe columns based on the result of the executed query when using the <see cref="MinimalSelect" /> setting. This configures the provider to look for the return type that the query returns and fills in meta data that is otherwise provided by querying the schema using bullet proof statements.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool ColumnCaching { get; set; }
        #endregion Provider properties

        /// <summary>
        /// Exposes a list of all tables (as <see cref="ITable"/> interface implementations) that make up this provider.
        /// </summary>
        ReadOnlyCollection<ITable> IDataProvider.Tables
        {
            get { return _tables.AsReadOnly(); }
        }

        /// <summary>
        /// Exposes a list of all relations (as <see cref="ITableRelation"/> interface implementations) between the individual tables.
        /// </summary>
        ReadOnlyCollection<ITableRelation> IDataProvider.Relations
        {
            get { return _relations.AsReadOnly(); }
        }

        /// <summary>
        /// If only you can be sure that no user input can ever reach the database via the query, you can set this property to <c>true</c> to make the provider omit pre-validating table identifiers to some extent.
        /// </summary>
        /// <remarks>Setting this property to <c>true</c> allows for unlimited freedom in identifier schema/name/relationColumn and surpresses validation by <see cref="RegExForTableName"/>. Still be aware that the provider might produce unexpected results when your tables names contain exotic characters that cause the tokenizer to fail !</remarks>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public bool DisableIdentifierValidation { get; set; }

        
        /// <summary>
        /// Provides access to the logger passed to this instance, or to the logger set using LlCore.SetTargetLogger.
        /// Returns a dummy logger that does nothing if none of these sources is available.
        /// </summary>
        internal ILlLogger Logger
        {
            get { return _logger ?? LoggingHelper.LlCoreDebugOutputLogger; }
        }

        // the logger assigned to this provider, or null if none assigned
        private ILlLogger _logger;

        /// <summary>
        /// Allows to set a logger to use. You can decide whether to override previous logger instances or not. If overriden, previous logger settings will be lost.
        /// </summary>
        /// <param name="logger">The logger instance you would like to use.</param>
        /// <param name="overrideExisting">Whether the passed logger shall override a previously passed logger that already defined an other context.</param>
        public void SetLogger(ILlLogger logger, bool overrideExisting)
        {
            // A logger is taken when none is set yet or when overriding. Passing null with
            // overrideExisting brings back the fallback returned by Logger.
            if ((_logger == null) | overrideExisting)
                _logger = logger;
        }

        #region Tables/Commands/Queries

        #region Interface implementations

        /// <summary>
        /// Adds a <see cref="IDbCommand"/> as a table with given identifier (<paramref name="tableName" />). The <paramref name="command"/> is used directly, it will not be disposed.<br />
        /// Identifiers must not contain quotes or tabulations, and there must not be more than one table per identifier per provider, since this is used to look up child table entries.
        /// </summary>
        /// <param name="command">A command that returns a <see cref="IDataReader" /> when <see cref="IDbCommand.ExecuteReader()"/> is called on this instance. Any option like <see cref="IDbCommand.CommandTimeout"/> or <see cref="IDbCommand.CommandType"/> is observed, so a <see cref="IDbCommand.CommandType"/> of <see cref="CommandType.StoredProcedure"/> is supported for example.</param>
        /// <param name="tableName">An indentifier.</param>
        /// <param name="identifierDelimiterFormat">This defines how identifiers should be delimited for the provider internal queries. The default value is SQL standard <c>"\"{0}\""</c>, but some providers need a different format - square brackets <c>"[{0}]"</c> or a parameter such as <c>"`{0}`"</c>. Use <c>"{0}"</c> if you want no identifiers delimited at all. If null, a valid delimiter is detected automatically.</param>
        /// <param name="parameterMarkerFormat">This defines the prefix used for parameters by the provider. Some providers require a different prefix, default is "@{0}". If null, a valid format is detected automatically.</param>
        public void AddCommand(IDbCommand command, string tableName, string identifierDelimiterFormat, string parameterMarkerFormat)
        {
            // A null command fails here, before the argument checks below.
            Logger.Info(LogCategory.DataProvider,
                "AddCommand(Name: '{1}'), MinimalSelect={2}\r\n   --> SQL Template: {0}",
                command.CommandText, tableName, MinimalSelect);

            if (command.Connection == null)
                throw new ArgumentException("The passed IDbCommand cannot be used without a valid IDbConnection assigned.");
            if (string.IsNullOrEmpty(tableName))
                throw new ArgumentNullException(nameof(tableName), "Please provide a valid table name.");

            // prepare for API access ...
            command.CommandText = command.CommandText.TrimEnd(';');

            // This is a local copy, so forcing MinimalSelect off for one table leaves the provider
            // setting alone.
            bool minimalSelect = MinimalSelect;
            var commandType = GetCommandType(command);

            if (commandType == DbCommandType.AdomdCommand)
            {
                minimalSelect = false;
                Logger.Warn(LogCategory.DataProvider, "Overriding MinimalSelect to false for this table, AdomdCommands cannot be parsed.");
            }

            var manuallyMappedUserDefinedAliases = new Dictionary<string, string>();
            ITokenizedSqlQuery tokenizedSql = null;
            
            // Stored procedures are not tokenized: tokenizedSql stays null, no physical name or
            // schema is recorded, and identifierDelimiterFormat is passed on unchanged.
            if (command.CommandType != CommandType.StoredProcedure)
            {
                string physicalTableName = tableName;
                string physicalTableSchema = null;

                // If no delimiter format has been set, detect it as AddCommand(command, tableName)
                // does. (setting this to "{0}" disables the feature.)
                if (string.IsNullOrEmpty(identifierDelimiterFormat))
                    identifierDelimiterFormat = command.Connection is OleDbConnection ? "[{0}]" : "\"{0}\"";
                string identifierRegEx = GetIdentifierPattern(identifierDelimiterFormat);
                
                tokenizedSql = TokenizeSql(command.CommandText, identifierRegEx, tableName);
                
                // Schema and name are taken from the FROM clause only with MinimalSelect.
                // Otherwise the physical name stays the given table name and the schema stays
                // null.
                if (tokenizedSql.SuccessfullyParsed)
                {
                    // try to extract the schema and table name, and if the schema we found before
                    // doesn't match up with the schema we found now, then throw an error.
                    if (minimalSelect)
                        ExtractSchemaAndName(tokenizedSql.From, identifierRegEx, ref physicalTableName, ref physicalTableSchema);
                }
                else
                {
                    minimalSelect = false;
                    Logger.Warn(LogCategory.DataProvider, "Overriding MinimalSelect to false, SQL cannot be parsed: \n{0}", command.CommandText);
                }
                
                // For example, schema dbo and table name Orders give dbo.Orders. This prefixed
                // name is the key in LocalizedTableNames and CommandMap and the wrapper's name, so
                // relations and GetTable must use it.
                if (PrefixTableNameWithSchema && !string.IsNullOrEmpty(physicalTableSchema))
                    tableName = physicalTableSchema + "." + tableName;
                
                // Without schema prefixes, each physical table name must map to one schema across
                // all added commands, since the unqualified name is then the only key. A null
                // schema counts as a value, so a table first seen without a schema and later with
                // dbo throws.
                if (!PrefixTableNameWithSchema)
                {
                    string existingSchemaForPhysicalTableName;
                    if (TableSchemas.TryGetValue(physicalTableName, out existingSchemaForPhysicalTableName))
                    {
                        if (existingSchemaForPhysicalTableName != physicalTableSchema)
                            throw new ListLabelIdenticalTableNamesException(physicalTableName);
                    }
                    else
                        TableSchemas.Add(physicalTableName, physicalTableSchema);
                }

                // if the table is present already, do not go forward
                if (LocalizedTableNames.ContainsKey(tableName))
                    throw new ListLabelIdenticalTableNamesException(tableName);

                // note the requested table name what we will be looking up later
                LocalizedTableNames.Add(tableName, new KeyValuePair<string, string>(physicalTableSchema, physicalTableName));
                
                // A failure here is only logged; the table is still added with whatever aliases
                // were collected.
                try
                {
                    // extract any user-defined aliases from the SQL
                    tokenizedSql.ExtractUserDefinedAliasesTo(manuallyMappedUserDefinedAliases);
                }
                catch (ListLabelException ex)
                {
                    Logger.Warn(LogCategory.DataProvider, "Extracting user defined aliases failed, check the query syntax for command {0}. Message: {1}", command.CommandText, ex.Message);
                }
            }

            // a table will be identified by tableName - otherwise none or the runtime may get in trouble
            var newTable = new DbCommandWrapper(this, CloneCommand(command), tokenizedSql, tableName, identifierDelimiterFormat, GetCommandType(command), manuallyMappedUserDefinedAliases);
            // from now on, don't access the command but always use newTable.BaseCommand which is a dedicated copy

            // honor settings from current dataprovider instance
            newTable.SupportGetParentRow = this.SupportGetParentRow;
            newTable.SupportsSorting = this.SupportSorting;
            newTable.SupportsCount = this.SupportGetCount;
            // This may differ from the provider setting when parsing failed or the command is an
            // AdomdCommand.
            newTable.MinimalSelect = minimalSelect;

            // this is a table added by the user so we set the flag
            // identificator used to determine wether this is a master item
            newTable.IsMasterInstance = true;

            _tables.Add(newTable); // not via tableName to prevent 3-4 lookups
            // The wrapper and CommandMap each get their own clone, so each holds its own
            // connection unless it is an in-memory one. For stored procedures this is the only
            // duplicate-name check, and it throws ArgumentException for a repeated name.
            CommandMap.Add(tableName, CloneCommand(command));

            // This reads the caller's connection, so it has to run before the command is disposed
            // below.
            PopulateParameterFormatMap(command, parameterMarkerFormat);

            // Both clones exist by now; the caller's command is not used after this point.
            if (DisposeCommand)
                command.Dispose();
        }

        /// <summary>
        /// Adds a <see cref="IDbCommand"/> as a table with given identifier (<paramref name="tableName" />). The <paramref name="command"/> is used directly, it will not be disposed.<br />
        /// Identifiers must not contain quotes or tabulations, and there must not be more than one table per identifier per provider, since this is used to look up child table entries.
        /// </summary>
        /// <remarks>This is an Interface method from <see cref="IDataProvider"/> implemented in a type-specific way: The identifier format is chosen 
        /// based on the<see cref="IDbCommand"/> type. By default, no change to the fields's name in the report is made.</remarks>
        /// <param name="command">A command that returns a <see cref="IDataReader" /> when <see cref="IDbCommand.ExecuteReader()"/> is called on this instance. Any option like <see cref="IDbCommand.CommandTimeout"/> or <see cref="IDbCommand.CommandType"/> is observed, so a <see cref="IDbCommand.CommandType"/> of <see cref="CommandType.StoredProcedure"/> is supported for example.</param>
        /// <param name="tableName">An indentifier.</param>
        public void AddCommand(IDbCommand command, string tableName)
        {
            // OLE DB connections get bracket delimiters, and all others get SQL-standard double
            // quotes. The parameter marker is always detected.
            if (command.Connection is OleDbConnection)
                AddCommand(command, tableName, "[{0}]", null);
            else
                AddCommand(command, tableName, "\"{0}\"", null);
        }

        /// <summary>
        /// Adds a relation between two existing tables (of type <see cref="IDbCommand"/>) by given identifiers, using given (referenced) columns. The tables must be identified by identifiers for which a <see cref="IDbCommand"/> has been added via <see cref="AddCommand(System.Data.IDbCommand,string)"/> or <see cref="AddCommand(System.Data.IDbCommand,string,string,string)"/>.
        /// </summary>
        /// <param name="relationName">An indentifier for the relation.</param>
        /// <param name="parentTableName">A reference to an existing command-defined table (the parent).</param>
        /// <param name="childTableName">A reference to an existing command-defined table (the child).</param>
        /// <param name="parentColumnName">A column name identifier from the parent table.</param>
        /// <param name="childColumnName">A column name identifier from the child table.</param>
        public void AddRelation(string relationName, string parentTableName, string childTableName, string parentColumnName, string childColumnName)
        {
            AddRelation(relationName, parentTableName, childTableName, parentColumnName, childColumnName, null, null);
        }

        /// <summary>
        /// Adds a relation between two existing tables (of type <see cref="IDbCommand"/>) by given identifiers, using given (referenced) columns. The tables must be identified by identifiers for which a <see cref="IDbCommand"/> has been added via <see cref="AddCommand(System.Data.IDbCommand,string)"/> or <see cref="AddCommand(System.Data.IDbCommand,string,string,string)"/>.
        /// </summary>
        /// <param name="relationName">An indentifier for the relation.</param>
        /// <param name="parentTableName">A reference to an existing command-defined table (the parent).</param>
        /// <param name="childTableName">A reference to an existing command-defined table (the child).</param>
        /// <param name="parentColumnName">A column name identifier from the parent table.</param>
        /// <param name="childColumnName">A column name identifier from the child table.</param>
        /// <param name="parentTableSchema">The schema of the parent table, or null if identifiers are not schema-qualified</param>
        /// <param name="childTableSchema">The schema of the child table, or null if identifiers are not schema-qualified</param>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public void AddRelation(string relationName, string parentTableName, string childTableName, string parentColumnName, string childColumnName, string parentTableSchema, string childTableSchema)
        {
            Logger.Info(LogCategory.DataProvider, "AddRelation('{0}': [{1}].{2}.{3} <-> [{4}].{5}.{6})",
                relationName, parentTableSchema, parentTableName, parentColumnName, childTableSchema, childTableName, childColumnName);

            if (!DisableIdentifierValidation && RegExForTableName != null)
            {
                // Every table and column name, and each schema that is not null, must match
                // RegExForTableName (unless it is null) before the relation is stored.
                Regex patternChecker = new Regex(this.RegExForTableName, RegexOptions.CultureInvariant);
                // Validate physical tablename, column names and schemata
                if (!patternChecker.IsMatch(parentTableName) || !patternChecker.IsMatch(childTableName) || !patternChecker.IsMatch(parentColumnName) || !patternChecker.IsMatch(childColumnName)
                    || (parentTableSchema != null && !patternChecker.IsMatch(parentTableSchema))
                    || (childTableSchema != null && !patternChecker.IsMatch(childTableSchema)))
                    throw new LL_BadDatabaseStructure_Exception("Table, column and schema names must not contain special characters or quotes.");
            }

            // Relation names must be unique; the comparison is ordinal and case-sensitive.
            if (_relations.FindIndex(rel => rel.RelationName == relationName) != ListFindNotFound)
                throw new LL_BadDatabaseStructure_Exception("A relation with the name '" + relationName + "' has been defined already. Use a unique name for each relation.");

            var newRelation = new DbCommandTableRelation(relationName, parentTableName, childTableName, parentColumnName, childColumnName)
                                  {
                                      ParentTableSchema = parentTableSchema,
                                      ChildTableSchema = childTableSchema,
                                      PhysicalChildTableName = childTableName,
                                      PhysicalParentTableName = parentTableName
                                  };

            KeyValuePair<string, string> childMap;
            // When the child was added by AddCommand with a query, the schema and physical name
            // taken from its FROM clause replace the values passed here. Lookup uses the exact key
            // AddCommand stored, which is schema-prefixed when PrefixTableNameWithSchema is on.
            if (LocalizedTableNames.TryGetValue(childTableName, out childMap))
            {
                newRelation.ChildTableSchema = childMap.Key;
                newRelation.PhysicalChildTableName = childMap.Value;
            }
            else
                newRelation.PhysicalChildTableName = childTableName;

            KeyValuePair<string, string> parentMap;
            if (LocalizedTableNames.TryGetValue(parentTableName, out parentMap))
            {
                newRelation.ParentTableSchema = parentMap.Key;
                newRelation.PhysicalParentTableName = parentMap.Value;
            }
            else
                newRelation.PhysicalParentTableName = parentTableName;

            // With prefixing, ParentTableName and ChildTableName must match the keys registered by
            // AddCommand: a name registered already (such as dbo.Orders) stays, any other becomes
            // "schema.table" built from the passed schema and name; for example, dbo and Orders
            // give dbo.Orders.
            if (PrefixTableNameWithSchema)
            {
                if (string.IsNullOrEmpty(parentTableSchema) && string.IsNullOrEmpty(newRelation.ParentTableSchema))
                    throw new ListLabelException("Parent table schema must be neither null nor empty");

                if (!LocalizedTableNames.ContainsKey(parentTableName))
                    newRelation.ParentTableName = parentTableSchema + "." + parentTableName;

                if (string.IsNullOrEmpty(childTableSchema) && string.IsNullOrEmpty(newRelation.ChildTableSchema))
                    throw new ListLabelException("Child table schema must be neither null nor empty");

                if (!LocalizedTableNames.ContainsKey(childTableName))
                    newRelation.ChildTableName = childTableSchema + "." + childTableName;
            }
            _relations.Add(newRelation);
        }

        #region IDataProvider member methods

        #region IDataProvider GetTable/GetRelation overloads

        /// <inherit />
        ITable IDataProvider.GetTable(string tableName)
        {
            foreach (DbCommandWrapper table in _tables)
            {
                if (table.TableName == tableName)
                {
                    // Command parameters are handed to the binder once per table name, on first
                    // request rather than in AddCommand, under a lock as GetTable may run on
                    // several threads. CommandMap always has an entry here, because AddCommand
                    // adds to both collections.
                    lock (_tablesWithResolvedParameters)
                    {
                        if (!_tablesWithResolvedParameters.Contains(tableName))
                        {
                            // the parameters of the command will not have been processed by LL because they were part of the command, not the provider
                            // so we need to do it on first access of the table
                            var tableCommand = CommandMap[tableName];

                            // the base command was saved in the CommandMap, so this will actually work
                            BuildDatasourceParametersForCommandParameters(tableCommand);
                            
                            _tablesWithResolvedParameters.Add(tableName);
                        }
                    }
                    // Each caller gets a clone, so the master instance in _tables is never handed
                    // out.
                    return table.Clone();
                }
            }

            // An unknown name gives null, as it does in GetRelation.
            return null;
        }

        private void BuildDatasourceParametersForCommandParameters(IDbCommand command)
        {
            if (command.Parameters.Count > 0)
            {
                foreach (IDbDataParameter parameter in command.Parameters)
                {
                    // Each parameter is bound through its Value property.
                    this._parameterBinder.BindProperty(parameter, nameof(parameter.Value), null);
                }
            }
        }

        /// <inherit />
        ITableRelation IDataProvider.GetRelation(string relationName)
        {
            foreach (ITableRelation relation in _relations)
            {
                if (relation.RelationName == relationName)
                {
                    return relation;
                }
            }

            return null;
        }

        internal Dictionary<string, string> GetUserDefinedAliases(string tableName)
        {
            foreach (DbCommandWrapper table in _tables)
            {
                if (table.TableName == tableName)
                {
                    // This returns the master table's dictionary itself, not a copy, and null for
                    // an unknown name.
                    return table.UserDefinedAliases;
                }
            }

            return null;
        }

        #endregion

        #endregion

        #endregion

        #endregion

        #region hidden

        ~DbCommandSetDataProvider()
        {
            // From the finalizer only the disposed flag is set. Commands and tables are left alone
            // because they may already have been finalized.
            Dispose(false);
        }

        /// <summary>
        /// Disposes all tables and provider-bound resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Repeated calls do nothing.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Meta commands created with AddCommand
                    foreach (var command in CommandMap.Values)
                    {
                        // These are the clones held in CommandMap; the caller's own commands are
                        // never disposed here.
                        command.Dispose();
                    }

                    // Own commands created on first DB read operations
                    foreach (var table in _tables)
                    {
                        ((DbCommandWrapper)table).Dispose();
                    }

                    // Temporarily created actual tables (like WITH/Common Table Expression)
                    lock (_tempTableLocker)
                    {
                        // The loop ends only when disposing an entry removes it from _tempTables.
                        // RemoveTempTable can do that from inside this lock because Monitor locks
                        // are reentrant on the same thread. A Dispose that leaves its entry in the
                        // list would keep this loop running forever.
                        while (_tempTables.Count > 0)
                        {
                            _tempTables[0].Dispose();
                        }
                    }
                }

                _disposed = true;
            }
        }

        #endregion

        #region Events

        #region ExecuteDbCommand

        /// <summary>
        /// Occurs when the datasource is executing a command and allows to customize command params such as <see cref="IDbCommand.CommandTimeout"/> or <see cref="IDbCommand.CommandType"/>.
        /// </summary>
        public event EventHandler<ExecuteDbCommandEventArgs> ExecuteDbCommand;
        #endregion

        #region TranslateFilterSyntax

        /// <summary>
        /// Occurs when a LL formula is translated to SQL in a way that allows users of this data provider to customize  SQL aggregate functions.
        /// </summary>
        public event EventHandler<TranslateFilterSyntaxEventArgs> TranslateFilterSyntax;

        #endregion

        #region Private OnXX methods-helpers
        /// <summary>
        /// Returns the name of the current aggregate function, optionally asking an external function by triggering the GetNativeAggregateFunctionName event.
        /// </summary>
        internal event EventHandler<GetNativeAggregateFunctionNameEventArgs> GetNativeAggregateFunctionName;

        internal string GetSqlAggregateFunctionName(NativeAggregateFunction function)
        {
            // Copying the handler to a local keeps it stable if a subscriber is removed between
            // the check and the call. Without a handler, the enum member's name is used in upper
            // case. With one, PhysicalName is returned as the handler left it, even if null.
            var eh = GetNativeAggregateFunctionName;
            if (eh == null)
                return function.ToString().ToUpperInvariant();

            var args = new evrilix.ListLabel24.DataProviders.GetNativeAggregateFunctionNameEventArgs(function);
            eh(this, args);

            return args.PhysicalName;
        }

        /// <summary>
        /// Raises the ExecuteDbCommnad event and returns the corresponding DbCommand or the request.
        /// The parameter passed is the command that the provider generates, but users may specifiy another command in the event handler.
        /// </summary>
        /// <param name="command">Thhe provider will pass the command that it generates as a parameter, but users can set another object to return instead.</param>
        internal void OnExecuteDbCommand(ref IDbCommand command)
        {
            // A handler may replace the command; the caller then runs whatever args.Command holds.
            var eh = ExecuteDbCommand;
            if (eh != null)
            {
                var args = new ExecuteDbCommandEventArgs(command);
                eh(this, args);

                command = args.Command;
            }
        }

        /// <summary>
        /// Raises the TranslateFilterSyntax event, indicating whether the function (given as parameters) has been handled by users - if so, no LL-to-SQL translation will be done by the provider.
        /// </summary>
        /// <param name="part">The part as LL formula that the provider has found.</param>
        /// <param name="argumentCount">The provider uses this parameter to indicate how many arguments the LL formula part should have.</param>
        /// <param name="name">The provider passes the name used in LL formula like <c>COUNT</c>. Users can adjust the name, e.g. to <c>uppper</c>, and it will be used when translating to SQL.</param>
        /// <param name="arguments">The provider passes any arguments used in the LL formula for this function, and users can alter them before translation to SQL.</param>
        /// <param name="result">Users may optionally set a result which will be used instead of building an SQL string.</param>
        /// <returns><c>True</c> if user code has handled the translation, <c>false</c> if not and the provider will do a translation.</returns>
        internal bool OnTranslateFilterSyntax(LlExpressionPart part, int argumentCount, ref object name, object[] arguments, ref object result)
        {
            // Without a handler, name and result are left untouched and the provider does the
            // translation itself.
            EventHandler<TranslateFilterSyntaxEventArgs> eh = TranslateFilterSyntax;
            if (eh != null)
            {
                var args = new TranslateFilterSyntaxEventArgs(part, argumentCount, name, arguments, result);
                eh(this, args);
                name = args.Name;
                result = args.Result;
                return args.Handled;
            }
            return false;
        }
        #endregion

        #endregion

        #region ICanHandleUsedIdentifiers

        /// <summary>
        /// If only used identifiers (column names) are needed in your data sources (for example if it calls an API to get the data), you can apply the settings to 
        /// make <em>only</em> them visible to LL at design time and having them named exactly as their native counterparts.<br/>
        /// To use this feature, simply implement <see cref="ICanHandleUsedIdentifiers"/> for your data provider. In this case, the provider will return all possible 
        /// columns from its tables as <see cref="IField"/> descriptors in <see cref="ITable.GetFields()"/>, and will reduce the ones that will actually be transmitted 
        /// to those listed by <see cref="ICanHandleUsedIdentifiers.UsedIdentifiers"/>.<br/>
        /// These collection can contain the fields of any table, minus any to navigate from table to child table.
        /// </summary>
        /// <param name="identifiers">An enumerable of fully qualified identifier names as expected in the current <see cref="IDbCommand.CommandText"/>. If no identifiers are qualified, use only unqualified field names.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SetUsedIdentifiers(ReadOnlyCollection<string> identifiers)
        {
            // passed identifiers are the top-level field names and all subtable field and relation names (without table prefix)

            // an issue with LL user design is a device where the command text is not used at design time
            // to improve LL's runtime performance, design device strings and native command schemas are cached
            // consequently, the cached field and relation names need to be cleared beforehand
            SqlChildQueryMap.Clear();
            SqlParentQueryMap.Clear();
        }
        #endregion

        #region Helper methods

        #region Conditional code (Trace/EventSource)

        internal void LogExecutedCommand(IDbCommand command)
        {
            // This is checked first so parameters are only enumerated when debug output for this
            // category is wanted.
            if (Logger.WantOutput(LogLevels.Debug, LogCategory.DataProvider))
            {
                Logger.Debug(LogCategory.DataProvider, "Executing database command {0}", command.CommandText);
                if (command.Parameters.Count > 0)
                {
                    Logger.Debug(LogCategory.DataProvider, "Parameters:");
                    // Parameters must derive from DbParameter, or the cast in this loop throws.
                    foreach (DbParameter p in command.Parameters)
                    {
                        Logger.Debug(LogCategory.DataProvider, "{0} -> {1}", p.ParameterName, p.Value?.ToString() ?? "(null)");
                    }
                    Logger.Debug(LogCategory.DataProvider, "-----------");
                }
            }
        }

        #endregion

        #region Command Management
        internal void AddTempTable(DbCommandWrapper table)
        {
            // _tempTables is shared by tables that may run on other threads, so every access goes
            // through _tempTableLocker.
            lock (_tempTableLocker)
            {
                _tempTables.Add(table);
            }
        }

        internal void RemoveTempTable(DbCommandWrapper table)
        {
            lock (_tempTableLocker)
            {
                _tempTables.Remove(table);
            }
        }

        #endregion

        #region Language extensions (string.IndexOf 0 is not too intuitive IMO)

        private const int ListFindNotFound = -1;

        #endregion

        #region startup tooling bits of the code - often unordered

        /// <summary>
        /// Determines the kind of database behind a command by its type and the connection string.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        internal static DbCommandType GetCommandType(IDbCommand command)
        {
            // Requires a command with a connection. Order matters: SQL Server is recognized first,
            // also through native-client OLE DB or ODBC connection strings, before the Jet/ACE and
            // class-name checks.
            var commandClrType = command.GetType();
            string connectionString = command.Connection.ConnectionString.ToUpperInvariant();

            // The connection string is upper-cased, and for the provider test also stripped of
            // spaces, so "Provider = SQLNCLI11" matches.
            if (commandClrType == typeof(SqlCommand) || connectionString.Contains("SQL SERVER NATIVE CLIENT") || connectionString.Replace(" ", string.Empty).Contains("PROVIDER=SQLNCLI"))
                return DbCommandType.SqlCommand;

            // Compared by full type name, so no reference to the MySQL assembly is needed.
            if (command.Connection.GetType().FullName.Equals("MySql.Data.MySqlClient.MySqlConnection"))
                return DbCommandType.MySqlCommand;

            if (connectionString.Contains("MICROSOFT.JET.OLEDB") || connectionString.Contains("MICROSOFT.ACE.OLEDB"))
                return DbCommandType.AccessCommand;

            // These match the class name only, in any namespace.
            if (commandClrType.Name == "AdomdCommand")
                return DbCommandType.AdomdCommand;

            if (commandClrType.Name == "NpgsqlCommand")
                return DbCommandType.PostgresSQLCommand;

            if (commandClrType.Name == "OracleCommand")
                return DbCommandType.OracleCommand;

            return DbCommandType.Generic;
        }

        /// <summary>
        /// Fills physicalTableName and physicalSchema from the FROM part of a tokenized query;
        /// values it cannot determine keep what the caller passed in. Throws when an extracted name
        /// or schema fails RegExForTableName.
        /// </summary>
        private void ExtractSchemaAndName(string fromToken, string identifierPattern, ref string physicalTableName, ref string physicalSchema)
        {
            bool validateIdentifiers = !DisableIdentifierValidation && RegExForTableName != null;

            // query is like this:
            // SELECT * FROM any_schema.table identifier ...
            // or
            // SELECT * FROM (select ...) identifier ...

            // strip identifier
            fromToken = fromToken.Trim();
            // Only the text after the last " AS " (with the spaces, in any case) is parsed
            // further; for example, "(SELECT ...) AS parent" continues with "parent". The
            // recursive call validates that part itself, and this call validates the result again
            // below.
            int identifierPos = fromToken.LastIndexOf(" AS ", StringComparison.OrdinalIgnoreCase);

            // if not found, we accept the table name as it is
            if (identifierPos != -1)
            {
                ExtractSchemaAndName(fromToken.Substring(identifierPos + " AS ".Length), identifierPattern, ref physicalTableName, ref physicalSchema);
            }
            else
            {
                // Zero matches means the token is not written in the configured delimiters, as
                // with dbo.Orders under "\"{0}\"". It is then split at dots instead.
                var matches = Regex.Matches(fromToken, identifierPattern);

                // case: no matches at all, use fromToken = table name
                if (matches.Count == 0)
                {
                    // do not wrap the table name into quotes here, it will be wrapped by the query generator as needed
                    // This catches cases where a non-standard notation was used, such as bracket notation
                    var nameParts = fromToken.Split('.');
                    // One part is the table, and two parts are schema and table. Three or more
                    // parts, such as db.dbo.Orders, leave the names as passed in and switch
                    // validation off.
                    if (nameParts.Length == 1)
                        physicalTableName = nameParts[0];
                    else if (nameParts.Length == 2)
                    {
                        physicalSchema = nameParts[0];
                        physicalTableName = nameParts[1];
                    }
                    else
                    {
                        Logger.Warn(LogCategory.DataProvider, "Could not extract schema and name from the query's FROM clause. Try setting MinimalSelect to false when using user-defined SQL queries.");
                        Logger.Warn(LogCategory.DataProvider, "     FROM was: " + fromToken);
                        validateIdentifiers = false;
                    }
                }
                else if (matches.Count == 1)
                    physicalTableName = matches[0].Result("$1");
                else if (matches.Count == 2)
                {
                    // Two matches are read as schema, then table; for example,
                    // "\"dbo\".\"Orders\"" gives dbo and Orders.
                    physicalSchema = matches[0].Result("$1");
                    physicalTableName = matches[1].Result("$1");
                }
                else
                {
                    Logger.Warn(LogCategory.DataProvider, "Could not extract schema and name from the query's FROM clause. Try setting MinimalSelect to false when using user-defined SQL queries.");
                    Logger.Warn(LogCategory.DataProvider, "     FROM was: " + fromToken);
                    validateIdentifiers = false;
                }
            }

            // Validation runs unless DisableIdentifierValidation is set, RegExForTableName is null
            // or the names could not be extracted. An empty or null name or schema is not checked.
            if (validateIdentifiers)
            {
                Regex patternChecker = new Regex(this.RegExForTableName, RegexOptions.CultureInvariant);

                // Validate physical tablename and schema of parent again so that the user cannot introduce already validated text after redefining the CTE alias, e.g. via...
                // WITH parent as (select * from customers ;drop table customers); select * from parent as parent ...
                // getting physical tablename from fromToken
                if ((!string.IsNullOrEmpty(physicalTableName) && !patternChecker.IsMatch(physicalTableName)) || (!string.IsNullOrEmpty(physicalSchema) && !patternChecker.IsMatch(physicalSchema)))
                {
                    Logger.Error(LogCategory.DataProvider, "Could not extract table schema/name. FROM clause was: {0}", fromToken);
                    Logger.Error(LogCategory.DataProvider, "PhysicalTableName: {0}", physicalTableName);
                    Logger.Error(LogCategory.DataProvider, "PhysicalSchema: {0}", physicalSchema);

                    throw new LL_BadDatabaseStructure_Exception("The table or schema name could not be extracted. This can be caused by unknown formats of table names, e.g. when using [Table] or `Table`. Use the identifierDelimiterFormat parameter to specify the name format.");
                }
            }
        }

        /// <summary>
        /// A tokenizer result that is only partly parsed is still returned, and the caller then
        /// turns MinimalSelect off. A null result throws with the collected parse errors.
        /// </summary>
        private ITokenizedSqlQuery TokenizeSql(string query, string identifierPattern, string tableName)
        {
            try
            {
                ITokenizedSqlQuery tokenizedQuery = null;

                Logger.Debug(LogCategory.DataProvider, "Parsing SQL for '{1}' by regex (identifier patter: {0})", identifierPattern, tableName);

                var regexTokenizer = new SqlRegexTokenizer(query, identifierPattern);
                tokenizedQuery = regexTokenizer.GetTokenizedQuery();

                if (tokenizedQuery != null)
                {
                    if (!tokenizedQuery.SuccessfullyParsed)
                        Logger.Warn(LogCategory.DataProvider, "SqlRegexTokenizer cannot parse the query, now using partial results.");

                    return tokenizedQuery;
                }
                else
                {
                    string errorMessage = "SQL parsing (RegexTokenizer) failed with errors: ";
                    foreach (var error in regexTokenizer.ParseErrors)
                    {
                        errorMessage += error + ". ";
                    }
                    throw new LL_BadDatabaseStructure_Exception(errorMessage);
                }
            }
            catch (ListLabelException)
            {
                // this is the return value of the error handling above, bubble it up. All fine.
                throw;
            }
            catch (Exception ex)
            {
                // Any other exception is logged and rethrown as ListLabelException, with the
                // original as inner exception.
                Logger.Error(LogCategory.DataProvider, "Error while parsing the query:" + ex.ToString());
                throw new ListLabelException("Error while parsing the query: " + ex.Message, ex);
            }
        }

        internal bool IsInMemoryDatabase(IDbConnection connection)
        {
            var connectionString = connection.ConnectionString;
            bool result;

            // The result is cached per connection string in a static dictionary, shared by all
            // provider instances and guarded by a static lock. The prefix test is case-sensitive,
            // so a differently cased "Data Source=:memory:" is not recognized.
            lock (_lockObject)
                if (!_inMemoryDatabaseCache.TryGetValue(connectionString, out result))
                {
                    // Connections whose type name contains RSSBus also count as in-memory, so they
                    // are shared rather than cloned.
                    if (connection.GetType().FullName.Contains("RSSBus"))
                        result = true;
                    else
                    result = connectionString.StartsWith(@"Data Source=:memory:"); // cannot be clone

                    _inMemoryDatabaseCache.Add(connectionString, result);
                }

            return result;
        }
        private static readonly object _lockObject = new object();
        private static Dictionary<string, bool> _inMemoryDatabaseCache = new Dictionary<string, bool>();


        /// <summary>
        /// There is one format per connection type. The first command added for a type decides, and
        /// a later parameterMarkerFormat for the same type is ignored. A connection that is not a
        /// DbConnection, on a command other than SqlCommand, gets no entry.
        /// </summary>
        private void PopulateParameterFormatMap(IDbCommand command, string parameterMarkerFormat)
        {
            // find the parameter marker format for the connection (because provider's create new command instances from it)
            if (!this.ParameterFormatMap.ContainsKey(command.Connection.GetType()))
            {
                // if the user hasn't manually overridden the parameter marker, do the same thing as before
                if (string.IsNullOrEmpty(parameterMarkerFormat))
                {
                    // Try and get the DbProviderSchema description from open connection.
                    // With the schema description, pass the ParameterMarkerFormat to the commands collection.
                    if (command.GetType() == typeof(SqlCommand)) // SQL Server ADO.NET Connection
                    {
                        // SqlCommand gets "@{0}" without opening the connection.
                        ParameterFormatMap.Add(command.Connection.GetType(), "@{0}");
                    }
                    else if (command.Connection is DbConnection connection)
                    {
                        // The schema can only be read from an open connection.
                        DbCommandSetDataProviderHelper.SafeOpen(connection);
                        var dataSource = connection.GetSchema("DataSourceInformation");
                        DataProviderHelper.LogDataTableStructure(Logger, dataSource);

                        // In-memory connections stay open; any other connection is closed after
                        // the schema read.
                        if (!IsInMemoryDatabase(connection))
                            connection.Close();

                        // The format is taken verbatim from the first row.
                        var parameterMarker = dataSource.Rows[0]["ParameterMarkerFormat"].ToString();
                        ParameterFormatMap.Add(command.Connection.GetType(), parameterMarker);
                    }
                }
                else // otherwise, use what's specified and mapped
                {
                    ParameterFormatMap.Add(command.Connection.GetType(), parameterMarkerFormat);
                }
            }
        }

        /// <summary>
        /// Tries to clone a command by reflection, if not possible it tries to create a new instance of the same type.
        /// </summary>
        internal IDbCommand CloneCommand(IDbCommand command)
        {
            IDbCommand clone = null;

            var cloneable = command as ICloneable;
            if (cloneable != null)
            {
                clone = cloneable.Clone() as IDbCommand;

                // for security, check if clone does not return the same connection as the original
                if (command.Connection == clone.Connection)
                {
                    // A clone that keeps the original connection object gets its own connection,
                    // so the provider's queries never run on the caller's connection.
                    clone.Connection = CloneConnection(command.Connection);
                }
            }
            else
            {
                Logger.Debug(LogCategory.DataProvider, "Command does not implement ICloneable, try my best to clone it myself.");
                // try to clone as much as possible, returning a partial clone of the command
                clone = command.Connection.CreateCommand();
                clone.CommandText = command.CommandText;
                foreach (IDbDataParameter param in command.Parameters)
                {
                    IDbDataParameter newParam = clone.CreateParameter();
                    newParam.ParameterName = param.ParameterName;
                    newParam.Value = param.Value;
                    clone.Parameters.Add(newParam);
                }
                clone.CommandTimeout = command.CommandTimeout;
                clone.CommandType = command.CommandType;
                // The command is created on the original connection and then moved to a cloned
                // one.
                clone.Connection = CloneConnection(command.Connection);
            }
            return clone;
        }

        internal IDbConnection CloneConnection(IDbConnection connection)
        {
            // In-memory connections are returned as they are, so all clones share them.
            if (IsInMemoryDatabase(connection))
                return connection;

            if (connection is ICloneable)
            {
                var clone = ((ICloneable)connection).Clone() as IDbConnection;
                // A clone may copy the open state; it is closed so it starts like a fresh
                // connection.
                if (clone.State != ConnectionState.Closed)
                    clone.Close();
                return clone;
            }
            else
            {
                return CreateConnectionFromConnectionString(connection.ConnectionString, connection);
            }
        }

        /// <summary>
        /// Tries, in order, a provider factory named by the Provider keyword, a new instance of the
        /// same connection type, then the Npgsql factory. Throws when all of them fail.
        /// </summary>
        private IDbConnection CreateConnectionFromConnectionString(string connectionString, IDbConnection connection)
        {
            // Driver use as last resort, this is a fallback if the SPECIFIED driver is not available and just being mentioned here.
            // For Odbc: MSDASQL SQLOLEDB SQL Server SQLServer Native Client 10.0 Microsoft Access Driver (*.mdb)
            // For OleDb: Microsoft.Jet.OLEDB.4.0
            if (connectionString.ToUpperInvariant().Contains("PROVIDER"))
            {
                var cb = new DbConnectionStringBuilder() { ConnectionString = connectionString };

                if (cb.ContainsKey("provider"))
                {
                    // Try to use more generic ADO.NET Data Provider Factories
                    var conn = CreateConnectionByProviderFactory(cb["provider"].ToString(), connectionString);
                    
                    if (conn != null)
                        return conn;
                }
            }

            try
            {
                // for partial support for custom IDbConnection-implementing types
                // does not work out for RSSBus (bug in RSSBusConnection subclasses)
                IDbConnection result = (IDbConnection)Activator.CreateInstance(connection.GetType());
                result.ConnectionString = connectionString;

                return result;
            }
            catch (Exception x)
            {
                Logger.Warn(LogCategory.DataProvider, "Could not clone the connection by activating a new type instance: {0} ({1})", x.Message, x.GetType().Name);
            }

            if (connection.GetType().FullName == "Npgsql.NpgsqlConnection")
            {
                var conn = CreateConnectionByProviderFactory("Npgsql", connectionString);
                if (conn != null)
                    return conn;
            }

            throw new ListLabelException("Provider type does not support cloning connections and the connection is not available via the DbProviderFactories. The associated IDbConnection type must implement ICloneable or the provider must be properly registered with ADO.NET.");
        }

        private IDbConnection CreateConnectionByProviderFactory(string providerName, string connectionString)
        {
            IDbConnection conn;

            // ArgumentException, raised for an unregistered provider name, gives null; other
            // exceptions propagate.
            try
            {
                // reading provider from DbProviderFactory (...ADO.NET Version >= 2.0)
                var fact = DbProviderFactories.GetFactory(providerName);
                conn = fact.CreateConnection();
                conn.ConnectionString = connectionString;
            }
            catch (ArgumentException)
            {
                // exception handling necessary to be able to return null if no provider is found (possible according to docs)
                return null;
            }

            return conn;
        }

        #endregion

        #region Datasource information retrieval

        /// <summary>
        /// Allows to specify a custom field value convert callback for a table/field combination.
        /// </summary>
        /// <param name="tableName">Name of the table containing the field.</param>
        /// <param name="columnName">Name of the field in the table.</param>
        /// <param name="converter">Referenceable converter as example</param>
        internal void SetFieldValueConverter(string tableName, string columnName, FieldValueConverter converter)
        {
            // The dictionary is created on first use, so GetFieldValueConverter must cope with
            // null.
            if (FieldValueConverters == null)
                FieldValueConverters = new Dictionary<string, FieldValueConverter>();

            // The key is "table.column"; for example, Orders and Total give Orders.Total. The
            // first converter per key is kept, and later ones are ignored.
            var key = tableName + "." + columnName;

            if (!FieldValueConverters.ContainsKey(key))
                FieldValueConverters.Add(key, converter);
        }

        /// <summary>
        /// Returns a typed value converter or null if no text value converter was defined for the given column.
        /// </summary>
        internal FieldValueConverter GetFieldValueConverter(string tableName, string fieldName)
        {
            var key = tableName + "." + fieldName;
            FieldValueConverter result;

            if (this.FieldValueConverters == null)
                return null;

            if (this.FieldValueConverters.TryGetValue(key, out result))
                return result;

            return null;
        }

        internal Dictionary<string, FieldValueConverter> FieldValueConverters;
        #endregion

        #endregion

        #region Parameters

        /// <inherit />
        IParameterBinder ISupportsParameters.ParameterBinder
        {
            get { return this._parameterBinder; }
        }

        /// <inherit />
        bool ISupportsParameters.IsParametrized
        {
            // The component asks before it reads any table (fields load delayed), so the
            // parameters of every table are bound first, as GetTable binds them.
            get
            {
                foreach (DbCommandWrapper table in _tables)
                    ((IDataProvider)this).GetTable(table.TableName);
                return _parameterBinder.HasBindings;
            }
        }

        internal static string GetIdentifierPattern(string identifierDelimiterFormat)
        {
            string identifierPattern;
            if (identifierDelimiterFormat == "{0}")
            {
                // Without delimiters, every run of characters between dots is one match, so
                // "dbo.Orders" gives dbo and Orders.
                identifierPattern = @"([^.]+)";
            }
            else
            {
                // The placeholder goes in before Regex.Escape so the braces of {0} are not
                // escaped, and is then replaced by a lazy group. For example, "[{0}]" becomes
                // \[(.+?)], and "[dbo].[Orders]" then gives two matches, dbo and Orders. The
                // format must not itself contain the placeholder text.
                identifierPattern = identifierDelimiterFormat.Replace("{0}", "pLaceHoldeR");
                identifierPattern = Regex.Escape(identifierPattern);
                identifierPattern = identifierPattern.Replace("pLaceHoldeR", "(.+?)");
            }

            // the raw string result must return the actual name when applying it as regex $1
            return identifierPattern;
        }
        #endregion
    }
}
