using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Microsoft.Extensions.Caching.Memory;

namespace evrilix.ListLabel24.Web
{
	/// <summary>Settings of the HTML5 viewer shared by all viewer pages.</summary>
	public static class Html5ViewerConfig
	{
		/// <summary>The route prefix the viewer's client script sends its requests to.</summary>
		public static string RoutePrefix { get; set; } = "Html5Viewer";

		internal static ILlLogger Logger
		{
			get { return LoggingHelper.LlCoreDebugOutputLogger; }
		}

		internal static void EnsureIsConfigured()
		{
			if (string.IsNullOrWhiteSpace(RoutePrefix))
				throw new ListLabelException("Html5ViewerConfig.RoutePrefix must be set before a viewer page is rendered.");
		}
	}

	/// <summary>
	/// The viewer instances: each one holds the ListLabel that the application handed in for a report,
	/// kept in the memory cache under its instance id (the page's "llid") and disposed when it expires.
	/// </summary>
	internal static class Html5ViewerController
	{
		private const int InstanceLifetimeMinutes = 20;

		private class ViewerInstance
		{
			public Html5ViewerOptions Options;
			public ListLabel ListLabel;
		}

		internal static string CreateInstance(string reportName, Html5ViewerOptions options)
		{
			var args = new ListLabelRequestEventArgs(reportName);
			options.OnListLabelRequestDelegate?.Invoke(options, args);
			if (args.NewInstance == null)
				throw new ListLabelException("The viewer's OnListLabelRequest handler did not provide a ListLabel instance.");

			var instance = new ViewerInstance { Options = options, ListLabel = args.NewInstance };
			string id = Guid.NewGuid().ToString("N");
			MemoryCacheHelper.Default.Set(id, instance, new MemoryCacheEntryOptions
			{
				SlidingExpiration = TimeSpan.FromMinutes(InstanceLifetimeMinutes),
				PostEvictionCallbacks =
				{
					new PostEvictionCallbackRegistration
					{
						EvictionCallback = (key, value, reason, state) =>
						{
							var evicted = (ViewerInstance)value;
							evicted.ListLabel.Dispose();
							evicted.Options.OnDisposeCallback?.Invoke();
						}
					}
				}
			});
			options.Logger.Info(LogCategory.Net, "[Html5Viewer] Created viewer instance {0} for report '{1}'", id, reportName);
			return id;
		}

		private static ViewerInstance GetInstance(string instanceId)
		{
			if (MemoryCacheHelper.Default.Get(instanceId) is ViewerInstance instance)
				return instance;
			throw new ListLabelException("Unknown or expired viewer instance: " + instanceId);
		}

		/// <summary>The client's language code and date format for the instance's language, e.g. ("de", "DD.MM.YYYY").</summary>
		internal static KeyValuePair<string, string> GetLanguage(string instanceId)
		{
			return ReportParametersHelper.GetLanguagei18n(GetInstance(instanceId).ListLabel.Language);
		}

		/// <summary>The engine's string for the id; encoded for a JavaScript string literal when forJavaScript is set.</summary>
		internal static string GetTranslatedString(string instanceId, int stringId, bool forJavaScript)
		{
			string text = GetInstance(instanceId).ListLabel.Core.LoadString(stringId);
			return forJavaScript ? HttpUtility.JavaScriptStringEncode(text) : text;
		}

		/// <summary>
		/// The engine's caption of a button for a tooltip: the accelerator marks ('&amp;') removed and the
		/// text cut at the first of the given separators (e.g. "@" before a key hint).
		/// </summary>
		internal static string GetTranslatedStringFromButton(string instanceId, int stringId, params string[] separators)
		{
			string text = GetInstance(instanceId).ListLabel.Core.LoadString(stringId).Replace("&", string.Empty);
			foreach (string separator in separators)
			{
				int index = text.IndexOf(separator, StringComparison.Ordinal);
				if (index >= 0)
					text = text.Substring(0, index);
			}
			return text.Trim();
		}

		/// <summary>The names of the formats the viewer offers for download: every export format but the printer and the preview file.</summary>
		internal static IEnumerable<string> GetSupportedExportFormats(string instanceId)
		{
			GetInstance(instanceId);
			return Enum.GetValues(typeof(LlExportTarget)).Cast<LlExportTarget>()
				.Where(t => t != LlExportTarget.ExportPrinter && t != LlExportTarget.ExportMeta)
				.Select(ExportEnumHelper.GetString)
				.Distinct()
				.ToList();
		}
	}
}
