using System;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>When the schema row of a table is used to declare its fields instead of its first row.</summary>
    [Flags]
    public enum SchemaRowUsageMode
    {
        Design = 1,
        Print = 2,
        UseSchemaRowOnly = Design | Print
    }

    /// <summary>Marks a table class whose fields are declared from its schema row.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class SchemaRowUsageModeAttribute : Attribute
    {
        public SchemaRowUsageModeAttribute(SchemaRowUsageMode schemaRowUsageMode)
        {
            SchemaRowUsageMode = schemaRowUsageMode;
        }

        public SchemaRowUsageMode SchemaRowUsageMode { get; }
    }

    /// <summary>How far a data provider may be used from several threads at once.</summary>
    public enum DataProviderThreadSafeness
    {
        NotThreadSafe,
        Full
    }

    /// <summary>Declares the thread safeness of a data provider class.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class DataProviderThreadSafenessAttribute : Attribute
    {
        public DataProviderThreadSafeness DataProviderThreadSafeness { get; set; }
    }

    /// <summary>Marks a table class that takes its used identifiers together with its next read of rows.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class TableSetUsedIdentifierDelayedModeAttribute : Attribute
    {
    }
}
