using System;
using System.Data;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>The kind of database behind a command, as far as the SQL the provider writes differs.</summary>
    internal enum DbCommandType
    {
        Generic,
        SqlCommand,
        MySqlCommand,
        AccessCommand,
        AdomdCommand,
        PostgresSQLCommand,
        OracleCommand
    }

    /// <summary>Converts a value read from a column before it is handed out.</summary>
    internal delegate object FieldValueConverter(object value);

    /// <summary>Data of <see cref="DbCommandSetDataProvider.ExecuteDbCommand"/>: the command about to run, which a handler may replace.</summary>
    public class ExecuteDbCommandEventArgs : EventArgs
    {
        public ExecuteDbCommandEventArgs(IDbCommand command)
        {
            Command = command;
        }

        public IDbCommand Command { get; set; }
    }

    /// <summary>
    /// Data of <see cref="DbCommandSetDataProvider.TranslateFilterSyntax"/>: one part of a report expression.
    /// A handler that sets <see cref="Handled"/> supplies the translation in <see cref="Result"/>.
    /// </summary>
    public class TranslateFilterSyntaxEventArgs : EventArgs
    {
        public TranslateFilterSyntaxEventArgs(LlExpressionPart part, int argumentCount, object name, object[] arguments, object result)
        {
            Part = part;
            ArgumentCount = argumentCount;
            Name = name;
            Arguments = arguments;
            Result = result;
        }

        public LlExpressionPart Part { get; }
        public int ArgumentCount { get; }
        public object Name { get; set; }
        public object[] Arguments { get; }
        public object Result { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>Asks for the SQL name of an aggregate function.</summary>
    internal class GetNativeAggregateFunctionNameEventArgs : EventArgs
    {
        public GetNativeAggregateFunctionNameEventArgs(NativeAggregateFunction function)
        {
            PhysicalName = function.ToString().ToUpperInvariant();
        }

        public string PhysicalName { get; set; }
    }

    /// <summary>
    /// The SQL condition that selects the rows of one side of a relation, built once per relation: the
    /// condition with its parameter markers and the parameter names in the order of the key columns.
    /// </summary>
    internal sealed class CachedRelationQuery
    {
        public CachedRelationQuery(string condition, string[] parameterNames)
        {
            Condition = condition;
            ParameterNames = parameterNames;
        }

        public string Condition { get; }
        public string[] ParameterNames { get; }
    }

    internal static class DbCommandSetDataProviderHelper
    {
        /// <summary>Opens the connection unless it is open already.</summary>
        public static void SafeOpen(IDbConnection connection)
        {
            if (connection.State == ConnectionState.Broken)
                connection.Close();
            if (connection.State != ConnectionState.Open)
                connection.Open();
        }
    }
}
