/*
 * Checks rules the print loop must keep: a relation over two key columns gives each parent row
 * only its matching children, and an empty master table throws but leaves the component able to
 * print again. It also checks that a table's sort order reorders its rows, and that page breaks
 * neither drop nor repeat rows. Export prints a list project in export mode and returns out.txt.
 * ExportEdited lets Design write the project, then opens it through ProjectList, applies the edit
 * and saves it, all before Print reads the file.
 */
using System.Data;
using System.IO;
using evrilix.ListLabel24.Dom;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>The rules the print loop rests on.</summary>
	public class PrintRuleTests
	{
		/// <summary>
		/// Uses report.lst in a fresh folder when no project path is given, and returns the text
		/// the export left in out.txt in that same folder.
		/// </summary>
		private static string Export(object dataSource, string project = null)
		{
			string folder = TestData.NewFolder();
			using (var ll = TestData.Exporting(dataSource, folder))
				ll.Print(LlProject.List, project ?? Path.Combine(folder, "report.lst"), false, LlPrintMode.Export);
			// The file is read only after the using block has disposed the component.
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
			// Both columns must match. Staff row (DE, 1) belongs to branch (DE, 1) only, not to
			// (FR, 1), which shares the number, nor to (DE, 2), which shares the country.
			ds.Relations.Add("Branch2Staff", new[] { regions.Columns["Country"], regions.Columns["No"] }, new[] { staff.Columns["Country"], staff.Columns["No"] });

			string text = Export(ds);
			// Parents come in table order, each with its own child header and two-space indented
			// rows, even though the staff rows were added in another order.
			Assert.Equal("Country\tNo\nDE\t1\n  Country\tNo\tName\n  DE\t1\tDirk\nDE\t2\n  Country\tNo\tName\n  DE\t2\tDora\nFR\t1\n  Country\tNo\tName\n  FR\t1\tFred\n", text);
		}
	
		/// <summary>Prints the default project of the data after <paramref name="edit"/> changed it.</summary>
		internal static string ExportEdited(object dataSource, System.Action<ProjectList> edit)
		{
			string folder = TestData.NewFolder();
			string file = Path.Combine(folder, "report.lst");
			using (var ll = TestData.Exporting(dataSource, folder))
			{
				// Design comes first so that a project file exists at file for Open to read and
				// edit.
				ll.Design(LlProject.List, file);
				using (var project = new ProjectList(ll))
				{
					project.Open(file);
					edit(project);
					// Save must come before the ProjectList is disposed; otherwise Print reads the
					// unedited project.
					project.Save();
				}
				ll.Print(LlProject.List, file, false, LlPrintMode.Export);
			}
			return File.ReadAllText(Path.Combine(folder, "out.txt"));
		}

		/// <summary>
		/// The casts require the first object to be a report container whose first sub-item is a
		/// table; any other layout throws InvalidCastException.
		/// </summary>
		internal static SubItemTable FirstTable(ProjectList project) => (SubItemTable)((ObjectReportContainer)project.Objects[0]).SubItems[0];

		[Fact]
		public void AnEmptyMasterTableEndsTheJobItStartedSoTheNextPrintRuns()
		{
			string folder = TestData.NewFolder();
			DataSet data = TestData.CustomersWithOrders();
			data.Tables["Orders"].Rows.Clear();
			data.Tables["Customers"].Rows.Clear();
			using (var ll = TestData.Exporting(data, folder))
			{
				ll.DataMember = "Customers";
				// With the customers as master records passed as variables, only their orders are
				// printed as a table, as the final expected text shows.
				ll.AutoMasterMode = LlAutoMasterMode.AsVariables;
				// No customer row makes this print throw, and the second Print on the same
				// component must still succeed.
				Assert.Throws<LL_NoData_Exception>(() => ll.Print(LlProject.List, Path.Combine(folder, "report.lst"), false, LlPrintMode.Export));
				data.Tables["Customers"].Rows.Add(1, "Alpha");
				data.Tables["Orders"].Rows.Add(10, 1, 99.5);
				ll.Print(LlProject.List, Path.Combine(folder, "report.lst"), false, LlPrintMode.Export);
			}
			Assert.Equal("OrderID\tCustomerID\tTotal\n10\t1\t99.5\n", File.ReadAllText(Path.Combine(folder, "out.txt")));
		}

		[Fact]
		public void TheSortOrderOfTheProjectsTableSortsItsRows()
		{
			// Sorting by Name DESC puts Beta before Alpha, the reverse of the rows' table order.
			string text = ExportEdited(TestData.CustomersWithOrders().Tables["Customers"], project => FirstTable(project).SortOrderId = "Name DESC");
			Assert.Equal("CustomerID\tName\n2\tBeta\n1\tAlpha\n", text);
		}

		[Fact]
		public void FullPagesAndSubTablesAreRetriedWithoutLosingOrRepeatingRows()
		{
			// 4 lines a page: rows that do not fit (-998) go to the next page under the repeated headers,
			// each customer's orders are a sub-table (-996)
			string text = ExportEdited(TestData.CustomersWithOrders(), project => project.SetProperty("PageLines", "4"));
			// Each \f ends a page. Page 2 repeats the customer header and the continued order
			// header before order 11, then holds Beta. Beta's order header moves to page 3
			// together with order 20.
			Assert.Equal(string.Join("\n",
				"CustomerID\tName", "1\tAlpha", "  OrderID\tCustomerID\tTotal", "  10\t1\t99.5", "\f",
				"CustomerID\tName", "  OrderID\tCustomerID\tTotal", "  11\t1\t12", "2\tBeta", "\f",
				"CustomerID\tName", "  OrderID\tCustomerID\tTotal", "  20\t2\t7.25") + "\n", text);
		}
	}
}
