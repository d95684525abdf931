using System;
using System.Drawing;
using System.Globalization;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Helpers;

namespace evrilix.ListLabel24.Helpers
{
	/// <summary>
	/// The variables, fields or chart fields defined for a job: each element is passed to the engine
	/// as name, contents (text) and type.
	/// </summary>
	public abstract class ElementCollectionBase
	{
		internal ElementCollectionBase(LlCore core)
		{
			Core = core;
		}

		internal LlCore Core { get; }

		internal abstract int DefineStart(int jobHandle);
		internal abstract int Define(int jobHandle, string name, string contents, int type);

		/// <summary>Removes all elements from the job.</summary>
		public void Clear()
		{
			LLException.CheckReturn(DefineStart(Core.Handle));
		}

		/// <summary>Defines an element; the type follows the value's .NET type.</summary>
		public void Add(string name, object value)
		{
			Add(name, ToContents(value), GetFieldType(value?.GetType()));
		}

		/// <summary>Defines an element with its contents as text and an explicit type.</summary>
		public void Add(string name, string contents, LlFieldType fieldType)
		{
			LLException.CheckReturn(Define(Core.Handle, name, contents ?? string.Empty, (int)fieldType));
		}

		/// <summary>
		/// Defines one element per column of <paramref name="row"/>, named "prefix.column". The handler may
		/// change each element or suppress it.
		/// </summary>
		public void AddFromInterface(ITableRow row, string prefix, AutoDefineElementHandler handler)
		{
			foreach (ITableColumn column in row.Columns)
			{
				object value = column.Content;
				LlFieldType fieldType = column.FieldType != LlFieldType.Unknown ? column.FieldType : GetFieldType(column.DataType);
				var e = new AutoDefineElementEventArgs(prefix + "." + column.ColumnName, value, fieldType);
				handler?.Invoke(Core.Parent, e);
				if (!e.Suppress)
					Add(e.Name, ToContents(e.Value), e.FieldType);
			}
		}

		/// <summary>The engine's type for values of a .NET type.</summary>
		internal static LlFieldType GetFieldType(Type type)
		{
			if (type == null)
				return LlFieldType.Text;
			type = Nullable.GetUnderlyingType(type) ?? type;
			if (type == typeof(bool))
				return LlFieldType.Boolean;
			if (type == typeof(DateTime))
				return LlFieldType.Date;
			if (SortDescriptionHelper.IsNumericType(type))
				return LlFieldType.Numeric;
			if (type == typeof(byte[]) || typeof(Image).IsAssignableFrom(type))
				return LlFieldType.Drawing;
			return LlFieldType.Text;
		}

		/// <summary>The text the engine gets for a value: invariant numbers, ISO dates, True/False.</summary>
		internal static string ToContents(object value)
		{
			switch (value)
			{
				case null:
				case DBNull _:
					return string.Empty;
				case bool flag:
					return flag ? "True" : "False";
				case DateTime date:
					return date.TimeOfDay == TimeSpan.Zero ? date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) : date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				case byte[] bytes:
					return Convert.ToBase64String(bytes);
				default:
					return Convert.ToString(value, CultureInfo.InvariantCulture);
			}
		}
	}
}

namespace evrilix.ListLabel24.Internal
{
	/// <summary>The fields (table data) of a job.</summary>
	public sealed class FieldCollection : ElementCollectionBase
	{
		internal FieldCollection(LlCore core) : base(core) { }
		internal override int DefineStart(int jobHandle) => NativeMethods.LlDefineFieldStart(jobHandle);
		internal override int Define(int jobHandle, string name, string contents, int type) => NativeMethods.LlDefineFieldExt(jobHandle, name, contents, type);
	}

	/// <summary>The variables (page and label data) of a job.</summary>
	public sealed class VariableCollection : ElementCollectionBase
	{
		internal VariableCollection(LlCore core) : base(core) { }
		internal override int DefineStart(int jobHandle) => NativeMethods.LlDefineVariableStart(jobHandle);
		internal override int Define(int jobHandle, string name, string contents, int type) => NativeMethods.LlDefineVariableExt(jobHandle, name, contents, type);
	}

	/// <summary>The chart fields of a job.</summary>
	public sealed class ChartFieldCollection : ElementCollectionBase
	{
		internal ChartFieldCollection(LlCore core) : base(core) { }
		internal override int DefineStart(int jobHandle) => NativeMethods.LlDefineChartFieldStart(jobHandle);
		internal override int Define(int jobHandle, string name, string contents, int type) => NativeMethods.LlDefineChartFieldExt(jobHandle, name, contents, type);
	}
}
