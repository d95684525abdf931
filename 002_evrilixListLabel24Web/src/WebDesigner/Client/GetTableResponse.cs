/*
 * Holds a client table and an updated list of datasource parameters, serialized as a JSON object.
 */
using evrilix.ListLabel24.DataProviders;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

namespace evrilix.ListLabel24.Web.WebDesigner.Client;

#pragma warning disable CS1591
/// <summary>
/// This is an internal function for Data Providers.
/// </summary>
[JsonObject]
[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
public class GetTableResponse
{
    [JsonProperty("t")]
    public SerializableClientTable Table { get; set; }

    /// <summary>
    /// The one-letter keys "t" and "p" are the wire names; renaming them changes the JSON format,
    /// so both sides of the exchange must agree on them.
    /// </summary>
    [JsonProperty("p")]
    public List<DatasourceParameter> UpdatedParameterSet { get; set; }
}
#pragma warning restore CS1591
