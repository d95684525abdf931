/*
 * Writes IPAddress values, and values of types in the Microsoft.SqlServer.Types namespace, as
 * their ToString text, and parses IPAddress text back. CanConvert claims only IPAddress, so the
 * serializer routes just that type here; everything else goes back to the serializer unchanged.
 */
using evrilix.ListLabel24.Web.WebDesigner.Server;
using evrilix.ListLabel24.Web.WebDesigner;
using Newtonsoft.Json;
using System;

namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
    internal class WebDesignerSpecialValueJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(System.Net.IPAddress))
            {
                return true;
            }
            return false;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (objectType == typeof(System.Net.IPAddress))
            {
                // The token is loaded whole and parsed, so text that is not an address makes
                // IPAddress.Parse throw FormatException.
                return System.Net.IPAddress.Parse(Newtonsoft.Json.Linq.JToken.Load(reader).ToString());
            }
            // Called without a target type, the serializer returns an untyped result.
            return serializer.Deserialize(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            string typeName = value.GetType().FullName;
            // Matched by full type name string, so the SQL Server types need no compile-time
            // reference.
            if (typeName == typeof(System.Net.IPAddress).FullName || typeName.StartsWith("Microsoft.SqlServer.Types."))
            {
                Newtonsoft.Json.Linq.JToken.FromObject(value.ToString()).WriteTo(writer);
            }
            else
            {
                serializer.Serialize(writer, value);
            }
        }
    }
}
