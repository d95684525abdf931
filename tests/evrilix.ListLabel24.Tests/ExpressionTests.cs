using System;
using System.IO;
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
		public void EvaluatesADesignerFunction()
		{
			using (var ll = new ListLabel())
			{
				ll.DesignerFunctions.Add(Twice());
				ll.Variables.Add("Price", 4.5);
				Assert.Equal(10.0, ll.EvaluateExpression("Twice(Price) + 1", false));
			}
		}
	}
}
