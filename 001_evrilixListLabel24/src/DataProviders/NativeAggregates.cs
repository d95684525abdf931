using System;

namespace evrilix.ListLabel24.DataProviders
{
    /// <summary>Aggregate functions a table may compute in its data source.</summary>
    public enum NativeAggregateFunction
    {
        Avg,
        Count,
        Max,
        Min,
        Sum,
        StdDevSamp,
        StdDevPop,
        VarSamp,
        VarPop
    }

    /// <summary>A table that computes aggregates in its data source.</summary>
    public interface ISupportNativeAggregateFunctions
    {
        bool SupportsNativeAggregateFunction(NativeAggregateFunction function);
        object ExecuteNativeAggregateFunction(ExecuteNativeAggregateFunctionArguments args);

        /// <summary>Checks an aggregate call; on failure sets ErrorText or ErrorId of <paramref name="args"/>.</summary>
        bool CheckNativeAggregateFunctionSyntax(CheckNativeAggregateFunctionSyntaxArguments args);
    }

    /// <summary>
    /// One call of a native aggregate: the function, the table, the aggregated expression (already in the
    /// table's syntax) and an optional filter with its parameter values.
    /// </summary>
    public class ExecuteNativeAggregateFunctionArguments
    {
        public ExecuteNativeAggregateFunctionArguments(NativeAggregateFunction function, string tableName, string expression, string[] usedVariables, bool distinct, string filter, object[] filterParameters, string parameter1, string parameter2, string currentId)
        {
            Function = function;
            TableName = tableName;
            Expression = expression;
            UsedVariables = usedVariables;
            Distinct = distinct;
            Filter = filter;
            FilterParameters = filterParameters;
            Parameter1 = parameter1;
            Parameter2 = parameter2;
            CurrentId = currentId;
        }

        public NativeAggregateFunction Function { get; }
        public string TableName { get; }

        /// <summary>The aggregated expression in the table's syntax.</summary>
        public string Expression { get; }

        /// <summary>The variables and fields the original expression uses.</summary>
        public string[] UsedVariables { get; }

        /// <summary>The call's third parameter, read as forceTotalRow (it does not ask for DISTINCT).</summary>
        public bool Distinct { get; }

        /// <summary>A filter in the table's syntax, or null.</summary>
        public string Filter { get; }

        /// <summary>The values of the constants of the expression, then of the filter, in the order of their parameters.</summary>
        public object[] FilterParameters { get; }

        /// <summary>The original expression texts of the call.</summary>
        public string Parameter1 { get; }
        public string Parameter2 { get; }

        /// <summary>The id of the row being printed when the function was evaluated, if any.</summary>
        public string CurrentId { get; }

        /// <summary>A hash over all arguments, used to cache results of equal calls.</summary>
        public int ComputeFunctionCallHash()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (int)Function;
                hash = hash * 31 + (TableName?.GetHashCode() ?? 0);
                hash = hash * 31 + (Expression?.GetHashCode() ?? 0);
                hash = hash * 31 + (Distinct ? 1 : 0);
                hash = hash * 31 + (Filter?.GetHashCode() ?? 0);
                if (FilterParameters != null)
                {
                    foreach (object value in FilterParameters)
                        hash = hash * 31 + (value?.GetHashCode() ?? 0);
                }
                hash = hash * 31 + (Parameter1?.GetHashCode() ?? 0);
                hash = hash * 31 + (Parameter2?.GetHashCode() ?? 0);
                hash = hash * 31 + (CurrentId?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }

    /// <summary>The arguments of a syntax check of a native aggregate, with room for the error found.</summary>
    public class CheckNativeAggregateFunctionSyntaxArguments : ExecuteNativeAggregateFunctionArguments
    {
        public CheckNativeAggregateFunctionSyntaxArguments(NativeAggregateFunction function, string tableName, string expression, string[] usedVariables, bool distinct, string filter, object[] filterParameters, string parameter1, string parameter2, string errorText)
            : base(function, tableName, expression, usedVariables, distinct, filter, filterParameters, parameter1, parameter2, null)
        {
            ErrorText = errorText;
        }

        public string ErrorText { get; set; }

        /// <summary>A string id of the error, used when <see cref="ErrorText"/> is empty.</summary>
        public int ErrorId { get; set; }
    }
}
