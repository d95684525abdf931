/*
 * Encodes a .NET type as a SupportedType code in JSON and turns such a code back into a Type.
 * WriteJson switches on the value's ToString, which for a Type is its full name: listed primitives
 * and IPAddress become their enum code, Microsoft.SqlServer.Types types are sent as the string
 * code, and any other type is written as its assembly-qualified name. ReadJson converts a numeric
 * value to the enum, maps it back to the same Type, and sends text that is not a number down the
 * Unknown path, which resolves the name. TryFindType is a separate, locked, cached lookup of a
 * full type name across the loaded assemblies.
 */
using evrilix.ListLabel24.Web.WebDesigner.Server;
using evrilix.ListLabel24.Web.WebDesigner;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;
using System.Reflection;


namespace evrilix.ListLabel24.Web.WebDesigner.Server
{
    internal class WebDesignerTypeNameJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Only KeyValuePair<string, int> is claimed here.
            return (objectType == typeof(KeyValuePair<string, int>));
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var value = reader.Value;
            SupportedType supportedType;
            try
            {
                // A type-name string fails Convert.ToInt32 with FormatException and becomes
                // Unknown; a number that names no case falls to the default branch.
                supportedType = (SupportedType)(Convert.ToInt32(value));
            }
            catch (FormatException)
            {
                supportedType = SupportedType.Unknown;
            }
            Type type = null;
            switch (supportedType)
            {
                case SupportedType.StringType:
                    type = Type.GetType("System.String");
                    break;
                case SupportedType.Int16Type:
                    type = Type.GetType("System.Int16");
                    break;
                case SupportedType.Int32Type:
                    type = Type.GetType("System.Int32");
                    break;
                case SupportedType.Int64Type:
                    type = Type.GetType("System.Int64");
                    break;
                case SupportedType.DoubleType:
                    type = Type.GetType("System.Double");
                    break;
                case SupportedType.DateTimeType:
                    type = Type.GetType("System.DateTime");
                    break;
                case SupportedType.ByteArrayType:
                    type = Type.GetType("System.Byte[]");
                    break;
                case SupportedType.BooleanType:
                    type = Type.GetType("System.Boolean");
                    break;
                case SupportedType.DecimalType:
                    type = Type.GetType("System.Decimal");
                    break;
                case SupportedType.GuidType:
                    type = Type.GetType("System.Guid");
                    break;
                case SupportedType.ByteType:
                    type = Type.GetType("System.Byte");
                    break;
                case SupportedType.SingleType:
                    type = Type.GetType("System.Single");
                    break;
                case SupportedType.TimeSpan:
                    type = Type.GetType("System.TimeSpan");
                    break;
                case SupportedType.IPAddress:
                    type = typeof(System.Net.IPAddress);
                    break;
                case SupportedType.Unknown:
                    // WriteJson sends other types by assembly-qualified name. When that name does
                    // not load, the name without its assembly part is searched in every loaded
                    // assembly in load order, taking the first match, so such a type must already
                    // be loaded to be found.
                    type = Type.GetType(value.ToString());
                    string typeName = value.ToString();
                    // The search for the assembly comma starts after the last ']', so commas
                    // inside generic arguments are skipped. "My.Type, MyAsm" has no ']', the
                    // search starts at 0 and yields "My.Type"; "List`1[[System.Int32, mscorlib]],
                    // mscorlib" keeps everything up to and including "]]".
                    int assemblyPart = typeName.IndexOf(',', typeName.LastIndexOf(']') + 1);
                    // With no comma IndexOf gives -1, and the name is kept whole.
                    if (assemblyPart > 0)
                        typeName = typeName.Substring(0, assemblyPart);
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        Type t = null;
                        // Once Type.GetType has already succeeded, type is non-null and this test
                        // skips every assembly.
                        if (type == null && (t = a.GetType(typeName)) != null)
                        {
                            type = t;
                            break;
                        }
                    }
                    break;
                default:
                    // Codes that no case names are read as string.
                    type = Type.GetType("System.String");
                    break;
            }
            return type;
        }
        /// <summary>
        /// Keyed by the exact name passed in and shared by all callers under the lock below. A
        /// cached miss stays a miss, even if a matching assembly loads later.
        /// </summary>
        static Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
        /// <summary>
        /// Searches the loaded assemblies in load order for a type by full name and takes the first
        /// match; true only when a type was found.
        /// </summary>
        public static bool TryFindType(string typeName, out Type t)
        {
            lock (typeCache)
            {
                if (!typeCache.TryGetValue(typeName, out t))
                {
                    foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        t = a.GetType(typeName);
                        if (t != null)
                            break;
                    }

                    typeCache[typeName] = t; // caching `t == null` is important here not to throw out of TryFindType but to return right value without retrying
                }
            }

            return t != null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // For a Type, ToString gives the full name without assembly, for example
            // "System.Int32", which selects Int32Type; ReadJson maps that code back to the same
            // type.
            switch (value.ToString())
            {
                case "System.String":
                    {
                        writer.WriteValue(SupportedType.StringType);
                        break;
                    }
                case "System.Int16":
                    {
                        writer.WriteValue(SupportedType.Int16Type);
                        break;
                    }
                case "System.Int32":
                    {
                        writer.WriteValue(SupportedType.Int32Type);
                        break;
                    }
                case "System.Int64":
                    {
                        writer.WriteValue(SupportedType.Int64Type);
                        break;
                    }
                case "System.Double":
                    {
                        writer.WriteValue(SupportedType.DoubleType);
                        break;
                    }
                case "System.DateTime":
                    {
                        writer.WriteValue(SupportedType.DateTimeType);
                        break;
                    }
                case "System.Byte[]":
                    {
                        writer.WriteValue(SupportedType.ByteArrayType);
                        break;
                    }
                case "System.Boolean":
                    {
                        writer.WriteValue(SupportedType.BooleanType);
                        break;
                    }
                case "System.Decimal":
                    {
                        writer.WriteValue(SupportedType.DecimalType);
                        break;
                    }
                case "System.Guid":
                    {
                        writer.WriteValue(SupportedType.GuidType);
                        break;
                    }
                case "System.Byte":
                    {
                        writer.WriteValue(SupportedType.ByteType);
                        break;
                    }
                case "System.Single":
                    {
                        writer.WriteValue(SupportedType.SingleType);
                        break;
                    }
                case "System.TimeSpan":
                    {
                        writer.WriteValue(SupportedType.TimeSpan);
                        break;
                    }
                case "System.Net.IPAddress":
                    {
                        writer.WriteValue(SupportedType.IPAddress);
                        break;
                    }
                default:
                    // SQL Server types are sent as the string code, matching the special-value
                    // converter, which writes their values as ToString text.
                    if (value.ToString().StartsWith("Microsoft.SqlServer.Types."))
                    {
                        writer.WriteValue(SupportedType.StringType);
                    }
                    else
                    {
                        // Any other type travels by assembly-qualified name, and ReadJson resolves
                        // that through its Unknown branch.
                        writer.WriteValue((value as Type).AssemblyQualifiedName.ToString());
                    }
                    break;
            }
            // Flushed so the value reaches the underlying output when this call returns.
            writer.Flush();
        }
    }
}
