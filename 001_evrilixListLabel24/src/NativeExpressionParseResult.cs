using System;

namespace evrilix.ListLabel24
{
	/// <summary>A parsed native aggregate expression: its base table and its translation for the data source.</summary>
	internal sealed class NativeExpressionParseResult
	{
		internal string BaseTableName { get; }

		internal string GetTranslatedFilter(out object[] values, string tableName)
		{
			throw new NotImplementedException("Native aggregate expressions come with a later issue (PLAN job 5).");
		}
	}
}
