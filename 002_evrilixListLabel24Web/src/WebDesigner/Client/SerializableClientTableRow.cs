using System;
using System.Collections.Generic;
using System.ComponentModel;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Web.DataProviders;
using Newtonsoft.Json;

namespace evrilix.ListLabel24.Web.WebDesigner.Client;

#pragma warning disable CS1591
/// <summary>
/// This is an internal function for Data Providers.
/// </summary>
[JsonObject]
[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
public class SerializableClientTableRow : SerializableBaseRow
{
    /// <summary>
    /// For internal use
    /// </summary>
    [JsonIgnore]
    internal SelratecHttpClient Client { get; set; }

    /// <summary>
    /// For internal use
    /// </summary>
    [JsonIgnore]
    public string DataProviderGuid { get; set; }

    /// <summary>
    /// Newtonsoft writes byte arrays as base64 text, so after deserialization a byte[] column holds
    /// a string. It is decoded back to bytes here, and null content is left as it is.
    /// </summary>
    [JsonConstructor]
    public SerializableClientTableRow(bool supportsGetParentRow, string tableName, List<SerializableBaseTableColumn> columns, string parentTableGuid, string rowGuid) : base(supportsGetParentRow, tableName, columns, parentTableGuid, rowGuid)
    {
        foreach (var column in _columns)
        {
            if (column.DataType == typeof (byte[]))
            {
                if(column.Content != null)
                {
                    SerializableBaseTableColumn baseTableColumn = column as SerializableBaseTableColumn;
                    baseTableColumn.Content = Convert.FromBase64String(column.Content.ToString());
                }
            }

        }


    }

    /// <summary>
    /// Calls the SelratecHttpClient GetChildTableForRelation. It causes the creation of a child table on the server (java script). When dispose is called, object is removed on server, too. To prevent server errors, object has to be removed only once.
    /// </summary>
    /// <param name="relation">Name of the assigned column</param>
    /// <returns>An ListLabel ITable interface</returns>
    public override ITable GetChildTable(ITableRelation relation)
    {
        // A failed request throws ListLabelException with the server's response text.
        var response = Client.Get("GetChildTableForRelation", Client.DesignerInstanceID.ToString(), rowGuid, ParentTableGuid, relation.RelationName);
        if (response.Success)
        {
            var table = response.ReadFromJson<SerializableClientTable>();
            // Client and DataProviderGuid are not part of the JSON, so the new table takes them
            // from this row. Without Client every later request of the table would fail.
            table.Client = Client;
            table.DataProviderGuid = DataProviderGuid;
            return table;
        }

        throw new ListLabelException(response.Result.ToString());
    }

    /// <summary>
    /// Returns null without a request when Client is unset, and also when the server answers with
    /// no parent. Only a failed request throws.
    /// </summary>
    public override ITableRow GetParentRow(ITableRelation relation)
    {
        // ParentRow can be null. "set it" no matter what the SupportsGetParentRow property is set to.
        if (Client != null) // On Deserialization Client has not been set. But That's no problem (Caching).
        {
            var response = Client.Get("GetParentRowForRelation", Client.DesignerInstanceID.ToString(), rowGuid, ParentTableGuid, relation.RelationName);
            SerializableClientTableRow parent = null;
            if (response.Success)
            {
                parent = response.ReadFromJson<SerializableClientTableRow>();
                if (parent != null) // That's not a problem, if ParentRow is set to null.
                {
                    parent.Client = Client;
                    parent.DataProviderGuid = DataProviderGuid;
                    return parent;
                }
            }
            else
                throw new ListLabelException(response.Result.ToString());
        }
        
        return null;
    }

    #region For Cast ITableRow
    public SerializableClientTableRow(ITableRow tableRow) : base(tableRow) { }
    #endregion

}
#pragma warning restore CS1591
