using System;
using System.Runtime.InteropServices;

namespace evrilix.ListLabel24
{
	// Event arguments of the notifications sent while printing and exporting. Strings come from the
	// engine as UTF-16.

	/// <summary>
	/// Event arguments of <see cref="ListLabel.Evaluate"/>: the engine asks for the value of External$.
	/// </summary>
	public class EvaluateEventArgs : EventArgs
	{
		private LlExtFct _data;

		public EvaluateEventArgs(LlExtFct data)
		{
			_data = data;
		}

		/// <summary>The argument of External$</summary>
		public string Contents { get { return Marshal.PtrToStringUni(_data.contents); } }

		/// <summary>The result, set by the handler (at most 1023 characters)</summary>
		public string NewValue
		{
			get { return _data.newValue; }
			set { _data.newValue = value; }
		}

		/// <summary>Set by the handler when the argument cannot be evaluated</summary>
		public bool IsError
		{
			get { return _data.error != 0; }
			set { _data.error = value ? 1 : 0; }
		}

		/// <summary>The engine's data with the result</summary>
		public LlExtFct CallbackData { get { return _data; } }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.ExpressionError"/>: an expression of the project is invalid.
	/// </summary>
	public class ExpressionErrorEventArgs : EventArgs
	{
		public ExpressionErrorEventArgs(NtfyExprErrorEx data)
		{
			Expression = Marshal.PtrToStringUni(data.expression);
			Error = Marshal.PtrToStringUni(data.errorText);
		}

		/// <summary>The expression</summary>
		public string Expression { get; private set; }

		/// <summary>The error message</summary>
		public string Error { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.InfoMeter"/>: progress of a lengthy operation on the objects.
	/// </summary>
	public class InfoMeterEventArgs : EventArgs, IDisposable
	{
		public InfoMeterEventArgs(LlMeterInfo data)
		{
			Total = data.total;
			Current = data.current;
		}

		/// <summary>Number of steps of the operation</summary>
		public int Total { get; private set; }

		/// <summary>Steps done</summary>
		public int Current { get; private set; }

		/// <summary>The args hold no resources; they are disposable to end the notification's scope.</summary>
		public void Dispose()
		{
		}
	}

	/// <summary>
	/// The printer data of <see cref="HostPrinterEventArgs"/> and the ChangeDCProperties event arguments.
	/// </summary>
	public abstract class PrinterEventArgs : EventArgs
	{
		private LlPrinter _data;

		protected PrinterEventArgs(LlPrinter data)
		{
			_data = data;
		}

		/// <summary>Name of the printer</summary>
		public string PrinterName { get { return Marshal.PtrToStringUni(_data.printerName); } }

		/// <summary>The printer's device context; the handler may replace it</summary>
		public IntPtr DeviceContext
		{
			get { return _data.hDC; }
			set { _data.hDC = value; }
		}

		/// <summary>The printer's DEVMODE block, which the handler may change</summary>
		public IntPtr DevMode { get { return _data.devMode; } }

		/// <summary>The engine's data with the handler's changes</summary>
		public LlPrinter CallbackData { get { return _data; } }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.HostPrinter"/>: the engine asks the host for a printer
	/// device context.
	/// </summary>
	public class HostPrinterEventArgs : PrinterEventArgs
	{
		public HostPrinterEventArgs(LlPrinter data)
			: base(data)
		{
		}

		/// <summary>What the engine asks for</summary>
		public int Command { get { return CallbackData.command; } }

		/// <summary>The answer to the engine; 0 when the host leaves the printer to the engine</summary>
		public int ResultValue { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.ChangeDCPropertiesCreate"/>: the printer DC was created.
	/// </summary>
	public class ChangeDCPropertiesCreateEventArgs : PrinterEventArgs
	{
		public ChangeDCPropertiesCreateEventArgs(LlPrinter data)
			: base(data)
		{
		}
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.ChangeDCPropertiesDoc"/>: a document starts on the printer DC.
	/// </summary>
	public class ChangeDCPropertiesDocEventArgs : PrinterEventArgs
	{
		public ChangeDCPropertiesDocEventArgs(LlPrinter data)
			: base(data)
		{
		}
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.ChangeDCPropertiesPage"/>: a page starts on the printer DC.
	/// </summary>
	public class ChangeDCPropertiesPageEventArgs : PrinterEventArgs
	{
		public ChangeDCPropertiesPageEventArgs(LlPrinter data)
			: base(data)
		{
		}
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.PrintJobInfo"/>: the spooler state of a print job changed.
	/// </summary>
	public class PrintJobInfoEventArgs : EventArgs
	{
		public PrintJobInfoEventArgs(LlPrintJobInfo data)
		{
			JobId = data.jobId;
			Status = data.status;
		}

		/// <summary>The spooler's job id</summary>
		public int JobId { get; private set; }

		/// <summary>The JOB_STATUS_* flags of the spooler</summary>
		public int Status { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.ModifyMetafile"/>: a page metafile may be changed.
	/// </summary>
	public class ModifyMetafileEventArgs : EventArgs
	{
		public ModifyMetafileEventArgs(IntPtr metafileHandle)
		{
			MetafileHandle = metafileHandle;
		}

		/// <summary>Handle of the page's metafile</summary>
		public IntPtr MetafileHandle { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.NotifyMetafilePage"/>: a page was created as a metafile.
	/// </summary>
	public class NotifyEmfPageEventArgs : EventArgs
	{
		public NotifyEmfPageEventArgs(LlNtfyEMFHandle data)
		{
			Page = data.page;
			MetafileHandle = data.hEMF;
		}

		public int Page { get; private set; }

		/// <summary>Handle of the page's metafile</summary>
		public IntPtr MetafileHandle { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.PageExportFinished"/>: a page was written by the exporter.
	/// </summary>
	public class PageExportFinishedEventArgs : EventArgs
	{
		public PageExportFinishedEventArgs(LlNtfyExporterPageFinished data)
		{
			Page = data.page;
			FileName = Marshal.PtrToStringUni(data.fileName);
		}

		public int Page { get; private set; }

		/// <summary>The file written</summary>
		public string FileName { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.PageExported"/>: a page was exported.
	/// </summary>
	public class PageExportedEventArgs : EventArgs
	{
		public PageExportedEventArgs(LlNtfyPageExported data)
		{
			Page = data.page;
			FileName = Marshal.PtrToStringUni(data.fileName);
		}

		public int Page { get; private set; }

		/// <summary>The file written</summary>
		public string FileName { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.SaveReportStateItem"/> and <see cref="ListLabel.RestoreReportStateItem"/>.
	/// When saving, the handler keeps <see cref="StateObject"/>'s value; when restoring, it sets it.
	/// </summary>
	public class ReportStateItemEventArgs : EventArgs
	{
		public ReportStateItemEventArgs(LlNtfyReportStateItem data)
		{
			Name = Marshal.PtrToStringUni(data.name);
			StateObject = new NativeVariantWrapper(data.stateObject);
		}

		/// <summary>Name of the state item</summary>
		public string Name { get; private set; }

		/// <summary>The state value (its Object)</summary>
		public NativeVariantWrapper StateObject { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.HandleHyperlinkAction"/>: the mouse is over a link of the
	/// preview, or the link was clicked. Disposing the args hands a changed tooltip to the engine.
	/// </summary>
	public class HyperLinkClickedEventArgs : EventArgs, IDisposable
	{
		private readonly LlHyperLinkClicked _data;
		private NativeVariantWrapper _tooltip;

		public HyperLinkClickedEventArgs(LlHyperLinkClicked data)
		{
			_data = data;
			if (data.tooltip != IntPtr.Zero)
				_tooltip = new NativeVariantWrapper(data.tooltip);
		}

		/// <summary>The link target</summary>
		public string Hyperlink { get { return Marshal.PtrToStringUni(_data.hyperlink); } }

		/// <summary>True when the link was clicked, false while the mouse is over it</summary>
		public bool IsClick { get { return _data.function == 2; } }

		/// <summary>The tooltip shown while the mouse is over the link</summary>
		public string TooltipText
		{
			get { return _tooltip == null ? null : Convert.ToString(_tooltip.Object); }
			set
			{
				if (_tooltip != null)
					_tooltip.Object = value;
			}
		}

		/// <summary>The answer to the engine: 1 when the handler has dealt with the link</summary>
		public int ReturnValue { get; set; }

		/// <summary>The engine's data of the notification</summary>
		public LlHyperLinkClicked CallbackData { get { return _data; } }

		public void Dispose()
		{
			if (_tooltip != null)
			{
				_tooltip.Dispose();
				_tooltip = null;
			}
		}
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.TriggeredJobInUIThread"/>: a job triggered from another
	/// thread is to run on the thread of the component.
	/// </summary>
	public class TriggeredJobInUIThreadEventArgs : EventArgs
	{
		public TriggeredJobInUIThreadEventArgs(int jobHandle)
		{
			JobHandle = jobHandle;
		}

		/// <summary>The job to run</summary>
		public int JobHandle { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.QueryFileNameForExportJob"/>: the handler may change the
	/// file a part of a compound preview is written to.
	/// </summary>
	public class QueryFileNameForExportJobEventArgs : EventArgs
	{
		public QueryFileNameForExportJobEventArgs(string fileName)
		{
			FileName = fileName;
		}

		/// <summary>The file; the handler may change it</summary>
		public string FileName { get; set; }
	}
}
