/*
 * Tests designing: with a data source, designing a new file raises ProjectLoaded and writes a list
 * over the data, which then prints each customer with its orders indented below. Without a data
 * source, the fields that DefineFields adds are offered, and SaveFilename reports the path saved.
 */
using System.IO;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	public class DesignTests
	{
		[Fact]
		public void DesigningANewFileWritesAListOfTheDataThatThenPrints()
		{
			string folder = TestData.NewFolder();
			string project = Path.Combine(folder, "designed.lst");
			bool loaded = false;
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders(), folder))
			{
				ll.ProjectLoaded += (s, e) => loaded = true;
				// The project file does not exist before this call; the asserts after it require
				// it to be written.
				ll.Design(LlProject.List, project);
				Assert.True(loaded);
				Assert.True(File.Exists(project));
				ll.Print(LlProject.List, project, false, LlPrintMode.Export);
			}
			Assert.Equal("CustomerID\tName\n1\tAlpha\n  OrderID\tCustomerID\tTotal\n  10\t1\t99.5\n  11\t1\t12\n2\tBeta\n  OrderID\tCustomerID\tTotal\n  20\t2\t7.25\n",
				File.ReadAllText(Path.Combine(folder, "out.txt")));
		}

		[Fact]
		public void DesigningWithoutDataSourceOffersTheFieldsOfTheDefineEvents()
		{
			string folder = TestData.NewFolder();
			string project = Path.Combine(folder, "simple.lst");
			string saved = null;
			using (var ll = new ListLabel())
			{
				ll.DefineFields += (s, e) => ll.Fields.Add("Name", "Alpha");
				ll.SaveFilename += (s, e) => saved = e.FileName;
				ll.Design(LlProject.List, project);
			}
			Assert.Equal(project, saved);
			Assert.Contains("Contents=*", File.ReadAllText(project));
		}
	}
}
