using System.Data;
using System.IO;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>The rules the print loop rests on.</summary>
	public class PrintRuleTests
	{
		private static string Export(object dataSource, string project = null)
		{
			string folder = TestData.NewFolder();
			using (var ll = TestData.Exporting(dataSource, folder))
				ll.Print(LlProject.List, project ?? Path.Combine(folder, "report.lst"), false, LlPrintMode.Export);
			return File.ReadAllText(Path.Combine(folder, "out.txt"));
		}

		[Fact]
		public void ARelationOverTwoKeyColumnsGivesEachParentOnlyItsChildren()
		{
			var ds = new DataSet();
			DataTable regions = ds.Tables.Add("Branches");
			regions.Columns.Add("Country", typeof(string));
			regions.Columns.Add("No", typeof(int));
			regions.Rows.Add("DE", 1);
			regions.Rows.Add("DE", 2);
			regions.Rows.Add("FR", 1);
			DataTable staff = ds.Tables.Add("Staff");
			staff.Columns.Add("Country", typeof(string));
			staff.Columns.Add("No", typeof(int));
			staff.Columns.Add("Name", typeof(string));
			staff.Rows.Add("DE", 2, "Dora");
			staff.Rows.Add("FR", 1, "Fred");
			staff.Rows.Add("DE", 1, "Dirk");
			ds.Relations.Add("Branch2Staff", new[] { regions.Columns["Country"], regions.Columns["No"] }, new[] { staff.Columns["Country"], staff.Columns["No"] });

			string text = Export(ds);
			Assert.Equal("Country\tNo\nDE\t1\n  Country\tNo\tName\n  DE\t1\tDirk\nDE\t2\n  Country\tNo\tName\n  DE\t2\tDora\nFR\t1\n  Country\tNo\tName\n  FR\t1\tFred\n", text);
		}
	}
}
