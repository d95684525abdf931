/*
 * Registers MVC, the memory cache and the HTTP context accessor. The designer starter is mounted
 * before MVC, so "/StartDesigner" is answered there and never reaches routing, and the web
 * designer's routes are added ahead of the default Home/Index route.
 */
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Web.WebDesigner.Server;

namespace WebHost
{
	public class Startup
	{
		public void ConfigureServices(IServiceCollection services)
		{
			services.AddMvc().AddWebApiConventions();
			services.AddMemoryCache();
			services.AddHttpContextAccessor();
		}

		public void Configure(IApplicationBuilder app, IHostingEnvironment env)
		{
			DesignerSetup.Map(app, "/StartDesigner", () => new AdoDataProvider(Controllers.HomeController.CreateData()), Path.Combine(Path.GetTempPath(), "WebHostDesigner"));
			app.UseMvc(routes =>
			{
				WebDesignerConfig.RegisterRoutes(routes);
				routes.MapRoute("default", "{controller=Home}/{action=Index}");
			});
		}
	}
}
