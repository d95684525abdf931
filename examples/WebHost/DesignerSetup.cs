using System;
using System.IO;
using evrilix.ListLabel24;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Web.WebDesigner.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

namespace WebHost
{
	/// <summary>
	/// Starts web designer sessions: a GET on the path creates a designer instance over the data the
	/// host makes, with the project "report.lst" (while there is none, a copy of the example's report
	/// Reports/customers.lst) and a repository in the folder, adds it to WebDesignerConfig.ClientManager
	/// and answers the designer's launch link.
	/// </summary>
	public static class DesignerSetup
	{
		public static void Map(IApplicationBuilder app, string path, Func<IDataProvider> dataSource, string folder)
		{
			app.Use((context, next) =>
			{
				if (context.Request.Path != path)
					return next();
				var instance = new WebdesignerInstance
				{
					Datasource = dataSource(),
					ProjectFile = Path.Combine(folder, "report.lst"),
					FileRepository = new FolderRepository(Path.Combine(folder, "repository")),
				};
				if (!File.Exists(instance.ProjectFile))
					File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Reports", "customers.lst"), instance.ProjectFile);
				instance.UploadCompleteAction = project => File.WriteAllBytes(instance.ProjectFile, project);
				instance.FilePath["report.lst"] = instance.ProjectFile;
				// what the designer reads first: where the data is served, and the project
				instance.ClientConfigData = JsonConvert.SerializeObject(new
				{
					Server = context.Request.Scheme + "://" + context.Request.Host + context.Request.PathBase + "/WebDesigner/",
					Controller = "WebDesigner",
					Instance = instance.ID,
					Project = "report.lst",
				});
				string launchUrl = WebDesignerHandlerController.BuildLaunchDesignerUrl(context, instance.ID, LlLanguage.ENGLISH);
				WebDesignerConfig.ClientManager.AddClientInstance(instance);
				return context.Response.WriteAsync(launchUrl);
			});
		}
	}
}
