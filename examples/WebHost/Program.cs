using System;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;

namespace WebHost
{
	/// <summary>
	/// Starts the example host with Kestrel on 127.0.0.1; the port comes from the first argument or the
	/// "port" setting (--port N, or ASPNETCORE_PORT), 5000 by default.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			BuildWebHost(args).Run();
		}

		public static IWebHost BuildWebHost(string[] args)
		{
			var builder = Microsoft.AspNetCore.WebHost.CreateDefaultBuilder(args)
				.UseContentRoot(AppDomain.CurrentDomain.BaseDirectory)
				.UseStartup<Startup>();
			string port = args.Length > 0 && !args[0].StartsWith("-") ? args[0] : builder.GetSetting("port") ?? "5000";
			return builder.UseUrls("http://127.0.0.1:" + port).Build();
		}
	}
}
