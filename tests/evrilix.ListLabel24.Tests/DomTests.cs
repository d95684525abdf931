/*
 * Runs projects end to end: they are built through the DOM, saved, reopened, and printed to a
 * tab-separated text export whose contents are compared exactly. CreateCustomerList writes a list
 * that shows two of the three customer columns, and CustomersWithCity supplies the third, City, so
 * the export shows that only the columns in the lines are printed. Other tests show that unknown
 * properties throw, that a table missing from the data only logs a warning and prints nothing, and
 * that a REST datasource parameter becomes a report parameter whose edited value reaches a local
 * HTTP server.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Dom;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	public class DomTests
	{
		/// <summary>
		/// Keeps only warnings, formatted with their arguments; WantOutput accepts every level so
		/// no message is filtered out before it reaches Warn.
		/// </summary>
		private sealed class WarningLogger : ILlLogger
		{
			public readonly List<string> Warnings = new List<string>();
			public void Debug(LogCategory category, string format, params object[] args) { }
			public void Info(LogCategory category, string format, params object[] args) { }
			public void Warn(LogCategory category, string format, params object[] args) => Warnings.Add(string.Format(format, args));
			public void Error(LogCategory category, string format, params object[] args) { }
			public bool WantOutput(LogLevels level, LogCategory category) => true;
		}

		/// <summary>A list with one table showing number and name of the customers (not their city).</summary>
		private static void CreateCustomerList(ListLabel ll, string file, string tableId = "Customers")
		{
			// The project is saved and disposed before returning, so the caller can open it again
			// or print it.
			using (var project = new ProjectList(ll))
			{
				project.Create(file);
				SubItemTable table = project.Objects.AddNewReportContainer().SubItems.AddNewTable();
				table.TableId = tableId;
				TableLineHeader header = table.Lines.Header.AddNew();
				header.Fields.AddNewText().Contents = "'No.'";
				header.Fields.AddNewText().Contents = "'Customer'";
				TableLineData data = table.Lines.Data.AddNew();
				data.Fields.AddNewText().Contents = "Customers.CustomerID";
				TableFieldText name = data.Fields.AddNewText();
				name.Contents = "Customers.Name + '!'";
				// DOM properties are strings, so flags are set as "True" rather than as booleans.
				name.Font.Bold = "True";
				name.Frame.Left = "True";
				project.Save();
			}
		}

		private static DataTable CustomersWithCity()
		{
			DataTable customers = TestData.CustomersWithOrders().Tables["Customers"];
			// City is added to the data but never placed in a line; the expected export below has
			// no Berlin or Paris in it.
			customers.Columns.Add("City", typeof(string));
			customers.Rows[0]["City"] = "Berlin";
			customers.Rows[1]["City"] = "Paris";
			return customers;
		}

		[Fact]
		public void ACreatedProjectKeepsItsPropertiesAndPrintsOnlyTheColumnsItsLinesShow()
		{
			string folder = TestData.NewFolder();
			string file = Path.Combine(folder, "customers.lst");
			using (var ll = TestData.Exporting(CustomersWithCity(), folder))
			{
				CreateCustomerList(ll, file);
				using (var project = new ProjectList(ll))
				{
					project.Open(file);
					var table = (SubItemTable)((ObjectReportContainer)project.Objects[0]).SubItems[0];
					var name = (TableFieldText)table.Lines.Data[0].Fields[1];
					Assert.Equal("Customers", table.TableId);
					Assert.Equal("Customers.Name + '!'", name.Contents);
					Assert.Equal("True", name.Font.Bold);
					Assert.Equal("True", name.Frame.Left);
					// Right was never set, and reads back as "False".
					Assert.Equal("False", name.Frame.Right);
				}
				ll.Print(LlProject.List, file, false, LlPrintMode.Export);
			}
			// One header row and one row per customer, tab-separated, with the name expression
			// appending "!".
			Assert.Equal("No.\tCustomer\n1\tAlpha!\n2\tBeta!\n", File.ReadAllText(Path.Combine(folder, "out.txt")));
		}

		[Fact]
		public void UnknownPropertiesAndTablesOutsideTheDataAreHarmlessMistakes()
		{
			string folder = TestData.NewFolder();
			string file = Path.Combine(folder, "suppliers.lst");
			var logger = new WarningLogger();
			// Built directly rather than through TestData.Exporting so the warning logger can be
			// passed in; the two Auto flags keep dialogs from opening, and the export path and
			// file are set by hand.
			using (var ll = new ListLabel(logger) { DataSource = CustomersWithCity(), AutoShowPrintOptions = false, AutoShowSelectFile = false })
			{
				ll.ExportOptions.Add(LlExportOption.ExportPath, folder);
				ll.ExportOptions.Add(LlExportOption.ExportFile, "out.txt");
				// The table id "Suppliers" names a table that the data does not contain.
				CreateCustomerList(ll, file, "Suppliers");
				using (var project = new ProjectList(ll))
				{
					project.Open(file);
					Assert.Throws<LL_UnknownProperty_Exception>(() => project.Objects[0].GetProperty("NoSuchProperty"));
				}
				ll.Print(LlProject.List, file, false, LlPrintMode.Export);
			}
			// The missing table yields a logged warning instead of an exception, and the export
			// file is created but left empty.
			Assert.Contains("Table Suppliers was not found in database structure", logger.Warnings);
			Assert.Equal(string.Empty, File.ReadAllText(Path.Combine(folder, "out.txt")));
		}

		[Fact]
		public void DatasourceParametersBecomeReportParametersWhoseValuesReachTheProvider()
		{
			// Binding to port 0 lets the system choose a free port; the listener is stopped at
			// once so that HttpListener can take that port.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			var server = new HttpListener();
			server.Prefixes.Add("http://127.0.0.1:" + port + "/");
			server.Start();
			var requested = new List<string>();
			// Answers every request with a JSON body naming the country from the query string and
			// records each country asked for.
			var serving = new Thread(() =>
			{
				while (server.IsListening)
				{
					HttpListenerContext context;
					// GetContext throws once the server is stopped, which ends the thread.
					try { context = server.GetContext(); } catch (HttpListenerException) { return; }
					string country = context.Request.QueryString["country"];
					requested.Add(country);
					byte[] body = Encoding.UTF8.GetBytes("{\"Customers\":[{\"Name\":\"Shop in " + country + "\"}]}");
					context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			}) { IsBackground = true };
			serving.Start();

			string folder = TestData.NewFolder();
			string file = Path.Combine(folder, "shops.lst");
			try
			{
				// The placeholder in the URL declares a parameter Country whose default value is
				// DE.
				var provider = new RestDataProvider("http://127.0.0.1:" + port + "/shops?country={{Country=DE}}");
				using (var ll = TestData.Exporting(provider, folder))
				{
					ll.AutoShowSelectFile = false;
					// Design must leave a project at this path, because it is opened right after.
					ll.Design(LlProject.List, file);
					using (var project = new ProjectList(ll))
					{
						project.Open(file);
						ReportParameter country = project.ReportParameters[0];
						Assert.Equal("@Country", country.Identifier);
						// The default value is stored as a quoted string expression, so "FR" below
						// is written with quotes too.
						Assert.Equal("\"DE\"", country.DefaultValues.Data);
						country.DefaultValues.Data = "\"FR\"";
						project.Save();
					}
					ll.Print(LlProject.List, file, false, LlPrintMode.Export);
				}
			}
			finally
			{
				// Stopping in finally releases the port and ends the serving thread even if an
				// assertion fails.
				server.Stop();
			}
			Assert.Equal("Name\nShop in FR\n", File.ReadAllText(Path.Combine(folder, "out.txt")));
			// Only the last request is checked, because earlier ones made during design asked with
			// the default value.
			Assert.Equal("FR", requested[requested.Count - 1]);
		}
	}
}
