using System;

namespace evrilix.ListLabel24
{
	/// <summary>A parsed native aggregate expression: its base table and its translation for the data source.</summary>
	internal sealed class NativeExpressionParseResult
	{
		private readonly LlCore _core;
		private readonly string _expression;

		internal NativeExpressionParseResult(LlCore core, string expression, string baseTableName)
		{
			_core = core;
			_expression = expression;
			BaseTableName = baseTableName;
		}

		/// <summary>The table of the first field the expression names; null when it names none.</summary>
		internal string BaseTableName { get; }

		/// <summary>
		/// The expression in the syntax of the table <paramref name="tableName"/>, translated part by part by
		/// the table (<see cref="DataProviders.IAdvancedFiltering.TranslateFilterSyntax"/>); null when a part
		/// cannot be translated. <paramref name="values"/> are the constants, in the order of their parameters.
		/// </summary>
		internal string GetTranslatedFilter(out object[] values, string tableName)
		{
			return _core.LlExprTranslate(_expression, tableName, out values);
		}
	}
}
