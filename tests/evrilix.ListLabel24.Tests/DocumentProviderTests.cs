/*
 * Tests the document data providers: each prints a small document through a list project to
 * tab-separated text, with child rows indented two spaces under their parent row. Further tests
 * check each provider's rules for tables, relations, column names and types. Providers that talk
 * over the network use a Python server that Server starts on a free local port and kills when
 * disposed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using evrilix.ListLabel24.DataProviders;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>The JSON, XML, REST, CouchDB and SharePoint providers: a print job each, then their rules.</summary>
	public class DocumentProviderTests
	{
		/// <summary>
		/// Joins the lines with "\n" and adds a last one, so expected texts match the export's line
		/// ends.
		/// </summary>
		private static string Lines(params string[] lines) => string.Join("\n", lines) + "\n";

		private static string ExportList(object dataSource)
		{
			string folder = TestData.NewFolder();
			using (var ll = TestData.Exporting(dataSource, folder))
				ll.Print(LlProject.List, Path.Combine(folder, "report.lst"), false, LlPrintMode.Export);
			return File.ReadAllText(Path.Combine(folder, "out.txt"));
		}

		/// <summary>A row as "column=content|…".</summary>
		private static string Row(ITableRow row) => string.Join("|", row.Columns.Select(c => c.ColumnName + "=" + c.Content));

		private static string TableNames(IDataProvider provider) => string.Join(",", provider.Tables.Select(t => t.TableName));

		/// <summary>A Python server on a free port of 127.0.0.1: a stand-in of stubs/, or a module of Python's library.</summary>
		private sealed class Server : IDisposable
		{
			private readonly Process _process;
			public readonly int Port = TestData.FreePort();

			/// <summary>
			/// Walks up from the base directory to the first folder that holds stubs. A script
			/// ending in .py is resolved there and quoted; anything else, such as "-m http.server",
			/// goes to python3 as it is. The port comes first, then the arguments.
			/// </summary>
			public Server(string script, params string[] arguments)
			{
				string root = AppDomain.CurrentDomain.BaseDirectory;
				while (!Directory.Exists(Path.Combine(root, "stubs")))
					root = Path.GetDirectoryName(root);
				if (script.EndsWith(".py"))
					script = "\"" + Path.Combine(root, "stubs", script) + "\"";
				_process = Process.Start(new ProcessStartInfo("python3", script + " " + Port + " " + string.Join(" ", arguments)) { UseShellExecute = false, RedirectStandardError = true });
				// Polls by connecting every 100 ms: refused connects on attempts 0 to 99 are
				// retried, about ten seconds in all. A failure after that, or any other error,
				// kills the process and rethrows.
				for (int attempt = 0; ; attempt++)
				{
					try
					{
						using (new TcpClient("127.0.0.1", Port))
							return;
					}
					catch (SocketException) when (attempt < 100)
					{
						Thread.Sleep(100);
					}
					catch
					{
						Dispose();
						throw;
					}
				}
			}

			public string Url => "http://127.0.0.1:" + Port;

			public void Dispose()
			{
				// WaitForExit after Kill returns only once the process is gone, so its port is
				// closed before the next test.
				_process.Kill();
				_process.WaitForExit();
			}
		}

		[Fact]
		public void PrintsAJsonFileWithEachCustomersOrdersFromItsNestedArray()
		{
			string file = Path.Combine(TestData.NewFolder(), "customers.json");
			File.WriteAllText(file, "{\"Customers\": [" +
				"{\"Name\": \"Alpha\", \"Address\": {\"City\": \"Oslo\"}, \"Orders\": [{\"No\": 10, \"Item\": \"Pen\"}, {\"No\": 11, \"Item\": \"Pad\"}]}," +
				"{\"Name\": \"Beta\", \"Address\": {\"City\": \"Rome\"}, \"Orders\": [{\"No\": 20, \"Item\": \"Ink\"}]}]}");
			// The nested Address object becomes the column Address.City, while the Orders array
			// becomes a child table printed under each customer.
			var provider = new JsonDataProvider(new StreamReader(file));
			Assert.Equal(Lines("Name\tAddress.City", "Alpha\tOslo", "  No\tItem", "  10\tPen", "  11\tPad",
				"Beta\tRome", "  No\tItem", "  20\tInk"), ExportList(provider));
		}

		[Fact]
		public void PrintsAnXmlDocumentWithEachShopsOrders()
		{
			var document = new XmlDocument();
			document.LoadXml("<Shops><Shop Name='North'><Address><City>Oslo</City></Address><Order No='1'>Pen</Order><Order No='2'>Pad</Order></Shop>" +
				"<Shop Name='East'><Address><City>Rome</City></Address><Order No='3'/></Shop></Shops>");
			// With both flags, Address/City folds into the Shop row as Address.City. Each Order's
			// element text becomes its Text column, empty for the self-closed Order No='3'.
			var provider = new XmlDataProvider(document) { FlattenStructure = true, FlattenNodesWithNoAttributes = true };
			Assert.Equal(Lines("Name\tAddress.City", "North\tOslo", "  No\tText", "  1\tPen", "  2\tPad",
				"East\tRome", "  No\tText", "  3\t"), ExportList(provider));
		}

		[Fact]
		public void PrintsARestXmlReplyFromAUrlWithAParameter()
		{
			string folder = TestData.NewFolder();
			File.WriteAllText(Path.Combine(folder, "north.xml"), "<?xml version='1.0'?>\n<Shops><Shop Name='North'><Order No='1'><Item>Pen</Item></Order>" +
				"<Order No='2'><Item>Pad</Item></Order></Shop><Shop Name='Nord'/></Shops>");
			using (var files = new Server("-m http.server", "--bind", "127.0.0.1", "--directory", "\"" + folder + "\""))
			{
				// {{Region=north}} is a parameter whose value north fills the URL, so north.xml is
				// fetched from the local file server. Nord has no orders, so nothing is printed
				// under it.
				var provider = new RestDataProvider(files.Url + "/{{Region=north}}.xml");
				Assert.Equal(Lines("Name", "North", "  No\tItem", "  1\tPen", "  2\tPad", "Nord"), ExportList(provider));
			}
		}

		[Fact]
		public void PrintsACouchDbViewWithTheOrdersEachDocumentEmits()
		{
			using (var couch = new Server("couchdb/couchdb.py"))
			{
				// Arguments are host, database, view and port. The reply prints as one row with
				// total_rows and offset, its rows with id and key below, and each row's emitted
				// orders below those.
				var provider = new CouchDbDataProvider("127.0.0.1", "shop", "customers", couch.Port.ToString());
				Assert.Equal(Lines("total_rows\toffset", "2\t0", "  id\tkey", "  c2\tAlpha", "    no\titem", "    10\tPen", "    11\tPad",
					"  c1\tBeta", "    no\titem", "    20\tInk"), ExportList(provider));
			}
		}

		[Fact]
		public void PrintsSharePointListsWithTheOrdersLookingUpEachCustomer()
		{
			using (var site = new Server("sharepoint/sharepoint.py"))
			{
				// Each order's CustomerId finds its customer, so Ink prints under Beta (Id 1), and
				// Pen and Pad under Alpha. Gamma has no orders and an empty Since.
				var provider = new SharePointDataProvider(site.Url);
				Assert.Equal(Lines("Id\tTitle\tSince", "1\tBeta\t2021-03-04", "  Id\tItem\tTotal\tCustomerId", "  3\tInk\t7\t1",
					"2\tAlpha\t2019-11-12", "  Id\tItem\tTotal\tCustomerId", "  1\tPen\t3.5\t2", "  2\tPad\t2.25\t2", "3\tGamma\t"), ExportList(provider));
			}
		}

		[Fact]
		public void ASharePointListPrintedSortedIsUnsortedInTheNextPrintWithoutASortOrder()
		{
			using (var site = new Server("sharepoint/sharepoint.py"))
			{
				var provider = new SharePointDataProvider(site.Url);
				// The edited project sorts by Title descending, so Gamma leads. The second print
				// has no sort order and must show Beta first again, so the sort does not stay on
				// the provider.
				Assert.StartsWith(Lines("Id\tTitle\tSince", "3\tGamma\t"), PrintRuleTests.ExportEdited(provider, project => PrintRuleTests.FirstTable(project).SortOrderId = "Title DESC"));
				Assert.StartsWith(Lines("Id\tTitle\tSince", "1\tBeta\t2021-03-04"), ExportList(provider));
			}
		}

		[Fact]
		public void HarmlessMistakesGiveTheProvidersErrors()
		{
			using (var couch = new Server("couchdb/couchdb.py"))
			{
				// A view missing from the database fails in the constructor already, with this
				// message.
				var error = Assert.Throws<LL_BadDatabaseStructure_Exception>(() => new CouchDbDataProvider("127.0.0.1", "shop", "suppliers", couch.Port.ToString()));
				Assert.Equal("View \"suppliers\" not found in database \"shop\"", error.Message);
			}

			string nowhere = "http://127.0.0.1:" + TestData.FreePort();
			Assert.Throws<WebException>(() => new CouchDbDataProvider("127.0.0.1", "shop", "customers", nowhere.Split(':')[2]));
			Assert.Throws<WebException>(() => ExportList(new RestDataProvider(nowhere + "/shops.json")));
			var sharePoint = new SharePointDataProvider(nowhere);
			Assert.Throws<WebException>(() => ExportList(sharePoint));
			// a failed load is tried again
			Assert.Throws<WebException>(() => ExportList(sharePoint));
		}

		[Fact]
		public void JsonObjectsFlattenIntoColumnsUnlessTheyHoldArraysAndSettingsCountAfterTheConstructor()
		{
			// Flattened by default: Address and its nested Geo become dotted columns of Root, but
			// Depot holds an array, so it stays a table with Bins as its child. The relations are
			// named parent2child.
			var provider = new JsonDataProvider("{\"Name\": \"Alpha\", \"Address\": {\"City\": \"Oslo\", \"Geo\": {\"Lat\": 1.5}}, \"Depot\": {\"City\": \"Rome\", \"Bins\": [7]}}");
			IDataProvider data = provider;
			Assert.Equal("Root,Depot,Bins", TableNames(data));
			Assert.Equal("Name=Alpha|Address.City=Oslo|Address.Geo.Lat=1.5", Row(data.GetTable("Root").Rows.Single()));
			Assert.Equal("Root2Depot,Depot2Bins", string.Join(",", data.Relations.Select(r => r.RelationName)));
			ITableRow depot = data.GetTable("Depot").Rows.Single();
			Assert.Equal("City=Rome", Row(depot));
			Assert.Equal("Value=7", Row(depot.GetChildTable(data.GetRelation("Depot2Bins")).Rows.Single()));

			// Changes made after construction take effect on the next query: unflattened, each
			// object is its own table, and the root takes the new name.
			provider.FlattenStructure = false;
			provider.RootTableName = "Customer";
			Assert.Equal("Customer,Address,Geo,Depot,Bins", TableNames(data));
			Assert.Equal("Name=Alpha", Row(data.GetTable("Customer").Rows.Single()));
			Assert.Equal("Lat=1.5", Row(data.GetTable("Geo").Rows.Single()));
		}

		[Fact]
		public void JsonStringsHoldingADateAndTimeBecomeDates()
		{
			// Only strings with a time part become DateTime; the date-only Day stays a string.
			// Zoned's fraction .12 gives 120 ms. Null becomes the text "(NULL)" with type string.
			IDataProvider data = new JsonDataProvider("[{\"Local\": \"2020-01-02T03:04:05\", \"Zoned\": \"2020-01-02T03:04:05.12Z\", \"Day\": \"2020-01-02\", \"Text\": \"well-known\", \"Count\": 3, \"Ratio\": 0.5, \"Flag\": true, \"None\": null}]");
			var columns = data.GetTable("Root").Rows.Single().Columns.ToDictionary(c => c.ColumnName);
			Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), columns["Local"].Content);
			Assert.Equal(120, ((DateTime)columns["Zoned"].Content).Millisecond);
			Assert.Equal("2020-01-02", columns["Day"].Content);
			Assert.Equal("well-known", columns["Text"].Content);
			Assert.Equal(new[] { typeof(DateTime), typeof(DateTime), typeof(string), typeof(string), typeof(int), typeof(double), typeof(bool), typeof(string) },
				columns.Values.Select(c => c.DataType));
			Assert.Equal("(NULL)", columns["None"].Content);
		}

		[Fact]
		public void JsonArraysOfValuesAreTablesWithAValueColumn()
		{
			// The inner array ["nested"] gives no row in Tags, null becomes "(NULL)", and the
			// empty Sizes array still gives a table with no rows.
			IDataProvider data = new JsonDataProvider("{\"Tags\": [\"a\", [\"nested\"], 2, null], \"Sizes\": []}");
			Assert.Equal("Tags,Sizes", TableNames(data));
			Assert.Equal(new[] { "Value=a", "Value=2", "Value=(NULL)" }, data.GetTable("Tags").Rows.Select(Row));
			Assert.Empty(data.GetTable("Sizes").Rows);
		}

		[Fact]
		public void XmlAttributesAndTextAreColumnsAndChildElementsFlattenAsSet()
		{
			var document = new XmlDocument();
			// The default namespace does not appear in the table names. Unflattened, every element
			// is a table: Note, which has text alone, gets a Value column, while Order, which has
			// an attribute, gets its text as Text.
			document.LoadXml("<Shop xmlns='urn:shops' Name='North'><Note>open</Note><Address Zip='0150'><City>Oslo</City></Address>" +
				"<Order No='1'>Pen</Order><Order No='2'/></Shop>");
			var provider = new XmlDataProvider(document);
			IDataProvider data = provider;
			Assert.Equal("Shop,Note,Address,City,Order", TableNames(data));
			Assert.Equal("Name=North", Row(data.GetTable("Shop").Rows.Single()));
			Assert.Equal("Value=open", Row(data.GetTable("Note").Rows.Single()));
			Assert.Equal(new[] { "No=1|Text=Pen", "No=2|Text=" }, data.GetTable("Order").Rows.Select(Row));

			// The flag folds the attribute-less Note and City into their parents' rows. Address
			// stays a table because of its Zip attribute, which keeps its leading zero as text.
			// FlattenStructure then folds Address in as dotted columns.
			provider.FlattenNodesWithNoAttributes = true;
			Assert.Equal("Shop,Address,Order", TableNames(data));
			Assert.Equal("Name=North|Note=open", Row(data.GetTable("Shop").Rows.Single()));
			Assert.Equal("Zip=0150|City=Oslo", Row(data.GetTable("Address").Rows.Single()));

			provider.FlattenStructure = true;
			Assert.Equal("Shop,Order", TableNames(data));
			Assert.Equal("Name=North|Note=open|Address.Zip=0150|Address.City=Oslo", Row(data.GetTable("Shop").Rows.Single()));
		}

		[Fact]
		public void CouchDbProviderLoadsItsViewOnAnyFirstCallWithTheQueryParameters()
		{
			using (var couch = new Server("couchdb/couchdb.py"))
			{
				// Each new instance is queried first through a different member, first GetRelation
				// and then SupportsAnyBaseTable, and either must trigger the view load.
				IDataProvider data = new CouchDbDataProvider("127.0.0.1", "shop", "cities", couch.Port.ToString());
				Assert.Equal("cities", data.GetRelation("cities2rows").ParentTableName);
				data = new CouchDbDataProvider("127.0.0.1", "shop", "cities", couch.Port.ToString());
				Assert.True(data.SupportsAnyBaseTable);

				// QueryParameters go with the view request: descending with limit=1 leaves only
				// row c1 (Rome). Its last column, value.since, comes back as a DateTime.
				data = new CouchDbDataProvider("127.0.0.1", "shop", "cities", couch.Port.ToString()) { QueryParameters = "descending=true&limit=1" };
				ITableRow row = data.GetTable("rows").Rows.Single();
				Assert.StartsWith("id=c1|key=Rome|value.name=Beta|value.since=", Row(row));
				Assert.IsType<DateTime>(row.Columns.Last().Content);
			}
		}
	}
}
