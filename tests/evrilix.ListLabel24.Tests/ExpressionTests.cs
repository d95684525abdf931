using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Dom;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	public class ExpressionTests
	{
		private static DesignerFunction Twice()
		{
			var f = new DesignerFunction { FunctionName = "Twice", MinimalParameters = 1, MaximumParameters = 1, ResultType = LlParamType.Double };
			f.Parameter1.Type = LlParamType.Double;
			f.EvaluateFunction += (s, e) => e.ResultValue = Convert.ToDouble(e.Parameter1) * 2;
			return f;
		}

		private static string Message(Action action) => Assert.Throws<LL_Expression_Exception>(action).Message;

		/// <summary>Prints the orders with a list whose data line shows the given field expressions.</summary>
		private static string PrintOrders(object dataSource, Action<ListLabel> setUp, params string[] fields)
		{
			string folder = TestData.NewFolder();
			string file = Path.Combine(folder, "orders.lst");
			using (var ll = TestData.Exporting(dataSource, folder))
			{
				ll.DataMember = "Orders";
				setUp(ll);
				using (var project = new ProjectList(ll))
				{
					project.Create(file);
					SubItemTable table = project.Objects.AddNewReportContainer().SubItems.AddNewTable();
					table.TableId = "Orders";
					TableLineData data = table.Lines.Data.AddNew();
					foreach (string field in fields)
						data.Fields.AddNewText().Contents = field;
					project.Save();
				}
				ll.Print(LlProject.List, file, false, LlPrintMode.Export);
			}
			return File.ReadAllText(Path.Combine(folder, "out.txt"));
		}

		[Fact]
		public void EvaluatesAnExpressionOverADefinedVariable()
		{
			using (var ll = new ListLabel())
			{
				ll.Variables.Add("Price", 4.5);
				Assert.Equal(9.0, ll.EvaluateExpression("Price * 2", false));
			}
		}

		[Fact]
		public void ADesignerFunctionComputesAPrintedField()
		{
			string text = PrintOrders(TestData.CustomersWithOrders(), ll => ll.DesignerFunctions.Add(Twice()), "Orders.OrderID", "Twice(Orders.Total)");
			Assert.Equal("10\t199\n11\t24\n20\t14.5\n", text);
		}

		[Fact]
		public void ADesignerFunctionComputesAnEvaluatedExpression()
		{
			using (var ll = new ListLabel())
			{
				ll.DesignerFunctions.Add(Twice());
				ll.Variables.Add("Price", 4.5);
				Assert.Equal(10.0, ll.EvaluateExpression("Twice(Price) + 1", false));
			}
		}

		[Fact]
		public void AFunctionCalledWithTheWrongNumberOfParametersIsReported()
		{
			using (var ll = new ListLabel())
			{
				ll.DesignerFunctions.Add(Twice());
				Assert.Equal("wrong number of parameters for Twice: 2 given, 1 to 1 expected", Message(() => ll.EvaluateExpression("Twice(1, 2)", false)));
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
	}
}
