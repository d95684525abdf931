using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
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
			app.UseMvc(routes =>
			{
				WebDesignerConfig.RegisterRoutes(routes);
				routes.MapRoute("default", "{controller=Home}/{action=Index}");
			});
		}
	}
}
