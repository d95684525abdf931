/*
 * Lets the web designer use a data provider that lives on a remote server, and defines the JSON
 * shapes for the tables, rows, columns, relations and aggregate calls that travel between the two
 * ends. The constructor only stores routing data on the shared HTTP client. The first access to
 * Tables, Relations, GetRelation or GetTable runs one preparation request, which fills the table
 * list, the relation list, the server's provider cache id and, when supported, the parameter list.
 * Later calls (GetTable, SetUsedIdentifiers, parameter posts) rely on that cache id and on the
 * designer instance id held by the client. Dispose asks the server to drop the objects it keeps
 * for this designer instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Web.DataProviders;
using evrilix.ListLabel24.Web.WebDesigner.Client;
using evrilix.ListLabel24.Web.WebDesigner.Server;
using Newtonsoft.Json;

namespace evrilix.ListLabel24.Web.DataProviders
{
    /// <summary>
    /// Declared not thread-safe to the engine; the only synchronization inside is the lock around
    /// the one-time preparation load, while _parameters, the table list and the HTTP client are
    /// used without locking.
    /// </summary>
    [DataProviderThreadSafeness(DataProviderThreadSafeness = DataProviderThreadSafeness.NotThreadSafe)]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    /// <summary>
    /// Data provider for remote data providers handling designer requests
    /// </summary>
    public sealed class WebDesignerDataProvider : IDataProvider, ICanHandleUsedIdentifiers, IDisposable, ICrossRelationProvider, ISupportsParameters, IParameterBinder
    {
        /// <summary>
        /// Shared with every table handed out: the constructor writes ConnectionIp and
        /// ControllerName onto it, so all requests built here and in the tables read their target
        /// from this one object.
        /// </summary>
        SelratecHttpClient _httpClient;
        /// <summary>
        /// Normalized by the constructor so it is never null: a null or empty argument becomes
        /// string.Empty.
        /// </summary>
        string _requestedDataProviderID;
        /// <summary>
        /// Stays null until the preparation data is loaded, and also afterwards if the server sent
        /// no relations; every reader checks for null.
        /// </summary>
        List<ITableRelation> _relations;

        /// <summary>
        /// Holds the metadata-only tables from the preparation response; each entry is a
        /// SerializableClientTable, which GetTable relies on when it casts.
        /// </summary>
        List<ITable> _tables;
        /// <summary>
        /// Cache id issued by the server in the preparation response and appended to later requests
        /// so they reach the same server-side provider instance.
        /// </summary>
        string _dataProviderGuid;

        public string connectionIp
        {
            get { return _httpClient.ConnectionIp; }
        }

        /// <summary>
        /// Together with _hasLoadedPreparationData this makes the preparation request run once per
        /// provider, even when several members are entered concurrently.
        /// </summary>
        private readonly object _initializationLock = new object();
        private bool _hasLoadedPreparationData;

        internal SelratecHttpClient Client
        {
            get { return _httpClient; }
        }

        /// <summary>
        /// Normalizes the controller name to end in a slash, e.g. "Designer" becomes "Designer/",
        /// so it can be joined with action names. No request is sent here.
        /// </summary>
        public WebDesignerDataProvider(SelratecHttpClient httpClient, string connectionIp, string controllerName, string dataProviderID = null)
        {
            if (!controllerName.EndsWith("/"))
            {
                controllerName = controllerName + "/";
            }
            
            _httpClient = httpClient;
            _httpClient.ConnectionIp = connectionIp;
            _httpClient.ControllerName = controllerName;

            if (!string.IsNullOrEmpty(dataProviderID))
            {
                _requestedDataProviderID = dataProviderID;
            }
            else
            {
                _requestedDataProviderID = string.Empty;
            }
        }

        /// <summary>
        /// Sends a GET whose path segments are the action, the designer instance id, the optional
        /// provider guid and the id, in that order, and deserializes the JSON body into T. A failed
        /// response is logged with its status code and body, and a plain Exception carrying only
        /// the status code is thrown.
        /// </summary>
        private T GetSingleItem<T>(string action, string id, string dataProviderGuid = null)
        {
            object result = null;
            SelratecHttpResponse response = null;
            if (string.IsNullOrEmpty(dataProviderGuid))
            {
                response = _httpClient.Get(_httpClient.ConnectionIp, _httpClient.ControllerName, action, _httpClient.DesignerInstanceID.ToString(), id);
            }
            else
            {
                response = _httpClient.Get(_httpClient.ConnectionIp, _httpClient.ControllerName, action, _httpClient.DesignerInstanceID.ToString(), dataProviderGuid, id);
            }
            if (response.Success)
                result = response.ReadFromJson<T>();
            else
            {
                LoggingHelper.LlCoreDebugOutputLogger.Error(LogCategory.Http, "Server connection error ({0}): {1}", response.StatusCode, response.Result);
                throw new Exception("Server connection error (" + response.StatusCode + ")");
            }
            return (T)result;
        }

        /// <summary>
        /// Like GetSingleItem, but with no guid segment, an optional id, and on failure it throws
        /// ListLabelException carrying the server's response text, without logging.
        /// </summary>
        private T GetMultipleItems<T>(string action, string id = null)
        {
            object result = null;
            SelratecHttpResponse response = null;
            if (string.IsNullOrEmpty(id))
            {
                response = _httpClient.Get(_httpClient.ConnectionIp, _httpClient.ControllerName, action, _httpClient.DesignerInstanceID.ToString());
            }
            else
            {
                response = _httpClient.Get(_httpClient.ConnectionIp, _httpClient.ControllerName, action, _httpClient.DesignerInstanceID.ToString(), id);
            }
            if (response.Success)
            {
                result = response.ReadFromJson<T>();
            }
            else
            {
                throw new ListLabelException(response.Result.ToString());
            }

            return (T)result;
        }

        /// <summary>
        /// Copied from the preparation response, so it reads false until that load has run.
        /// </summary>
        public bool SupportsAnyBaseTable { get; private set; }

        /// <summary>
        /// Triggers the load, then does a linear, case-sensitive search by name; the first match
        /// wins if names repeat, and null comes back when nothing matches or no relations exist.
        /// </summary>
        ITableRelation IDataProvider.GetRelation(string relationName)
        {
            EnsureHasLoadedPreparationData();
            var allRelations = ((IDataProvider)this).Relations;
            if (allRelations == null)
                return null;

            return allRelations.FirstOrDefault(r => r.RelationName == relationName);
        }

        ReadOnlyCollection<ITableRelation> IDataProvider.Relations
        {
            get
            {
                EnsureHasLoadedPreparationData();
                // Returns null rather than an empty collection when the server sent no relations.
                return _relations?.AsReadOnly();
            }
        }

        /// <summary>
        /// Runs the preparation request under the lock and fills the provider's state from it. The
        /// flag is set only after every step succeeds, so if the request or processing throws, the
        /// next access tries again.
        /// </summary>
        private void EnsureHasLoadedPreparationData()
        {
            lock (_initializationLock)
            {
                if (!_hasLoadedPreparationData)
                {
                    var preparationDataResult = GetSingleItem<DatasourcePreparationDataResponse>("GetDatasourcePreparationData", "_");
                    _dataProviderGuid = preparationDataResult.DataProviderCacheId;
                    SupportsAnyBaseTable = preparationDataResult.SupportsAnyBaseTable;
                    foreach (var serializableClientTable in preparationDataResult.Tables)
                    {
                        // Each table gets this provider's client so it can issue its own requests
                        // to the same server and controller.
                        serializableClientTable.Client = this.Client;
                    }
                    _tables = new List<ITable>(preparationDataResult.Tables);
                    if (preparationDataResult.Relations != null)
                    {
                        _relations = preparationDataResult.Relations
                            .Select<SerializableBaseTableRelation, ITableRelation>(relation =>
                        {
                            // Cross-provider relations are wrapped so the engine sees a
                            // CrossProviderTableRelation with this provider on both sides; other
                            // relations are used as the deserialized objects.
                            if (relation.IsCrossProviderRelation)
                                return new RemoteCrossDataproviderRelation(this, relation);
                            return relation;
                        })
                        .ToList();
                    }

                    // The list is created only when the server reports parameter support; its null
                    // or non-null state is what ParameterBinder, GetParameters,
                    // UpdateParameterValues and HasBindings test. With no initial values it stays
                    // empty, so HasBindings is false.
                    if (preparationDataResult.HasDatasourceParameterSupport)
                    {
                        _parameters = new List<DatasourceParameter>();
                        if (preparationDataResult.InitialDatasourceParameters != null)
                        {
                            _parameters.AddRange(preparationDataResult.InitialDatasourceParameters);
                        }
                    }

                    _hasLoadedPreparationData = true;
                }
            }
        }

        /// <summary>
        /// Relation whose parent and child both resolve through the remote provider; the schema and
        /// physical table names are forwarded unchanged from the deserialized relation.
        /// </summary>
        private class RemoteCrossDataproviderRelation : CrossProviderTableRelation, ISchemaProvider
        {
            private readonly SerializableBaseTableRelation _baseRelation;

            public RemoteCrossDataproviderRelation(IDataProvider remoteDataProvider, SerializableBaseTableRelation baseRelation)
            {
                _baseRelation = baseRelation;
                this.Init(baseRelation.RelationName, remoteDataProvider, baseRelation.ParentTableName, baseRelation.ParentColumnName, remoteDataProvider, baseRelation.ChildTableName, baseRelation.ChildColumnName, baseRelation.SupportsGetParentRow);
            }

            string ISchemaProvider.ChildTableSchema
            {
                get { return _baseRelation.ChildTableSchema; }
            }

            string ISchemaProvider.ParentTableSchema
            {
                get { return _baseRelation.ParentTableSchema; }
            }

            string ISchemaProvider.PhysicalChildTableName
            {
                get { return _baseRelation.PhysicalChildTableName; }
            }

            string ISchemaProvider.PhysicalParentTableName
            {
                get { return _baseRelation.PhysicalParentTableName; }
            }
        }
        #region ITable
        /// <summary>
        /// Finds the cached metadata table by exact name, then fetches the full table by its
        /// TableGuid and merges the cached immutable properties into it. An unknown name returns
        /// null without any request, and every call returns a newly deserialized object.
        /// </summary>
        public ITable GetTable(string tableName)
        {
            EnsureHasLoadedPreparationData();
            SerializableClientTable defaultTable = null;
            foreach (var table in _tables)
            {
                if ((table as SerializableClientTable).TableName == tableName)
                {
                    defaultTable = (table as SerializableClientTable);
                    break;
                }
            }
            if (defaultTable == null)
                return null;

            // The TableGuid from the preparation data selects the table on the server;
            // GetSingleItem throws if the server rejects it.
            var response = GetSingleItem<GetTableResponse>("GetTable", defaultTable.TableGuid);
            var serializableTable = response.Table;

            serializableTable.Client = Client;
            serializableTable.CopyImmutablePropertiesFrom(defaultTable);

            // Replacing the contents in place keeps the same list instance, so read-only views
            // already returned by GetParameters show the new set.
            if (response.UpdatedParameterSet != null)
            {
                _parameters.Clear();
                _parameters.AddRange(response.UpdatedParameterSet);
            }
            return serializableTable;
        }

        /// <summary>
        /// Returns the metadata entries from the preparation load, not the full tables that
        /// GetTable fetches.
        /// </summary>
        public ReadOnlyCollection<ITable> Tables
        {
            get
            {
                EnsureHasLoadedPreparationData();
                return _tables.AsReadOnly();
            }
        }

        /// <summary>
        /// Method that can be implemented to obtain advance information about the fields that are used in labels/tasks.
        /// </summary>
        /// <param name="identifiers">The identifiers.</param>
        public void SetUsedIdentifiers(ReadOnlyCollection<string> identifiers)
        {
            // Posts the identifier list as JSON together with the designer instance id and the
            // provider cache id. The cache id is filled only by the preparation load, so this call
            // depends on that load having happened. A failed response throws with the server's
            // text.
            var response = _httpClient.PostAsJson(identifiers, Client.ConnectionIp, Client.ControllerName, "CanHandleUsedIdentifiers", _httpClient.DesignerInstanceID.ToString(), _dataProviderGuid);

            if (!response.Success)
            {
                throw new ListLabelException(response.Result.ToString());
            }
        }
        #endregion // ITable


        #region cleanup

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }

        private bool disposed = false;
        ~WebDesignerDataProvider()
        {
            Dispose(false);
        }
        /// <summary>
        /// Only an explicit Dispose sends the GetRemoveObjectsByRequestId request for this designer
        /// instance; the finalizer path only marks the object disposed, because the client may
        /// already be gone. The flag makes repeated calls do nothing.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    _httpClient.Get(_httpClient.ConnectionIp, _httpClient.ControllerName, "GetRemoveObjectsByRequestId", _httpClient.DesignerInstanceID.ToString());
                }
                disposed = true;
            }
        }
        #endregion // cleanup

        #region ISupportsParameters
        /// <summary>
        /// Null means the remote source has no parameter support; it is set only during the
        /// preparation load and refilled by GetTable.
        /// </summary>
        List<DatasourceParameter> _parameters;

        public event EventHandler<UpdateDatasourceParametersEvent> BeforeUpdateParameterValues;
        public event EventHandler<UpdateDatasourceParametersEvent> AfterUpdateParameterValues;

        /// <summary>
        /// True only when parameters are supported and at least one is known.
        /// </summary>
        public bool IsParametrized => ((IParameterBinder)this).HasBindings;

        /// <summary>
        /// Returns this provider as the binder when parameters are supported, otherwise null. It
        /// does not trigger the preparation load, so it returns null until Tables, Relations or
        /// GetTable has been used.
        /// </summary>
        public IParameterBinder ParameterBinder
        {
            get
            {
                if (_parameters == null)
                    return null;

                return this;
            }
        }

        /// <summary>
        /// Sends the values wrapped in SetDatasourceParametersRequest. The local _parameters list
        /// is not changed here; it is replaced only when a later GetTable response carries an
        /// updated set.
        /// </summary>
        void IParameterBinder.UpdateParameterValues(Dictionary<string, object> paramValues)
        {
            if (_parameters == null)
                throw new InvalidOperationException("Cannot call UpdateParameterValues() for a data source that does not implement ISupportsParameters");

            var response = _httpClient.PostAsJson(new SetDatasourceParametersRequest() { Parameters = paramValues }, "SetDatasourceParameters", _httpClient.DesignerInstanceID.ToString(), _dataProviderGuid);
            if (!response.Success)
                throw new ListLabelException("Could not send the data source parameters to the server: " + response.StatusCode);
        }

        /// <summary>
        /// Throws when parameters are unsupported; otherwise returns a live read-only view of the
        /// current list.
        /// </summary>
        ReadOnlyCollection<DatasourceParameter> IParameterBinder.GetParameters()
        {
            if (_parameters == null)
                throw new InvalidOperationException("Cannot call GetParameters() for a data source that does not implement ISupportsParameters");

            return _parameters?.AsReadOnly();
        }

        bool IParameterBinder.HasBindings
        {
            get
            {
                return _parameters != null && _parameters.Count > 0;
            }
        }

        /// <summary>
        /// Clears the cached column layout of every cross-provider relation for the given table, so
        /// the next use rebuilds it; does nothing before relations are loaded.
        /// </summary>
        void ICrossRelationProvider.NotifyTableUsedIdentifiersChanged(string tableName)
        {
            if (_relations == null)
                return;

            foreach (var relation in _relations.OfType<ICrossProviderTableRelation>())
            {
                relation.InvalidateColumnsLayoutCache(tableName);
            }
        }

        /// <summary>
        /// True when any cross-provider relation claims the identifier as a 1:1 field; false before
        /// relations are loaded.
        /// </summary>
        bool ICrossRelationProvider.IsCrossRelationIdentifier(string identifier)
        {
            return _relations != null && _relations.OfType<ICrossProviderTableRelation>().Any(r => r.Matches1to1Identifier(identifier));
        }
        #endregion
    }

    /// <summary>
    /// Relation in the form sent over JSON. The short property names must match on both ends.
    /// Schema fields are filled only from relations that provide them, and IsCrossProviderRelation
    /// decides on the client whether the relation is wrapped.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    [Newtonsoft.Json.JsonObject]
    public class SerializableBaseTableRelation : ITableRelation, ISchemaProvider
    {
        [JsonProperty(PropertyName = "n")]
        public string RelationName { get; set; }
        [JsonProperty(PropertyName = "pc")]
        public string ParentColumnName { get; set; }
        [JsonProperty(PropertyName = "cc")]
        public string ChildColumnName { get; set; }
        [JsonProperty(PropertyName = "pt")]
        public string ParentTableName { get; set; }
        [JsonProperty(PropertyName = "ct")]
        public string ChildTableName { get; set; }
        [JsonProperty(PropertyName = "ps")]
        public string ParentTableSchema { get; set; }
        [JsonProperty(PropertyName = "cs")]
        public string ChildTableSchema { get; set; }
        [JsonProperty(PropertyName = "pp")]
        public string PhysicalParentTableName { get; set; }
        [JsonProperty(PropertyName = "cp")]
        public string PhysicalChildTableName { get; set; }
        [JsonProperty(PropertyName = "x")]
        public bool IsCrossProviderRelation { get; set; }
        /// <summary>
        /// Represents the remote supports get parent row property.
        /// This property describes if a remote data provider supports the get parent row function.
        /// </summary>
        [JsonProperty(PropertyName = "pr")]
        public bool SupportsGetParentRow { get; set; }

        /// <summary>
        /// Copies the basic names from a live relation. Schema and physical names are taken only
        /// from an ISchemaProvider, and the cross-provider flag and SupportsGetParentRow only from
        /// an ICrossProviderTableRelation; otherwise they keep their defaults of null and false.
        /// </summary>
        public SerializableBaseTableRelation(ITableRelation relation)
        {
            RelationName = relation.RelationName;
            ParentColumnName = relation.ParentColumnName;
            ChildColumnName = relation.ChildColumnName;
            ParentTableName = relation.ParentTableName;
            ChildTableName = relation.ChildTableName;
            if (relation is ISchemaProvider)
            {
                var schemaProvider = relation as ISchemaProvider;
                ParentTableSchema = schemaProvider.ParentTableSchema;
                ChildTableSchema = schemaProvider.ChildTableSchema;
                PhysicalParentTableName = schemaProvider.PhysicalParentTableName;
                PhysicalChildTableName = schemaProvider.PhysicalChildTableName;
            }
            if (relation is ICrossProviderTableRelation)
            {
                IsCrossProviderRelation = true;
                SupportsGetParentRow = (relation as ICrossProviderTableRelation).SupportsGetParentRow;
            }
        }

        /// <summary>
        /// Parameterless constructor used by Json.NET, which then sets the properties one by one.
        /// </summary>
        [JsonConstructor]
        public SerializableBaseTableRelation()
        {
        }
    }

    /// <summary>
    /// Common base for tables sent to the designer: it carries capability flags, the name, the
    /// schema row and the ids used to fetch data. Sorting and filtering are left abstract, and
    /// enumeration and advanced filtering throw NotImplementedException here.
    /// </summary>
    [TableSetUsedIdentifierDelayedMode]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    [Newtonsoft.Json.JsonObject]
    public abstract class SerializableBaseTable : ITable, IEnumerable<SerializableBaseRow>, IDisposable, IAdvancedFiltering
    {
        #region variables

        protected bool _supportsCount = false;
        protected bool _supportsSorting = false;
        protected bool _supportsAdvancedSorting = false;
        protected bool _supportsFiltering = false;
        protected int _count = 0;
        protected string _tableName;
        protected IEnumerable<SerializableBaseRow> _rows;
        protected ReadOnlyCollection<string> _sortDescriptions = null;

        protected SerializableBaseRow _schemaRow;

        protected ITable _table;

        protected IEnumerator<ITableRow> _enumerator = null;
        protected bool _enumeratorFinished = false;

        #endregion // variables

        #region constructors
        /// <summary>
        /// Copies capabilities from a live table but forces count support off, so Count is always 0
        /// for tables built this way. A null table leaves every field at its default.
        /// </summary>
        public SerializableBaseTable(ITable table)
        {
            if (table != null)
            {
                _table = table;

                _supportsCount = false; // Don't transmit the count to the designer
                _supportsSorting = table.SupportsSorting;
                _supportsAdvancedSorting = table.SupportsAdvancedSorting;
                _supportsFiltering = table.SupportsFiltering;
                if (_supportsCount)
                    _count = table.Count;
                else
                    _count = 0;
                _tableName = table.TableName;
                _enumerator = null;
            }
        }

        /// <summary>
        /// Rebuilds the table from JSON, including the schema row and sort descriptions, which the
        /// other constructor never sets.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public SerializableBaseTable(
            bool supportsCount,
            bool supportsSorting,
            bool supportsAdvancedSorting,
            bool supportsFiltering,
            int count,
            string tableName,
            SerializableBaseRow schemaRow,
            ReadOnlyCollection<string> sortDescriptions)
        {
            _supportsCount = supportsCount;
            _supportsSorting = supportsSorting;
            _supportsAdvancedSorting = supportsAdvancedSorting;
            _supportsFiltering = supportsFiltering;

            _count = count;
            _tableName = tableName;
            _schemaRow = schemaRow;
            _sortDescriptions = sortDescriptions;
        }
        #endregion // constructors

        #region properties
        [Newtonsoft.Json.JsonProperty(PropertyName = "SC")]
        public bool SupportsCount
        {
            get
            {
                return _supportsCount;
            }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "SS")]
        public bool SupportsSorting
        {
            get
            {
                return _supportsSorting;
            }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "SAS")]
        public bool SupportsAdvancedSorting
        {
            get
            {
                return _supportsAdvancedSorting;
            }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "SF")]
        public bool SupportsFiltering
        {
            get
            {
                return _supportsFiltering;
            }
        }

        /// <summary>
        /// Plain settable flag that is not derived from the wrapped table; it keeps whatever value
        /// is assigned or deserialized.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "STO")]
        public bool SupportsTableOptions { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "CO")]
        public int Count
        {
            get
            {
                return _count;
            }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "TN")]
        public string TableName
        {
            get
            {
                return _tableName;
            }
        }

        [Newtonsoft.Json.JsonProperty("sna")]
        public List<SupportsNativeAggregateResult> SupportedNativeAggregates { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        public virtual IEnumerable<ITableRow> Rows
        {
            get
            {
                return _rows;
            }
        }

        public virtual ReadOnlyCollection<string> SortDescriptions
        {
            get
            {
                // Throws NotImplementedException when no sort descriptions were deserialized, for
                // example on a table built from a live ITable.
                if (_sortDescriptions == null)
                {
                    throw new NotImplementedException();
                }
                return _sortDescriptions;
            }
        }

        public virtual ITableRow SchemaRow
        {
            get
            {
                // Throws NotImplementedException when no schema row was deserialized.
                if (_schemaRow == null)
                {
                    throw new NotImplementedException();
                }
                return _schemaRow;
            }
        }

        /// <summary>
        /// Server-side id of the table; WebDesignerDataProvider.GetTable sends it to fetch the full
        /// table.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "TG")]
        public string TableGuid { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "DG")]
        public string DataProviderGuid { get; set; }

        [Newtonsoft.Json.JsonProperty(PropertyName = "ChT")]
        public bool ChildTable { get; set; }
        #endregion // properties

        #region Navigation methods
        public virtual IEnumerator<SerializableBaseRow> GetEnumerator()
        {
            throw new NotImplementedException();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disposes the current enumerator and clears the field, so a new enumeration can start.
        /// Dispose(bool) disposes it without clearing.
        /// </summary>
        public void DisposeEnumerator()
        {
            if (this._enumerator != null)
            {
                _enumerator.Dispose();
                _enumerator = null;
            }
        }
        #endregion // Navigation methods

        #region modification
        public abstract void ApplySort(string sortDescription);

        public abstract void ApplyFilter(string filter);

        public virtual void ApplyAdvancedFilter(string filter, object[] parameters)
        {
            throw new NotImplementedException();
        }

        public virtual object TranslateFilterSyntax(LlExpressionPart part, ref object name, int argumentCount, object[] arguments)
        {
            throw new NotImplementedException();
        }
        #endregion // modification

        #region cleanup

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);

        }

        private bool disposed = false;
        ~SerializableBaseTable()
        {
            Dispose(false);
        }
        /// <summary>
        /// Virtual so subclasses can release their own resources; the flag stops a second call from
        /// disposing the enumerator again.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    if (_enumerator != null)
                    {
                        _enumerator.Dispose();
                    }
                }
                disposed = true;
            }
        }
        #endregion // cleanup
    }

    /// <summary>
    /// Column value in the form sent over JSON. The type travels through
    /// WebDesignerTypeNameJsonConverter and the content through
    /// WebDesignerSpecialValueJsonConverter, under the names "t" and "c".
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    [Newtonsoft.Json.JsonObject]
    public class SerializableBaseTableColumn : ITableColumn
    {
        private string _columnName;
        private Type _dataType;
        private object _content;
        private LlFieldType _fieldType = LlFieldType.Unknown;

        [Newtonsoft.Json.JsonProperty(PropertyName = "n")]
        public string ColumnName
        {
            get
            {
                return _columnName;
            }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "t")]
        [Newtonsoft.Json.JsonConverter(typeof(WebDesignerTypeNameJsonConverter))]
        public Type DataType
        {
            get
            {
                return _dataType;
            }
        }
        [Newtonsoft.Json.JsonProperty(PropertyName = "c")]
        [Newtonsoft.Json.JsonConverter(typeof(WebDesignerSpecialValueJsonConverter))]
        public object Content
        {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
            }
        }
        [Newtonsoft.Json.JsonIgnore]
        public LlFieldType FieldType
        {
            get { return _fieldType; }
        }

        /// <summary>
        /// Copies every value, including FieldType, from a live column.
        /// </summary>
        public SerializableBaseTableColumn(ITableColumn tableColumn)
        {
            _columnName = tableColumn.ColumnName;
            _dataType = tableColumn.DataType;
            _content = tableColumn.Content;
            _fieldType = tableColumn.FieldType;
        }

        /// <summary>
        /// Rebuilds a column from JSON. The fieldType argument is not used, so FieldType is Unknown
        /// after deserialization. Content is converted back to the column type: 42L with DataType
        /// Int32 becomes the Int32 42, and a text value with DataType Guid, TimeSpan or IPAddress
        /// is parsed. Malformed text makes the parse methods throw.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public SerializableBaseTableColumn(string columnName, Type dataType, object content, LlFieldType fieldType)
        {
            _columnName = columnName;
            _dataType = dataType;
            _content = content;
            _fieldType = LlFieldType.Unknown;
            // JSON gives numbers back as Int64 or Double, and Guid, TimeSpan and IPAddress as
            // text: the content gets the column's type again.
            if ((content is long || content is double) && dataType != null && (dataType.IsPrimitive || dataType == typeof(decimal)))
                _content = Convert.ChangeType(content, dataType, System.Globalization.CultureInfo.InvariantCulture);
            else if (content is string text && dataType == typeof(Guid))
                _content = Guid.Parse(text);
            else if (content is string span && dataType == typeof(TimeSpan))
                _content = TimeSpan.Parse(span, System.Globalization.CultureInfo.InvariantCulture);
            else if (content is string address && dataType == typeof(System.Net.IPAddress))
                _content = System.Net.IPAddress.Parse(address);
        }
    }

    /// <summary>
    /// Row in the form sent over JSON; its columns are SerializableBaseTableColumn instances, and
    /// parentTableGuid and rowGuid identify it on the server.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    [Newtonsoft.Json.JsonObject]
    public class SerializableBaseRow : ITableRow
    {
        protected bool _supportsGetParentRow;
        protected string _tableName;
        protected string _parentTableGuid;
        protected string _rowGuid;
        protected ReadOnlyCollection<ITableColumn> _columns;

        [Newtonsoft.Json.JsonProperty(PropertyName = "pr")]
        public bool SupportsGetParentRow
        {
            get
            {
                return _supportsGetParentRow;
            }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "t")]
        public string TableName
        {
            get
            {
                return _tableName;
            }
        }

        public ReadOnlyCollection<ITableColumn> Columns
        {
            get
            {
                return _columns;
            }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "tg")]
        public string ParentTableGuid
        {
            get { return _parentTableGuid; }
            set { _parentTableGuid = value; }
        }

        [Newtonsoft.Json.JsonProperty(PropertyName = "r")]
        public string rowGuid
        {
            get { return _rowGuid; }
            set { _rowGuid = value; }
        }

        public virtual ITable GetChildTable(ITableRelation relation)
        {
            throw new NotImplementedException();
        }

        public virtual ITableRow GetParentRow(ITableRelation relation)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Wraps each column of a live row in a SerializableBaseTableColumn so the whole row can be
        /// serialized; the guids are left null.
        /// </summary>
        public SerializableBaseRow(ITableRow tableRow)
        {
            _supportsGetParentRow = tableRow.SupportsGetParentRow;
            _tableName = tableRow.TableName;
            var cols = new List<ITableColumn>();
            foreach (var column in tableRow.Columns)
            {
                cols.Add(new SerializableBaseTableColumn(column));
            }
            _columns = cols.AsReadOnly();
        }

        /// <summary>
        /// The columns list must not be null, since ConvertAll is called on it; each entry is
        /// exposed as ITableColumn in a read-only collection.
        /// </summary>
        [Newtonsoft.Json.JsonConstructor]
        public SerializableBaseRow(bool supportsGetParentRow, string tableName, List<SerializableBaseTableColumn> columns, string parentTableGuid, string rowGuid)
        {
            _supportsGetParentRow = supportsGetParentRow;
            _tableName = tableName;
            _rowGuid = rowGuid;
            _parentTableGuid = parentTableGuid;
            _columns = columns.ConvertAll<ITableColumn>(o => o).AsReadOnly();
        }

        protected object ByteArrayToObject(string byteString)
        {
            return null;
        }
    }

    /// <summary>
    /// Pairs a piece of translated filter text with the parameter name assigned to it, under the
    /// JSON names "v" and "pn".
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    [Newtonsoft.Json.JsonObject]
    public class TransformedFilterSyntaxElement
    {
        public TransformedFilterSyntaxElement(string value, object assignedParamName)
        {
            Value = value;
            AssignedParameterName = assignedParamName;
        }

        [Newtonsoft.Json.JsonProperty("v")]
        public string Value { get; set; }

        [Newtonsoft.Json.JsonProperty("pn")]
        public object AssignedParameterName { get; set; }
    }

    /// <summary>
    /// Tells whether one native aggregate function is supported; tables carry a list of these in
    /// SupportedNativeAggregates.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    [Newtonsoft.Json.JsonObject]
    public class SupportsNativeAggregateResult
    {
        [Newtonsoft.Json.JsonProperty("f")]
        public NativeAggregateFunction Function { get; set; }
        [Newtonsoft.Json.JsonProperty("s")]
        public bool IsSupported { get; set; }
    }

    /// <summary>
    /// Arguments for running a native aggregate function remotely; every property is serialized
    /// under its own name.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    [Newtonsoft.Json.JsonObject]
    public class SerializableExecuteNativeAggregateFunctionArguments
    {
        [Newtonsoft.Json.JsonProperty("Function")]
        public NativeAggregateFunction Function { get; set; }
        [Newtonsoft.Json.JsonProperty("TableName")]
        public string TableName { get; set; }
        [Newtonsoft.Json.JsonProperty("Expression")]
        public string Expression { get; set; }
        [Newtonsoft.Json.JsonProperty("Filter")]
        public string Filter { get; set; }
        [Newtonsoft.Json.JsonProperty("FilterParameters")]
        public object[] FilterParameters { get; set; }
        [Newtonsoft.Json.JsonProperty("Distinct")]
        public bool Distinct { get; set; }
        [Newtonsoft.Json.JsonProperty("Parameter1")]
        public string Parameter1 { get; set; }
        [Newtonsoft.Json.JsonProperty("Parameter2")]
        public string Parameter2 { get; set; }
        [Newtonsoft.Json.JsonProperty("CurrentId")]
        public string CurrentId { get; set; }

    }

    /// <summary>
    /// Outcome of validating a native aggregate call; with no JSON attributes, its properties use
    /// their own names.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    [System.ComponentModel.Browsable(false)]
    [Newtonsoft.Json.JsonObject]
    public class CheckNativeAggregateFunctionResult
    {
        public string ErrorText { get; set; }
        public bool IsValid { get; set; }
    }
}
