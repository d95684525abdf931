using System;
using System.Data;
using System.IO;
using evrilix.ListLabel24;

namespace PrintExample
{
	/// <summary>Exports a list of customers with their orders to a text file and prints the file's path.</summary>
	internal static class Program
	{
		private static void Main(string[] args)
		{
			var data = new DataSet("Shop");
			DataTable customers = data.Tables.Add("Customers");
			customers.Columns.Add("CustomerID", typeof(int));
			customers.Columns.Add("Name", typeof(string));
			customers.Rows.Add(1, "Alpha Ltd.");
			customers.Rows.Add(2, "Beta Inc.");
			DataTable orders = data.Tables.Add("Orders");
			orders.Columns.Add("OrderID", typeof(int));
			orders.Columns.Add("CustomerID", typeof(int));
			orders.Columns.Add("Total", typeof(decimal));
			orders.Rows.Add(10, 1, 99.50m);
			orders.Rows.Add(11, 1, 12.00m);
			orders.Rows.Add(20, 2, 7.25m);
			data.Relations.Add("CustomerOrders", customers.Columns["CustomerID"], orders.Columns["CustomerID"]);

			string folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "PrintExample");
			Directory.CreateDirectory(folder);
			string result = Path.Combine(folder, "customers.txt");

			using (var ll = new ListLabel())
			{
				ll.DataSource = data;
				// a project that does not exist yet is created by the engine: a list over each root table
				ll.Export(new ExportConfiguration(LlExportTarget.ExportTxt, result, Path.Combine(folder, "customers.lst")));
			}
			Console.WriteLine(result);
		}
	}
}
