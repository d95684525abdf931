/*
 * Serves the viewer page: Index passes options that load no CDN scripts and hooks
 * OnListLabelRequest, so each report the viewer asks for gets a new ListLabel over freshly made
 * data, with the project named in the request taken from the content root's Reports folder.
 * CreateData also feeds the designer that Startup mounts.
 */
using System.Data;
using System.IO;
using evrilix.ListLabel24;
using evrilix.ListLabel24.Web;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;

namespace WebHost.Controllers
{
	/// <summary>The viewer page: shows the report the example ships over the customers and orders it makes.</summary>
	public class HomeController : Controller
	{
		private readonly IHostingEnvironment _environment;

		public HomeController(IHostingEnvironment environment)
		{
			_environment = environment;
		}

		public IActionResult Index()
		{
			var options = new Html5ViewerOptions { UseCDNType = CDNType.None };
			// The handler runs once per viewer request, not when Index runs, so instances never
			// share one DataSet.
			options.OnListLabelRequest += (sender, e) => e.NewInstance = new ListLabel
			{
				DataSource = CreateData(),
				AutoProjectFile = Path.Combine(_environment.ContentRootPath, "Reports", e.ReportName)
			};
			return View(options);
		}

		internal static DataSet CreateData()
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
			// Orders becomes the child of Customers on CustomerID: customer 1 owns orders 10 and
			// 11, customer 2 owns order 20.
			data.Relations.Add("CustomerOrders", customers.Columns["CustomerID"], orders.Columns["CustomerID"]);
			return data;
		}
	}
}
