/*
 * Tests expression evaluation: variables, designer functions with checks on parameter count and
 * type, the functions' own syntax checks, result types, drawings returned as files, and the exact
 * error messages. It also covers native aggregate functions that a data provider's table computes,
 * and the localized categories of the component's properties. PrintOrders and SaveList build and
 * print a list over the Orders table. SummingProvider wraps an AdoDataProvider so that only Orders
 * becomes a SummingTable, and every SummingTable writes each native aggregate call into the
 * provider's shared Calls list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using evrilix.ListLabel24.DesignerExtensions;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Dom;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	public class ExpressionTests
	{
		/// <summary>
		/// Takes one Double and returns twice its value as a Double.
		/// </summary>
		private static DesignerFunction Twice()
		{
			var f = new DesignerFunction { FunctionName = "Twice", MinimalParameters = 1, MaximumParameters = 1, ResultType = LlParamType.Double };
			f.Parameter1.Type = LlParamType.Double;
			f.EvaluateFunction += (s, e) => e.ResultValue = Convert.ToDouble(e.Parameter1) * 2;
			return f;
		}

		/// <summary>
		/// Returns the message of the expected expression exception, and fails the test if no such
		/// exception is thrown.
		/// </summary>
		private static string Message(Action action) => Assert.Throws<LL_Expression_Exception>(action).Message;

		/// <summary>Prints the orders with a list whose data line shows the given field expressions.</summary>
		private static string PrintOrders(object dataSource, Action<ListLabel> setUp, Action<ListLabel> printed, params string[] fields)
		{
			string folder = TestData.NewFolder();
			string file = Path.Combine(folder, "orders.lst");
			using (var ll = TestData.Exporting(dataSource, folder))
			{
				ll.DataMember = "Orders";
				// setUp runs before the list is saved, so functions it registers are known while
				// the project is built.
				setUp?.Invoke(ll);
				SaveList(ll, file, "Orders", fields);
				ll.Print(LlProject.List, file, false, LlPrintMode.Export);
				// Runs after the print while ll is still alive, so follow-up prints and
				// evaluations can use the same instance.
				printed?.Invoke(ll);
			}
			return File.ReadAllText(Path.Combine(folder, "out.txt"));
		}

		/// <summary>Saves a list over the table whose data line shows the given field expressions.</summary>
		private static void SaveList(ListLabel ll, string file, string tableId, params string[] fields)
		{
			using (var project = new ProjectList(ll))
			{
				project.Create(file);
				SubItemTable table = project.Objects.AddNewReportContainer().SubItems.AddNewTable();
				table.TableId = tableId;
				TableLineData data = table.Lines.Data.AddNew();
				foreach (string field in fields)
					data.Fields.AddNewText().Contents = field;
				project.Save();
			}
		}

		[Fact]
		public void EvaluatesAnExpressionOverADefinedVariable()
		{
			using (var ll = new ListLabel())
			{
				ll.Variables.Add("Price", 4.5);
				// 4.5 * 2 gives the boxed double 9.0.
				Assert.Equal(9.0, ll.EvaluateExpression("Price * 2", false));
			}
		}

		[Fact]
		public void ADesignerFunctionComputesAPrintedField()
		{
			string text = PrintOrders(TestData.CustomersWithOrders(), ll => ll.DesignerFunctions.Add(Twice()), null, "Orders.OrderID", "Twice(Orders.Total)");
			// The totals are doubled: 99.5 to 199, 12 to 24, and 7.25 to 14.5.
			Assert.Equal("10\t199\n11\t24\n20\t14.5\n", text);
		}

		[Fact]
		public void ADesignerFunctionComputesAnEvaluatedExpression()
		{
			using (var ll = new ListLabel())
			{
				ll.DesignerFunctions.Add(Twice());
				ll.Variables.Add("Price", 4.5);
				// Twice(4.5) + 1 = 10.
				Assert.Equal(10.0, ll.EvaluateExpression("Twice(Price) + 1", false));
			}
		}

		[Fact]
		public void AnUnknownIdentifierIsReported()
		{
			using (var ll = new ListLabel())
			{
				ll.Variables.Add("Price", 4.5);
				Assert.Equal("unknown identifier Prize", Message(() => ll.EvaluateExpression("Prize * 2", false)));
			}
		}

		[Fact]
		public void ParametersAreCheckedForCountTypeAndTheFunctionsOwnSyntaxCheck()
		{
			using (var ll = new ListLabel())
			{
				var upper = new DesignerFunction { FunctionName = "Upper", MinimalParameters = 0, MaximumParameters = 2, ResultType = LlParamType.String };
				upper.Parameter1.Type = LlParamType.String;
				upper.Parameter2.Type = LlParamType.Double;
				// Returns the upper-cased first parameter followed by the number of parameters
				// given, or "-" when none are given.
				upper.EvaluateFunction += (s, e) => e.ResultValue = (e.Parameters == 0 ? "-" : ((string)e.Parameter1).ToUpperInvariant()) + e.Parameters;
				// Runs in addition to the count and type checks, and its ErrorText becomes the
				// exception message.
				upper.CheckFunctionSyntax += (s, e) =>
				{
					if (e.Parameter2 is double d && d < 0)
					{
						e.IsValid = false;
						e.ErrorText = "no negative counts";
					}
				};
				ll.DesignerFunctions.Add(upper);
				ll.DesignerFunctions.Add(Twice());
				ll.Variables.Add("Name", "abc");
				ll.Variables.Add("Price", 4.5);
				Assert.Equal("-0", ll.EvaluateExpression("Upper()", false));
				// The function name matches regardless of case; "abc" with two parameters gives
				// "ABC2".
				Assert.Equal("ABC2", ll.EvaluateExpression("upper(Name, Price)", false));
				ll.Evaluate += (s, e) => e.NewValue = e.Contents;
				// The Evaluate handler returns the contents of External$ unchanged, so the inner
				// call gives "x" and the result is "X1".
				Assert.Equal("X1", ll.EvaluateExpression("Upper(External$('x'))", false));
				Assert.Equal("unknown function Lower", Message(() => ll.EvaluateExpression("Lower(Name)", false)));
				Assert.Equal("wrong number of parameters for Twice: 2 given, 1 to 1 expected", Message(() => ll.EvaluateExpression("Twice(1, 2)", false)));
				Assert.Equal("wrong type of parameter 1 of Twice", Message(() => ll.EvaluateExpression("Twice(Name)", false)));
				Assert.Equal("wrong type of parameter 2 of Upper", Message(() => ll.EvaluateExpression("Upper(Name, 'x')", false)));
				// Upper returns a String, so passing its result as Twice's Double parameter is a
				// type error.
				Assert.Equal("wrong type of parameter 1 of Twice", Message(() => ll.EvaluateExpression("Twice(Upper(Name))", false)));
				Assert.Equal("no negative counts", Message(() => ll.EvaluateExpression("Upper(Name, -1)", false)));
			}
		}

		[Fact]
		public void ResultsTakeTheTypeTheFunctionGivesAndEachCallRunsOnce()
		{
			using (var ll = new ListLabel())
			{
				int calls = 0;
				// No ResultType is fixed here; the handler sets it on each call.
				var result = new DesignerFunction { FunctionName = "Result", MinimalParameters = 1, MaximumParameters = 1 };
				result.EvaluateFunction += (s, e) =>
				{
					calls++;
					switch ((string)e.Parameter1)
					{
						case "bool": e.ResultType = LlParamType.Bool; e.ResultValue = true; break;
						// The text "3.5" given with a Double type is converted to the number 3.5.
						case "number as text": e.ResultType = LlParamType.Double; e.ResultValue = "3.5"; break;
						case "int": e.ResultType = LlParamType.Double; e.ResultValue = 7; break;
						case "date": e.ResultType = LlParamType.Date; e.ResultValue = new DateTime(2024, 2, 29, 13, 30, 5); break;
						default: e.ResultType = LlParamType.String; e.ResultValue = 12; break;
					}
				};
				ll.DesignerFunctions.Add(result);
				Assert.Equal(true, ll.EvaluateExpression("Result('bool')", false));
				Assert.Equal(1, calls);
				Assert.Equal(3.5, ll.EvaluateExpression("Result('number as text')", false));
				Assert.Equal(8.0, ll.EvaluateExpression("Result('int') + 1", false));
				// With a String result type, 12 becomes "12" and + 1 concatenates to "121".
				Assert.Equal("121", ll.EvaluateExpression("Result('text') + 1", false));
				// 7 > 7 is false.
				Assert.Equal(false, ll.EvaluateExpression("Result('int') > 7", false));
				Assert.Equal(new DateTime(2024, 2, 29, 13, 30, 5), ll.EvaluateExpression("Result('date')", false));
				// Six evaluations, six calls: each function call runs exactly once per evaluation.
				Assert.Equal(6, calls);
			}
		}

		/// <summary>A provider whose order table computes sums itself, translating expressions into its own syntax.</summary>
		private sealed class SummingProvider : IDataProvider
		{
			private readonly IDataProvider _inner;
			internal readonly List<ExecuteNativeAggregateFunctionArguments> Calls = new List<ExecuteNativeAggregateFunctionArguments>();
			internal SummingProvider(DataSet data) { _inner = new AdoDataProvider(data); }
			/// <summary>
			/// A new list of wrappers is built on every access, so the SummingTable instances are
			/// not shared; Calls lives on the provider for that reason.
			/// </summary>
			public ReadOnlyCollection<ITable> Tables => _inner.Tables.Select(Wrap).ToList().AsReadOnly();
			public ReadOnlyCollection<ITableRelation> Relations => _inner.Relations;
			public ITable GetTable(string tableName) => Wrap(_inner.GetTable(tableName));
			public ITableRelation GetRelation(string relationName) => _inner.GetRelation(relationName);
			public bool SupportsAnyBaseTable => _inner.SupportsAnyBaseTable;
			/// <summary>
			/// Only Orders is wrapped, and a missing table (null) passes through unchanged.
			/// </summary>
			private ITable Wrap(ITable table) => table == null || table.TableName != "Orders" ? table : new SummingTable(table, this);
		}

		private sealed class SummingTable : ITable, ISupportNativeAggregateFunctions, IAdvancedFiltering
		{
			private readonly ITable _inner;
			private readonly SummingProvider _provider;
			internal SummingTable(ITable inner, SummingProvider provider) { _inner = inner; _provider = provider; }
			public bool SupportsCount => _inner.SupportsCount;
			public bool SupportsSorting => _inner.SupportsSorting;
			public bool SupportsAdvancedSorting => _inner.SupportsAdvancedSorting;
			public bool SupportsFiltering => _inner.SupportsFiltering;
			public int Count => _inner.Count;
			public string TableName => _inner.TableName;
			public IEnumerable<ITableRow> Rows => _inner.Rows;
			public ReadOnlyCollection<string> SortDescriptions => _inner.SortDescriptions;
			public ITableRow SchemaRow => _inner.SchemaRow;
			public void ApplySort(string sortDescription) => _inner.ApplySort(sortDescription);
			public void ApplyFilter(string filter) => _inner.ApplyFilter(filter);
			public void ApplyAdvancedFilter(string filter, object[] parameters) { }
			public bool SupportsNativeAggregateFunction(NativeAggregateFunction function) => function == NativeAggregateFunction.Sum || function == NativeAggregateFunction.Max;
			/// <summary>
			/// Accepts only an aggregated expression that translates exactly to "[Total]".
			/// </summary>
			public bool CheckNativeAggregateFunctionSyntax(CheckNativeAggregateFunctionSyntaxArguments args) => args.Expression == "[Total]";

			public object TranslateFilterSyntax(LlExpressionPart part, ref object name, int argumentCount, object[] arguments)
			{
				switch (part)
				{
					case LlExpressionPart.Number: name = "@" + name; return name;
					case LlExpressionPart.Field: return "[" + ((string)arguments[0]).Substring(TableName.Length + 1) + "]";
					case LlExpressionPart.RelationGreaterThan: return "(" + arguments[0] + " > " + arguments[1] + ")";
					default: return null;
				}
			}

			/// <summary>The sum of Total over the rows whose Total exceeds the filter's one parameter.</summary>
			public object ExecuteNativeAggregateFunction(ExecuteNativeAggregateFunctionArguments args)
			{
				// Records the call, then sums Total over the rows above the first filter
				// parameter; with 10 that is 99.5 + 12 = 111.5.
				_provider.Calls.Add(args);
				double limit = Convert.ToDouble(args.FilterParameters[0]);
				return Rows.Select(row => Convert.ToDouble(row.Columns.First(c => c.ColumnName == "Total").Content)).Where(total => total > limit).Sum();
			}
		}

		[Fact]
		public void ANativeAggregateRunsInTheTableWithTheTranslatedExpressionAndFilter()
		{
			DataSet data = TestData.CustomersWithOrders();
			data.Tables["Orders"].Columns.Add("__LL__ID", typeof(string), "OrderID");   // the row id a native aggregate call carries
			var provider = new SummingProvider(data);
			var laterIds = new List<string>();
			string text = PrintOrders(provider, null, ll =>
			{
				// after a print of a table without row ids (Customers), the next one carries its rows' ids again
				string customers = Path.Combine(ll.ExportOptions[LlExportOption.ExportPath], "customers.lst");
				SaveList(ll, customers, "Customers", "NativeSum(Orders.Total, 'Orders.Total > 10')");
				ll.Print(LlProject.List, customers, false, LlPrintMode.Export);
				// Only the calls made by the second orders print are collected.
				int calls = provider.Calls.Count;
				ll.Print(LlProject.List, Path.Combine(ll.ExportOptions[LlExportOption.ExportPath], "orders.lst"), false, LlPrintMode.Export);
				laterIds.AddRange(provider.Calls.Skip(calls).Select(c => c.CurrentId));
			}, "Orders.OrderID", "NativeSum(Orders.Total, 'Orders.Total > 10')");
			// The filter does not depend on the current row, so every row shows the same 111.5.
			Assert.Equal("10\t111.5\n11\t111.5\n20\t111.5\n", text);
			ExecuteNativeAggregateFunctionArguments call = provider.Calls[0];
			Assert.Equal(NativeAggregateFunction.Sum, call.Function);
			Assert.Equal("Orders", call.TableName);
			Assert.Equal("[Total]", call.Expression);
			Assert.Equal("([Total] > @0)", call.Filter);
			Assert.Equal(new object[] { 10.0 }, call.FilterParameters);
			Assert.Equal(new[] { "Orders.Total" }, call.UsedVariables);
			Assert.Equal("Orders.Total > 10", call.Parameter2);
			// The first three calls, one per printed row, carry the row ids taken from OrderID.
			Assert.Equal(new[] { "10", "11", "20" }, provider.Calls.Take(3).Select(c => c.CurrentId));
			Assert.Equal(new[] { "10", "11", "20" }, laterIds);
		}

		[Fact]
		public void MinAndMaxOfferNumericAndDateFieldsForTheirValue()
		{
			DataSet data = TestData.CustomersWithOrders();
			data.Tables["Orders"].Columns.Add("Shipped", typeof(DateTime));
			string[] offered = null;
			PrintOrders(new SummingProvider(data), null, ll =>
			{
				// NativeMax is found among the registered functions by the name that GetName
				// returns with result 0.
				IDesignerFunction max = ll.DesignerFunctions.Cast<IDesignerFunction>().Single(f => f.GetName(out string name) == 0 && name == "NativeMax");
				max.GetParaValueHint(0, out string hint, out string list);
				// The value hint for parameter 0 lists the offered fields separated by tabs.
				offered = list.Split('\t');
			}, "Orders.OrderID");
			Assert.Contains("Orders.Total", offered);
			// The numeric Total and the DateTime Shipped column are both offered.
			Assert.Contains("Orders.Shipped", offered);
		}

		[Fact]
		public void CategoriesOfTheComponentsPropertiesFollowAGermanUserInterface()
		{
			// The UI culture is restored in finally so other tests keep their own culture.
			CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-DE");
				var category = (CategoryAttribute)typeof(ListLabel).GetProperty("UseHostprinter").GetCustomAttributes(typeof(CategoryAttribute), true)[0];
				Assert.Equal("Druck", category.Category);
			}
			finally
			{
				Thread.CurrentThread.CurrentUICulture = culture;
			}
		}

		[Fact]
		public void ADrawingIsHandedOverAsAFileKeptForEqualArguments()
		{
			using (var ll = new ListLabel())
			{
				var dot = new DesignerFunction { FunctionName = "Dot", MinimalParameters = 1, MaximumParameters = 1, ResultType = LlParamType.Drawing };
				dot.EvaluateFunction += (s, e) => e.ResultValue = new System.Drawing.Bitmap(2 + Convert.ToInt32(e.Parameter1), 2);
				ll.DesignerFunctions.Add(dot);
				// A drawing result comes back as a file path.
				var first = (string)ll.EvaluateExpression("Dot(1)", false);
				// Equal arguments give the same file again.
				Assert.Equal(first, ll.EvaluateExpression("Dot(1)", false));
				var other = (string)ll.EvaluateExpression("Dot(2)", false);
				Assert.NotEqual(first, other);
				using (var image = System.Drawing.Image.FromFile(other))
					Assert.Equal(4, image.Width);
				// CleanUp deletes the drawing files the function handed out.
				dot.CleanUp();
				Assert.False(File.Exists(first));
			}
		}

		[Fact]
		public void ANativeAggregateIsCheckedAgainstTheTableOfItsField()
		{
			DataSet data = TestData.CustomersWithOrders();
			var provider = new SummingProvider(data);
			PrintOrders(provider, null, ll =>
			{
				// The three variables are a plain name, a name in a table the data lacks, and a
				// field of Customers, a table other than the aggregate's.
				ll.Variables.Add("Price", 4.5);
				ll.Variables.Add("Nowhere.Price", 4.5);
				ll.Variables.Add("Customers.Rank", 1);
				Assert.Equal(111.5, ll.EvaluateExpression("NativeSum(Orders.Total, 'Orders.Total > 10')", true));
				Assert.Equal("invalid call of NativeSum", Message(() => ll.EvaluateExpression("NativeSum(Orders.Total * 2)", true)));
				// The same message comes for a filter using <>, for a plain variable and for a
				// Customers field, while a table the data lacks gives a different one.
				Assert.Equal("#33186", Message(() => ll.EvaluateExpression("NativeSum(Orders.Total, 'Orders.Total <> 10')", true)));
				Assert.Equal("#33186", Message(() => ll.EvaluateExpression("NativeSum(Price)", true)));
				Assert.Equal("#33200", Message(() => ll.EvaluateExpression("NativeSum(Nowhere.Price)", true)));
				Assert.Equal("#33186", Message(() => ll.EvaluateExpression("NativeSum(Customers.Rank)", true)));
			}, "Orders.OrderID");
		}
	}
}
