/*
 * Holds the settings for one viewer: toolbar buttons, theme and CDN choice, thumbnail, scrolling
 * and print values, export links, and the events and callbacks that Html5ViewerRenderer reads or
 * raises while building the page. The constructor sets the starting values; the DefaultValue
 * attributes only inform designers and serializers and set nothing themselves. A logger set here
 * takes precedence over the global one in Html5ViewerConfig.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using evrilix.ListLabel24.DataProviders;

namespace evrilix.ListLabel24.Web
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class Html5ViewerOptions : ISupportsLogger
	{
		public Html5ViewerOptions()
		{
			ShowToolbarExportButton = true;
			ShowToolbarPrintButton = true;
			ShowToolbarCancelButton = true;
			ShowDetailedErrorMessages = true;
			DataTheme = "a";
			// The renderer emits jQuery and jQuery Mobile tags only for JQuery and Google; any
			// other CDNType value adds neither.
			UseCDNType = CDNType.JQuery;
			AddViewPortMetatag = true;
			ShowThumbnails = true;
			ThumbnailsAvailable = true;
			UseOriginalURLsForImages = false;
			ExtendedScrolling = true;
			PrintTimeOut = 1000;
		}

		[Browsable(true)]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool ShowToolbarExportButton { get; set; }

		[Browsable(true)]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool ShowToolbarPrintButton { get; set; }

		[Browsable(true)]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool ShowToolbarCancelButton { get; set; }

		[Browsable(true)]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool ShowDetailedErrorMessages { get; set; }

		[Browsable(false)]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool AddViewPortMetatag { get; set; }

		[Browsable(true)]
		[NotifyParentProperty(true)]
		public CDNType UseCDNType { get; set; }

		[Browsable(true)]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		public string ThemeCSSUrl { get; set; }

		[Browsable(true)]
		[DefaultValue("")]
		[NotifyParentProperty(true)]
		public string ThemeIconsCSSUrl { get; set; }

		[Browsable(true)]
		[DefaultValue("a")]
		[NotifyParentProperty(true)]
		public string DataTheme { get; set; }

		[Browsable(true)]
		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		public bool UseUIMiniStyle { get; set; }

		[Browsable(true)]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool ShowThumbnails { get; set; }

		[Browsable(true)]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool ThumbnailsAvailable { get; set; }

		[Browsable(true)]
		[DefaultValue(true)]
		[NotifyParentProperty(true)]
		public bool ExtendedScrolling { get; set; }

		[Browsable(true)]
		[DefaultValue(1000)]
		[NotifyParentProperty(true)]
		public int PrintTimeOut { get; set; }


		/// <summary>
		/// The accessors keep the handlers in the internal OnListLabelRequestDelegate field, so
		/// other code in the assembly can invoke them, which a plain event allows only inside this
		/// class.
		/// </summary>
		[Browsable(true)]
		public event EventHandler<ListLabelRequestEventArgs> OnListLabelRequest
		{
			add
			{
				OnListLabelRequestDelegate += value;
			}

			remove
			{
				OnListLabelRequestDelegate -= value;
			}
		}
		internal EventHandler<ListLabelRequestEventArgs> OnListLabelRequestDelegate;


		[Browsable(false)]
		public object CustomData { get; set; }

		[Browsable(true)]
		public bool UseOriginalURLsForImages { get; set; }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Action OnDisposeCallback { get; set; }

		public delegate void RenderExportLinksDelegate(object sender, RequestExportLinksEventArgs e);
		public event RenderExportLinksDelegate OnRenderExportLinks;

		/// <summary>
		/// Called by the renderer after it has built the default export links, so handlers can
		/// adjust args before rendering; it is not reached when ExportLinks is set.
		/// </summary>
		internal void RaiseOnRenderExportLinks(object sender, RequestExportLinksEventArgs args)
		{
			if (OnRenderExportLinks != null)
				OnRenderExportLinks(sender, args);
		}

		// Optional. If ExportLinks is set, export links will not be queried from the control
		public IList<ViewerExportLink> ExportLinks { get; set; }

		#region Logging

		private ILlLogger _logger;

		/// <summary>
		/// Reads Html5ViewerConfig.Logger anew on each access while no logger has been set here, so
		/// a later change of the global logger is seen.
		/// </summary>
		internal ILlLogger Logger
		{
			get
			{
				return _logger ?? Html5ViewerConfig.Logger;
			}
		}

		/// <summary>
		/// With overrideExisting false the call only fills an empty slot and an earlier logger
		/// wins; null with true clears it back to the global fallback.
		/// </summary>
		public void SetLogger(ILlLogger logger, bool overrideExisting)
		{
			if (_logger == null || overrideExisting)
				_logger = logger;
		}

		#endregion
	}
}
