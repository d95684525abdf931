/*
 * Prints from several kinds of data source: a DataSet with relations, a single DataTable, a list
 * of objects with child lists, and no source at all through the define events. It covers several
 * outputs: text export, preview, ExportConfiguration to a file or a stream, TriggerPrint and label
 * projects. ExportList prints a list project into a fresh folder, optionally setting DataMember
 * and then calling setUp before Print, and returns out.txt. The Order and Customer classes serve
 * as the object source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	public class PrintTests
	{
		public class Order
		{
			public int OrderID { get; set; }
			public string Item { get; set; }
		}

		/// <summary>
		/// Orders is a list property, so each customer's orders print as a sub-table under that
		/// customer.
		/// </summary>
		public class Customer
		{
			public string Name { get; set; }
			public List<Order> Orders { get; set; }
		}

		/// <summary>
		/// Joins the lines with \n and ends with one more \n, since the export ends its last line
		/// too.
		/// </summary>
		private static string Lines(params string[] lines) => string.Join("\n", lines) + "\n";

		private static string ExportList(object dataSource, string dataMember = null, Action<ListLabel> setUp = null)
		{
			string folder = TestData.NewFolder();
			using (var ll = TestData.Exporting(dataSource, folder))
			{
				if (dataMember != null)
					ll.DataMember = dataMember;
				// setUp runs after DataMember is set and before Print, so it can rely on the
				// chosen member.
				setUp?.Invoke(ll);
				ll.Print(LlProject.List, Path.Combine(folder, "report.lst"), false, LlPrintMode.Export);
			}
			return File.ReadAllText(Path.Combine(folder, "out.txt"));
		}

		[Fact]
		public void ExportsADataSetWithEachCustomersOrdersUnderIt()
		{
			// Each customer's orders follow it, indented two spaces, with the order header
			// repeated for every customer.
			Assert.Equal(Lines("CustomerID\tName", "1\tAlpha", "  OrderID\tCustomerID\tTotal", "  10\t1\t99.5", "  11\t1\t12",
				"2\tBeta", "  OrderID\tCustomerID\tTotal", "  20\t2\t7.25"), ExportList(TestData.CustomersWithOrders()));
		}

		[Fact]
		public void ExportsADataTable()
		{
			// A lone DataTable carries no relations, so no sub-table follows any row.
			Assert.Equal(Lines("CustomerID\tName", "1\tAlpha", "2\tBeta"), ExportList(TestData.CustomersWithOrders().Tables["Customers"]));
		}

		[Fact]
		public void ExportsAListOfObjectsWithTheirChildLists()
		{
			var customers = new List<Customer>
			{
				new Customer { Name = "Alpha", Orders = new List<Order> { new Order { OrderID = 10, Item = "Pen" }, new Order { OrderID = 11, Item = "Pad" } } },
				new Customer { Name = "Beta", Orders = new List<Order>() },
			};
			string text = ExportList(customers);
			// Beta's empty Orders list produces nothing under it, not even a header.
			Assert.Equal(Lines("Name", "Alpha", "  OrderID\tItem", "  10\tPen", "  11\tPad", "Beta"), text);
		}

		[Fact]
		public void DataMemberChoosesTheTablePrinted()
		{
			// Orders print as one flat table of every order, whichever customer they belong to.
			string text = ExportList(TestData.CustomersWithOrders(), "Orders");
			Assert.Equal(Lines("OrderID\tCustomerID\tTotal", "10\t1\t99.5", "11\t1\t12", "20\t2\t7.25"), text);
		}
	
		[Fact]
		public void PreviewWritesThePreviewFileAndRemovesItAfterShowingIt()
		{
			string folder = TestData.NewFolder();
			string project = Path.Combine(folder, "report.lst");
			string previewText = null;
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders().Tables["Customers"], folder))
			{
				// The preview file is read inside PrintingFinished because it no longer exists
				// after Print returns, as the asserts below check.
				ll.PrintingFinished += (s, e) => previewText = File.ReadAllText(Path.ChangeExtension(project, ".ll"));
				ll.Print(LlProject.List, project, false, LlPrintMode.Preview);
			}
			Assert.Equal(Lines("CustomerID\tName", "1\tAlpha", "2\tBeta"), previewText);
			// The preview file is removed, but the project file stays.
			Assert.False(File.Exists(Path.ChangeExtension(project, ".ll")));
			Assert.True(File.Exists(project));
		}

		[Fact]
		public void ExportConfigurationExportsToAFileAndToAStream()
		{
			string folder = TestData.NewFolder();
			string project = Path.Combine(folder, "report.lst");
			// This is a plain ListLabel, so the export target comes only from each
			// ExportConfiguration.
			using (var ll = new ListLabel { DataSource = TestData.CustomersWithOrders().Tables["Customers"] })
			{
				ll.Export(new ExportConfiguration(LlExportTarget.ExportTxt, Path.Combine(folder, "result.txt"), project));
				var stream = new MemoryStream();
				// The same export through streams: the project is passed as the bytes of the file
				// the first export used, and the output goes to a MemoryStream.
				ll.Export(new ExportConfiguration(LlExportTarget.ExportTxt, stream, new MemoryStream(File.ReadAllBytes(project))));
				Assert.Equal(File.ReadAllText(Path.Combine(folder, "result.txt")), new StreamReader(stream).ReadToEnd());

				// a failed export leaves its options to no later print
				Assert.ThrowsAny<ListLabelException>(() => ll.Export(new ExportConfiguration(LlExportTarget.ExportTxt, Path.Combine(folder, "none", "result.txt"), project)));
				// These options are added after the failed export, so the print has to write
				// printed.txt in folder and not use the failed export's missing path.
				ll.ExportOptions.Add(LlExportOption.ExportTarget, "TXT");
				ll.ExportOptions.Add(LlExportOption.ExportPath, folder);
				ll.ExportOptions.Add(LlExportOption.ExportFile, "printed.txt");
				ll.Print(LlProject.List, project, false, LlPrintMode.Export);
			}
			Assert.Equal(Lines("CustomerID\tName", "1\tAlpha", "2\tBeta"), File.ReadAllText(Path.Combine(folder, "result.txt")));
			// printed.txt matching result.txt shows that nothing from the failed export carried
			// over.
			Assert.Equal(File.ReadAllText(Path.Combine(folder, "result.txt")), File.ReadAllText(Path.Combine(folder, "printed.txt")));
		}

		[Fact]
		public void TriggerPrintExportsTheRegisteredReport()
		{
			string folder = TestData.NewFolder();
			string project = Path.Combine(folder, "report.lst");
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders(), folder))
			{
				ll.Print(LlProject.List, project, false, LlPrintMode.Export);
				// Exports the project written by the Print above, as TXT, into triggered.txt in
				// the same folder.
				ll.TriggerPrint(0, project, "TXT", folder, "triggered.txt");
			}
			Assert.Equal(File.ReadAllText(Path.Combine(folder, "out.txt")), File.ReadAllText(Path.Combine(folder, "triggered.txt")));
		}

		[Fact]
		public void PrintsOneLabelPerRowWithTheRowsVariables()
		{
			string folder = TestData.NewFolder();
			using (var ll = TestData.Exporting(TestData.CustomersWithOrders().Tables["Customers"], folder))
			{
				// A label project gives one label per customer row: each value of the row on its
				// own line, then an empty line.
				ll.Print(LlProject.Label, Path.Combine(folder, "labels.lbl"), false, LlPrintMode.Export);
			}
			Assert.Equal(Lines("1", "Alpha", "", "2", "Beta", ""), File.ReadAllText(Path.Combine(folder, "out.txt")));
		}

		[Fact]
		public void PrintsWithoutDataSourceThroughTheDefineEvents()
		{
			string folder = TestData.NewFolder();
			string[] names = { "Alpha", "Beta", "Gamma" };
			int next = 0;
			using (var ll = new ListLabel())
			{
				// With no DataSource, the records come only from the DefineFields handler. The
				// options here name only the output path and file.
				ll.ExportOptions.Add(LlExportOption.ExportPath, folder);
				ll.ExportOptions.Add(LlExportOption.ExportFile, "simple.txt");
				ll.DefineVariables += (s, e) => ll.Variables.Add("Title", "Names");
				ll.DefineFields += (s, e) =>
				{
					// the first call declares the fields (design mode), the others pass one record each
					ll.Fields.Add("Name", names[next]);
					ll.Fields.Add("Length", names[next].Length);
					// The design-mode call adds names[0] without advancing next, so the records
					// start again at Alpha. After Gamma, next becomes 3, which equals
					// names.Length, and the record is marked last.
					if (!e.IsDesignMode)
						e.IsLastRecord = ++next == names.Length;
				};
				ll.Print(LlProject.List, Path.Combine(folder, "simple.lst"), false, LlPrintMode.Export);
			}
			Assert.Equal(Lines("Name\tLength", "Alpha\t5", "Beta\t4", "Gamma\t5"), File.ReadAllText(Path.Combine(folder, "simple.txt")));
		}

		[Fact]
		public void MistakesTheComponentChecksForRaiseTheirExceptions()
		{
			using (var ll = new ListLabel())
			{
				// Print on a component with no data throws LL_NoData_Exception.
				Assert.Throws<LL_NoData_Exception>(() => ll.Print());
			}
			// A DataMember that names no table of the DataSet throws
			// LL_InvalidDataMemberException.
			Assert.Throws<LL_InvalidDataMemberException>(() => ExportList(TestData.CustomersWithOrders(), "Suppliers"));
		}
	}
}
