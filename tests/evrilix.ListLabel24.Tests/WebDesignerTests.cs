using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Web.DataProviders;
using evrilix.ListLabel24.Web.WebDesigner.Client;
using evrilix.ListLabel24.Web.WebDesigner.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace evrilix.ListLabel24.Tests
{
	/// <summary>The web designer's server on a Kestrel host on 127.0.0.1, and its client provider.</summary>
	public class WebDesignerTests : IDisposable
	{
		private readonly IWebHost _host;
		private readonly string _baseUrl;
		private static readonly HttpClient Http = new HttpClient();

		public WebDesignerTests()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			_baseUrl = "http://127.0.0.1:" + port + "/";
			_host = new WebHostBuilder()
				.UseKestrel()
				.UseUrls(_baseUrl)
				.ConfigureServices(services =>
				{
					services.AddMvc().AddWebApiConventions().AddApplicationPart(typeof(WebDesignerController).Assembly);
					services.AddMemoryCache();
					services.AddHttpContextAccessor();
				})
				.Configure(app => app.UseMvc(routes => WebDesignerConfig.RegisterRoutes(routes)))
				.Build();
			_host.Start();
		}

		public void Dispose() => _host.Dispose();

		private static WebdesignerInstance NewInstance(object data)
		{
			var instance = new WebdesignerInstance { Datasource = data as IDataProvider ?? new AdoDataProvider((System.Data.DataSet)data) };
			WebDesignerConfig.ClientManager.AddClientInstance(instance);
			return instance;
		}

		private WebDesignerDataProvider ClientProvider(WebdesignerInstance instance)
		{
			var client = new SelratecHttpClient { DesignerInstanceID = Guid.Parse(instance.ID) };
			return new WebDesignerDataProvider(client, _baseUrl + "WebDesigner/", "WebDesigner");
		}

		[Fact]
		public void TheClientProviderPrintsTheServersMasterDetailRows()
		{
			var instance = NewInstance(TestData.CustomersWithOrders());
			string folder = TestData.NewFolder();
			using (var provider = ClientProvider(instance))
			using (var ll = TestData.Exporting(provider, folder))
				ll.Print(LlProject.List, Path.Combine(folder, "report.lst"), false, LlPrintMode.Export);
			Assert.Equal("CustomerID\tName\n1\tAlpha\n  OrderID\tCustomerID\tTotal\n  10\t1\t99.5\n  11\t1\t12\n2\tBeta\n  OrderID\tCustomerID\tTotal\n  20\t2\t7.25\n",
				File.ReadAllText(Path.Combine(folder, "out.txt")));
		}
	}
}
