using System;
using System.Collections.Generic;
using System.ComponentModel;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Repository;
using evrilix.ListLabel24.Web.DataProviders;
using Newtonsoft.Json;

namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
    /// <summary>
    /// A row of a provider's table on the server, written as JSON for the client; the wrapped row
    /// answers the relation calls.
    /// </summary>
    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class SerializableServerTableRow : SerializableBaseRow
    {
        private readonly ITableRow _row;

        public SerializableServerTableRow(ITableRow row) : base(row)
        {
            _row = row;
        }

        public override ITable GetChildTable(ITableRelation relation)
        {
            return _row.GetChildTable(relation);
        }

        public override ITableRow GetParentRow(ITableRelation relation)
        {
            return _row.GetParentRow(relation);
        }
    }

    /// <summary>The preparation data of a data provider, without its tables.</summary>
    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class DatasourcePreparationDataBase
    {
        [JsonProperty("r")]
        public List<SerializableBaseTableRelation> Relations { get; set; }

        [JsonProperty("ps")]
        public bool HasDatasourceParameterSupport { get; set; }

        [JsonProperty("ip")]
        public List<DatasourceParameter> InitialDatasourceParameters { get; set; }

        [JsonProperty("id")]
        public string DataProviderCacheId { get; set; }

        [JsonProperty("ab")]
        public bool SupportsAnyBaseTable { get; set; }
    }
}

namespace evrilix.ListLabel24.Web.DataProviders
{
    // The request and answer types that the designer's client and server both use.

    /// <summary>A table option's value as the server read it.</summary>
    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class GetTableOptionResult
    {
        public bool ReturnValue { get; set; }
        public object ResultObject { get; set; }
    }

    /// <summary>The result of a native aggregate function, with its type kept across the wire.</summary>
    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class NativeAggregateFunctionResult
    {
        public NativeAggregateFunctionResult(object value)
        {
            Value = value;
        }

        [JsonProperty("v", TypeNameHandling = TypeNameHandling.All)]
        public object Value { get; set; }

        public object GetValue()
        {
            return Value;
        }
    }

    /// <summary>The table constraints sent with a row request (GetNextRowsForTable).</summary>
    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class GetTableRowsParameters
    {
        public string Filter { get; set; }
        public string SortDescription { get; set; }
        public IList<string> UsedIdentifiers { get; set; }
        public string AdvancedFilterExpression { get; set; }
        public object[] AdvancedFilterParameters { get; set; }
        public int MaximumRecordCount { get; set; } = -1;
        public bool DistinctQuery { get; set; }
    }

    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class SetTableOptionParameters
    {
        public TableOption Option { get; set; }
        public object Value { get; set; }
    }

    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class SetDatasourceParametersRequest
    {
        public Dictionary<string, object> Parameters { get; set; }
    }
}

namespace evrilix.ListLabel24.Web.Static
{
    // The repository controller's request and answer types.

    /// <summary>Lock request (AquireLock) and its answer (WasLocked).</summary>
    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class SetLockStateParameters
    {
        public bool AquireLock { get; set; }
        public bool WasLocked { get; set; }
    }

    /// <summary>An item to store in the repository, with its content.</summary>
    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class StoreRepoItemItemArgs
    {
        public string InternalID { get; set; }
        public string Descriptor { get; set; }
        public string Type { get; set; }
        public DateTime LastModificationUTC { get; set; }
        public byte[] Payload { get; set; }
    }

    /// <summary>A repository item's description as the designer reads it.</summary>
    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class WebdesignerRepositoryItem
    {
        public WebdesignerRepositoryItem(RepositoryItem item)
        {
            InternalID = item.InternalID;
            Descriptor = item.Descriptor;
            Type = item.Type;
            LastModificationUTC = item.LastModificationUTC;
        }

        public string InternalID { get; set; }
        public string Descriptor { get; set; }
        public string Type { get; set; }
        public DateTime LastModificationUTC { get; set; }
        public bool IsEmpty { get; set; }
    }
}

namespace evrilix.ListLabel24.Web.WebDesigner.Client
{
    using DatasourcePreparationDataBase = evrilix.ListLabel24.Web.WebDesigner.Server.DatasourcePreparationDataBase;

    /// <summary>The preparation data as the client reads it: the server's tables as client tables.</summary>
    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class DatasourcePreparationDataResponse : DatasourcePreparationDataBase
    {
        [JsonProperty("t")]
        public List<SerializableClientTable> Tables { get; set; }
    }

    /// <summary>A batch of rows as the client reads it.</summary>
    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class GetRowsResponse
    {
        [JsonProperty("r")]
        public List<SerializableClientTableRow> Rows { get; set; }

        [JsonProperty("mr")]
        public bool MightHaveMoreRows { get; set; }
    }

    /// <summary>A table's schema row and sort descriptions as the client reads them.</summary>
    [JsonObject]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class GetSchemaRowAndSortDescriptionResult
    {
        [JsonProperty("sr")]
        public SerializableClientTableRow SchemaRow { get; set; }

        [JsonProperty("sd")]
        public List<string> SortDescriptions { get; set; }
    }
}
