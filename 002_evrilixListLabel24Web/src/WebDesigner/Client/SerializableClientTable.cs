using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Http;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Web.DataProviders;
using Newtonsoft.Json;
using Formatting = System.Xml.Formatting;

namespace evrilix.ListLabel24.Web.WebDesigner.Client;

/// <summary>
/// This is an internal function for Data Providers.
/// </summary>
[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
[SchemaRowUsageMode(SchemaRowUsageMode.UseSchemaRowOnly)]
[JsonObject]
#pragma warning disable CS1591
public class SerializableClientTable : SerializableBaseTable,
                                        IEnumerable<SerializableBaseRow>,
                                        ISupportNativeAggregateFunctions,
                                        ICanHandleUsedIdentifiers,
                                        ISupportTableOptions,
                                        IVolatileTable
{
    /// <summary>
    /// Not serialized. Whoever deserializes a table must set Client before using any member that
    /// talks to the server.
    /// </summary>
    [NonSerialized]
    private SelratecHttpClient _client;

    [NonSerialized]
    private List<SerializableClientTableRow> _cachedRows = new List<SerializableClientTableRow>();

    /// <summary>
    /// Operations waiting to be sent with the next GetRows request. Each setter overwrites the
    /// previous value, so only the last sort, filter or identifier list set before GetRows reaches
    /// the server.
    /// </summary>
    private string _pendingSortToApply;
    private string _pendingFilterToApply;
    private string _pendingAdvancedFilterExpression;
    private object[] _pendingAdvancedFilterParameters;
    private IList<string> _pendingIdentifiersToSet;
    private bool _pendingDistinctToSet;
    /// <summary>
    /// -1 means no maximum is pending. GetRows resets it to this after taking it.
    /// </summary>
    private int _pendingMaximumRecordCountToApply = -1;
        
    /// <summary>
    /// Whether ApplyFilter, ApplySort, ApplyAdvancedFilter and SetUsedIdentifiers should be combined with next GetRows call.
    /// Any operation other than GetRows will break this pattern and execute the pending operations as separate requests.
    /// Default: true
    /// </summary>
    [Obsolete("By default we combine all table operations in one request")]
    public bool CombineTableOperationsInOneRequest { get; set; }

    /// <summary>
    /// Support serialization of data
    /// </summary>
    [JsonProperty(PropertyName = "R")]
    public override System.Collections.Generic.IEnumerable<ITableRow> Rows => this;


    /// <summary>
    /// Can be used to describe the sort order of the data row.
    /// </summary>
    [JsonProperty(PropertyName = "SD")]
    public override ReadOnlyCollection<string> SortDescriptions
    {
        get
        {
            if (_sortDescriptions == null)
                GetSchemaRowAndSortDescription();
            return _sortDescriptions;
        }
    }

    /// <summary>
    /// If null, the first row of the data provider is used.
    /// </summary>
    public override ITableRow SchemaRow
    {
        get
        {
            if (_schemaRow == null)
                GetSchemaRowAndSortDescription();
            return _schemaRow;
        }
    }

    /// <summary>
    /// One request fills both the schema row and the sort descriptions. A failed request throws
    /// ListLabelException.
    /// </summary>
    private void GetSchemaRowAndSortDescription()
    {
        SelratecHttpResponse response = _client.Get(_client.ConnectionIp, _client.ControllerName, "GetSchemaRowAndSortDescription",
            _client.DesignerInstanceID.ToString(), TableGuid);
        if (!response.Success)
            throw new ListLabelException(response.Result.ToString());
        var schemaAndSortDescription = response.ReadFromJson<GetSchemaRowAndSortDescriptionResult>();
        _schemaRow = schemaAndSortDescription.SchemaRow;
        _sortDescriptions = new ReadOnlyCollection<string>(schemaAndSortDescription.SortDescriptions);
    }

    /// <summary>
    /// Set in Read Thread, if node was removed. Child table can stop requests.
    /// </summary>
    public bool DeletedOnServer { get; set; }

    /// <summary>
    /// For spitted JSON Object, that fingerprint is not transfered together with required properties. That could cause some exceptions.
    /// </summary>
    /// <param name="original">Original object with all properties, that we copy from here.</param>
    public void CopyImmutablePropertiesFrom(SerializableClientTable original)
    {
        // Only SupportedNativeAggregates is copied; every other property keeps its deserialized
        // value.
        SupportedNativeAggregates = original.SupportedNativeAggregates;
    }

    /// <summary>
    /// Needed for serialization
    /// </summary>
    internal SelratecHttpClient Client
    {
        get { return _client; }
        set { _client = value; }
    }

    /// <summary>
    /// Copy a table to serializable table
    /// </summary>
    public SerializableClientTable(ITable table) : base(table)
    {
        try
        {
            _schemaRow = new SerializableClientTableRow(table.SchemaRow);
        }
        catch (NotImplementedException)
        {
            // sometimes, we might not have a schema row
        }
    }

    /// <summary>
    /// Copy a table to serializable table
    /// </summary>
    [JsonConstructor]
    public SerializableClientTable(bool supportsCount, bool supportsSorting, bool supportsAdvancedSorting, bool supportsFiltering, int count, string tableName, SerializableBaseRow schemaRow, string TableGuid, ReadOnlyCollection<string> sortDescriptions) : base(supportsCount, supportsSorting, supportsAdvancedSorting, supportsFiltering, count, tableName, schemaRow, sortDescriptions)
    {
        // Only this constructor turns combining on. A table built from an ITable keeps
        // CombineTableOperationsInOneRequest false and sends every operation at once.
        this.TableGuid = TableGuid;
        // by default, we combine most operations on tables into a single http REST call to increase performance
        CombineTableOperationsInOneRequest = true;
        try
        {
            if (schemaRow != null)
            {
                _schemaRow = new SerializableClientTableRow(schemaRow); // We don't need the JsonConstructor here, because we know it from the copy constructor
                // rowGuid and the owning table are set explicitly so that relation requests from
                // this row address the right objects on the server.
                _schemaRow.rowGuid = schemaRow.rowGuid;
                _schemaRow.ParentTableGuid = TableGuid;
            }
        }
        catch (NotImplementedException)
        {
            // sometimes, we might not have a schema row
        }
    }

    public override System.Collections.Generic.IEnumerator<SerializableBaseRow> GetEnumerator()
    {
        return new SerializableClientEnumerator(GetRows().GetEnumerator(), this);
    }


    /// <summary>
    /// This is an iterator, so nothing runs until the first MoveNext. Pending operations are taken
    /// at that moment, not when GetRows is called. Operations applied after enumeration has started
    /// wait for the next enumeration.
    /// </summary>
    public IEnumerable<SerializableClientTableRow> GetRows()
    {
        // One id per enumeration, sent with every batch request of it.
        string guidForPrint = Guid.NewGuid().ToString();

        // In non-combined mode this stays null, and the batch requests carry no operations.
        GetTableRowsParameters pendingTableOperations = null;
        if (CombineTableOperationsInOneRequest)
        {
            pendingTableOperations = new GetTableRowsParameters
            {
                Filter = _pendingFilterToApply,
                SortDescription = _pendingSortToApply,
                UsedIdentifiers = _pendingIdentifiersToSet,
                AdvancedFilterExpression = _pendingAdvancedFilterExpression,
                AdvancedFilterParameters = _pendingAdvancedFilterParameters,
                MaximumRecordCount = _pendingMaximumRecordCountToApply,
                DistinctQuery = _pendingDistinctToSet
            };

            // Cleared so the next enumeration does not send the same operations again. The object
            // built above is still sent with every batch of this enumeration.
            _pendingFilterToApply = null;
            _pendingSortToApply = null;
            _pendingIdentifiersToSet = null;
            _pendingAdvancedFilterExpression = null;
            _pendingAdvancedFilterParameters = null;
            _pendingDistinctToSet = false;
            _pendingMaximumRecordCountToApply = -1;
        }
        
        // we might request further rows from the server if necessary (if we have more than MaximumRecordCountLimit rows)
        // we'll have to call this in a loop until we get less than MaximumRecordCountLimit or 0 records
        _cachedRows.Clear();
        
        bool hasReadAllRows = false;
        while (!hasReadAllRows) 
        { 
            // We can not use '_client.Get' here, because that would be shortly blocking.
            // A common operation would be: FIRST_RECORD, SET_SORT, GET_FIRST_RECORD. It would become slower with Http Get instead of PostAsJSON and update operations.
            var response = _client.PostAsJson(pendingTableOperations, "GetNextRowsForTable", _client.DesignerInstanceID.ToString(), TableGuid, guidForPrint, true.ToString());
            // We always use post, and always need the resulting data
            if (response.Success)
            {
                var resultWithFlag = response.ReadFromJson<GetRowsResponse>();
                foreach (var row in resultWithFlag.Rows)
                {
                    row.Client = _client; // We need to do this AFTER ReadFromJson
                    row.DataProviderGuid = DataProviderGuid;
                }
                    
                _cachedRows = resultWithFlag.Rows;
                // Stops when the server reports no more rows or sends an empty batch. A reply that
                // keeps MightHaveMoreRows set but has no rows therefore ends the loop.
                if (!resultWithFlag.MightHaveMoreRows || resultWithFlag.Rows.Count == 0)
                {
                    hasReadAllRows = true;
                }
            }
            else
            {
                LoggingHelper.LlCoreDebugOutputLogger.Error(LogCategory.WebDesignerAccess,
                    "Server connection error ({0}): {1}", response.StatusCode.ToString(), response.Result);
                // The full response is logged; the exception carries only the status code.
                throw new Exception("Server connection error (" + response.StatusCode + ")");
            }

            foreach (var cachedRow in _cachedRows)
            {
                yield return cachedRow;
            }
            
            _cachedRows.Clear();
        }

        // Reached only when the caller reads to the end. A child table is then removed on the
        // server in the background. DeletedOnServer stops the enumerator from sending
        // DisposeEnumerator for a table that is already gone.
        if (ChildTable)
        {
            DeletedOnServer = true;
            System.Threading.ThreadPool.QueueUserWorkItem(state => _client.Get("GetRemoveObjectFromCache", _client.DesignerInstanceID.ToString(), TableGuid));
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public override void ApplySort(string sortDescription)
    {
        if (CombineTableOperationsInOneRequest)
        {
            _pendingSortToApply = sortDescription;
        }
        else
        {
            var list = new List<string> { sortDescription };
            SelratecHttpResponse response = _client.PostAsJson(list.AsReadOnly(), _client.ConnectionIp, _client.ControllerName, "ApplySort",
                _client.DesignerInstanceID.ToString(), TableGuid);
            if (!response.Success)
                throw new ListLabelException(response.Result.ToString());
        }
    }

    public override void ApplyFilter(string filter)
    {
        if (CombineTableOperationsInOneRequest)
        {
            _pendingFilterToApply = filter;
        }
        else
        {
            // In this mode the filter text travels as a GET path argument.
            var response = _client.Get("GetApplyFilter", _client.DesignerInstanceID.ToString(), TableGuid, filter);
            if (!response.Success)
                throw new ListLabelException(response.Result.ToString());
        }
    }

    public override void ApplyAdvancedFilter(string filter, object[] parameters)
    {
        if (CombineTableOperationsInOneRequest)
        {
            _pendingAdvancedFilterExpression = filter;
            _pendingAdvancedFilterParameters = parameters;
        }
        else
        {
            var argsObject = new object[] { filter, parameters };
            var response = _client.PostAsJson(argsObject, _client.ConnectionIp, _client.ControllerName, "ApplyAdvancedFilter",
                _client.DesignerInstanceID.ToString(), TableGuid);
            if (!response.Success)
                throw new ListLabelException(response.Result.ToString());
        }
    }

    public override object TranslateFilterSyntax(LlExpressionPart part, ref object name, int argumentCount, object[] arguments)
    {
        var partObject = new object[] { part, name, argumentCount, arguments};
        var response = _client.PostAsJson(partObject, _client.ConnectionIp, _client.ControllerName, "TranslateFilterSyntax",
            _client.DesignerInstanceID.ToString(), TableGuid);

        if (response.Success)
        {
            var transformedFilterElementResult = response.ReadFromJson<TransformedFilterSyntaxElement>();
            if (transformedFilterElementResult == null)
            {
                // null results are valid, dont use default return
                return null;
            }
            // name changes only when the server returns an element. For a null result it keeps the
            // caller's value.
            name = transformedFilterElementResult.AssignedParameterName;
            return transformedFilterElementResult.Value;
        }
        else
            throw new ListLabelException(response.Result.ToString());
    }

    public object ExecuteNativeAggregateFunction(ExecuteNativeAggregateFunctionArguments args)
    {
        var response = _client.PostAsJson(args, _client.ConnectionIp, _client.ControllerName, "ExecuteNativeAggregateFunction",
            _client.DesignerInstanceID.ToString(), TableGuid);
        if (response.Success)
        {
            NativeAggregateFunctionResult result = response.ReadFromJson<NativeAggregateFunctionResult>();
            return result.GetValue();
        }
        else
            throw new ListLabelException(response.Result.ToString());
    }

    /// <summary>
    /// Unlike the other calls, a failed request returns false without throwing and leaves ErrorText
    /// untouched.
    /// </summary>
    public bool CheckNativeAggregateFunctionSyntax(CheckNativeAggregateFunctionSyntaxArguments args)
    {
        var response = _client.PostAsJson(args, _client.ConnectionIp, _client.ControllerName, "CheckNativeAggregateFunctionSyntaxArguments",
            _client.DesignerInstanceID.ToString(), TableGuid);
        if (response.Success)
        {
            CheckNativeAggregateFunctionResult result = response.ReadFromJson<CheckNativeAggregateFunctionResult>();
            args.ErrorText = result.ErrorText;
            return result.IsValid;
        }
        return false;
    }

    public bool SupportsNativeAggregateFunction(NativeAggregateFunction function)
    {
        // Answered locally from the aggregates received with the table. When there is no list,
        // nothing is supported.
        return SupportedNativeAggregates != null && SupportedNativeAggregates.Any(entry => entry.Function == function && entry.IsSupported);
    }

    public void SetUsedIdentifiers(ReadOnlyCollection<string> identifiers)
    {
        // can be combined
        if (CombineTableOperationsInOneRequest)
        {
            _pendingIdentifiersToSet = identifiers;
        }
        else
        {

            var response = _client.PostAsJson(identifiers, _client.ConnectionIp, _client.ControllerName, "SetUsedIdentifiers",
                _client.DesignerInstanceID.ToString(), TableGuid);
            if (!response.Success)
                throw new ListLabelException(response.Result.ToString());
        }
    }

#region ISupportTableOptions

    public bool SetOption(TableOption option, System.Object value)
    {
        // Option numbers of 1000 and above skip this check and are always sent; NeedsRefresh
        // relies on that.
        if (!SupportsTableOptions && option < TableOption.INTERNAL_TABLE_OPTION_FIRST)
            return false;

        // small optimization: we use some specific values as async "table operations"
        if (option == TableOption.MaximumRowCount && CombineTableOperationsInOneRequest)
        {
            // value must be a boxed int, or the unboxing cast throws.
            _pendingMaximumRecordCountToApply = (int)value;
            return true;
        }

        if (option == TableOption.DistinctQuery && CombineTableOperationsInOneRequest)
        {
            _pendingDistinctToSet = Convert.ToBoolean(value);
            return true;
        }

        // All other options are sent at once, and the server's boolean answer is returned.
        var args = new SetTableOptionParameters
        {
            Option = option,
            Value = value,
        };
        var response = _client.PostAsJson(args, _client.ConnectionIp, _client.ControllerName, "SetTableOption", _client.DesignerInstanceID.ToString(), TableGuid);

        if (!response.Success)
            throw new ListLabelException(response.Result.ToString());
        return response.ReadAs<bool>();
    }

    public bool GetOption(TableOption option, ref object value)
    {
        if (!SupportsTableOptions && option < TableOption.INTERNAL_TABLE_OPTION_FIRST)
            return false;

        // The query reuses the set-parameter type to send the current value. The option number
        // also goes into the request path.
        var args = new SetTableOptionParameters
        {
            Option = option,
            Value = value,
        };
        var response = _client.PostAsJson(args, _client.ConnectionIp, _client.ControllerName, "QueryTableOption", _client.DesignerInstanceID.ToString(), TableGuid, ((int)option).ToString());

        if (!response.Success)
            throw new ListLabelException(response.Result.ToString());

        GetTableOptionResult result = response.ReadFromJson<GetTableOptionResult>();
        // value is overwritten with the server's result even when the return value is false.
        value = result.ResultObject;
        return result.ReturnValue;
    }

#endregion

    #region IVolatileTable

        /// <summary>
        /// This is an internal function for Data Providers.
        /// </summary>
        bool IVolatileTable.NeedsRefresh
        {
            get
            {
                object value = false;
                // Routed through the table option mechanism. When the server does not handle the
                // option, the getter reports false, and the setter discards whether it was
                // accepted.
                return GetOption(TableOption.INTERNAL_TABLE_OPTION_SERVERTABLE_NEED_REFRESH, ref value) ? (bool) value : false;
            }
            set => SetOption(TableOption.INTERNAL_TABLE_OPTION_SERVERTABLE_NEED_REFRESH, value);
        }

        #endregion
    }
#pragma warning restore CS1591
