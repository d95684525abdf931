using System;
using System.Collections.Generic;

namespace evrilix.ListLabel24.Web
{
	/// <summary>Where the viewer page loads jQuery and jQuery Mobile from; None loads neither (the host page supplies them).</summary>
	public enum CDNType
	{
		JQuery,
		Google,
		None
	}

	/// <summary>Asks the application for the ListLabel instance that a new viewer instance works with.</summary>
	public class ListLabelRequestEventArgs : EventArgs
	{
		public ListLabelRequestEventArgs(string reportName)
		{
			ReportName = reportName;
		}

		/// <summary>The report the viewer shows.</summary>
		public string ReportName { get; }

		/// <summary>Set by the handler: the ListLabel, with its data source, that prints the report.</summary>
		public ListLabel NewInstance { get; set; }
	}

	/// <summary>One entry of the viewer's export popup.</summary>
	public class ViewerExportLink
	{
		public ViewerExportLink(string text, string href, string onClick, string target)
		{
			Text = text;
			Href = href;
			OnClick = onClick;
			Target = target;
		}

		/// <summary>The link's text, written into the page as HTML.</summary>
		public string Text { get; set; }
		public string Href { get; set; }
		public string OnClick { get; set; }
		public string Target { get; set; }

		/// <summary>The export format the link stands for (e.g. "PDF"); null for a link the application added.</summary>
		public string Format { get; set; }
	}

	/// <summary>The export links the viewer is about to show; handlers may add, change or remove them.</summary>
	public class RequestExportLinksEventArgs : EventArgs
	{
		public IList<ViewerExportLink> ExportLinks { get; } = new List<ViewerExportLink>();

		public ViewerExportLink AddExportLink(string text, string href, string onClick, string target)
		{
			var link = new ViewerExportLink(text, href, onClick, target);
			ExportLinks.Add(link);
			return link;
		}
	}
}
