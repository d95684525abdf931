namespace evrilix.ListLabel24
{
	/// <summary>
	/// Prints a report the engine hands to the component while another one is shown: a drilldown report
	/// (to the preview file the engine names) or a triggered export (to the export file registered by
	/// <see cref="ListLabel.TriggerPrint(int, string, string, string, string)"/>).
	/// </summary>
	internal sealed class ListLabelDrilldownWorker
	{
		private readonly ListLabel _parent;
		private readonly DrilldownPrintJobOptions _options;

		internal ListLabelDrilldownWorker(ListLabel parent, DrilldownPrintJobOptions options)
		{
			_parent = parent;
			_options = options;
		}

		internal void Run()
		{
			LlCore core = _parent.Core;
			PrintJobOptions previousOptions = core.Options;
			string previousPreviewFile = core.LlGetOptionString(LlOptionString.PreviewFileName);
			core.Options = _options;
			try
			{
				if (!(_options is TriggeredPrintJobOptions))
					core.LlSetOptionString(LlOptionString.PreviewFileName, _options.PreviewFileName);
				_parent.Print(LlProject.Unknown, _options.ProjectFile, false, _options.Destination);
			}
			finally
			{
				core.Options = previousOptions;
				core.LlSetOptionString(LlOptionString.PreviewFileName, previousPreviewFile);
			}
		}
	}
}
