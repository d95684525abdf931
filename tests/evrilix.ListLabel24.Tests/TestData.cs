using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>Data the print tests share, the tests' database, a free port and a scratch folder per test.</summary>
	internal static class TestData
	{
		/// <summary>The PostgreSQL database of the tests: the environment variable LL24_PG, else the one .ci/run creates.</summary>
		internal static readonly string PostgreSqlConnectionString = Environment.GetEnvironmentVariable("LL24_PG") ?? "Host=127.0.0.1;Username=ll24;Password=ll24;Database=ll24";

		internal static DataSet CustomersWithOrders()
		{
			var ds = new DataSet("Shop");
			DataTable customers = ds.Tables.Add("Customers");
			customers.Columns.Add("CustomerID", typeof(int));
			customers.Columns.Add("Name", typeof(string));
			customers.Rows.Add(1, "Alpha");
			customers.Rows.Add(2, "Beta");
			DataTable orders = ds.Tables.Add("Orders");
			orders.Columns.Add("OrderID", typeof(int));
			orders.Columns.Add("CustomerID", typeof(int));
			orders.Columns.Add("Total", typeof(double));
			orders.Rows.Add(10, 1, 99.5);
			orders.Rows.Add(11, 1, 12.0);
			orders.Rows.Add(20, 2, 7.25);
			ds.Relations.Add("Customers2Orders", customers.Columns["CustomerID"], orders.Columns["CustomerID"]);
			return ds;
		}

		internal static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ll24tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}

		/// <summary>A port of 127.0.0.1 that no one listens on.</summary>
		internal static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// <summary>A component that exports without dialogs to a text file in <paramref name="folder"/>.</summary>
		internal static ListLabel Exporting(object dataSource, string folder, string file = "out.txt")
		{
			var ll = new ListLabel { DataSource = dataSource, AutoShowPrintOptions = false, AutoShowSelectFile = false, AutoBoxType = LlBoxType.None };
			ll.ExportOptions.Add(LlExportOption.ExportTarget, "TXT");
			ll.ExportOptions.Add(LlExportOption.ExportPath, folder);
			ll.ExportOptions.Add(LlExportOption.ExportFile, file);
			return ll;
		}
	}
}
