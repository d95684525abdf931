using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace evrilix.ListLabel24
{
	// The data the engine passes with its notifications (lParam points to one of these structs for the
	// duration of the callback). All structs are sequential with the platform's natural alignment, so
	// the engine declares them as plain C structs with the fields in the same order (int = int32_t,
	// IntPtr = pointer). Strings the engine hands over are pointers to NUL-terminated UTF-16 text; the
	// fields marked VARIANT* point to a VARIANT (a string in it is a BSTR); a fixed UTF-16 buffer is
	// filled by the host and read back by the engine. Rectangles and positions are in engine units.

	/// <summary>A rectangle as Win32 RECT: left, top, right, bottom.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RECT
	{
		public int left;
		public int top;
		public int right;
		public int bottom;

		public static explicit operator Rectangle(RECT rect)
		{
			return Rectangle.FromLTRB(rect.left, rect.top, rect.right, rect.bottom);
		}

		public static explicit operator RECT(Rectangle rectangle)
		{
			return new RECT { left = rectangle.Left, top = rectangle.Top, right = rectangle.Right, bottom = rectangle.Bottom };
		}
	}

	/// <summary>A point as Win32 POINT: x, y.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct PointInt
	{
		public int x;
		public int y;
	}

	/// <summary>NtfyDrawObject: an object of the project is about to be drawn.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlObject
	{
		/// <summary>UTF-16 name of the object.</summary>
		public IntPtr objectName;
		public IntPtr hDC;
		public RECT rect;
	}

	/// <summary>NtfyDrawPage: a page is about to be drawn.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlPage
	{
		/// <summary>Page number, starting at 1.</summary>
		public int page;
		public IntPtr hDC;
		public RECT rect;
	}

	/// <summary>NtfyDrawProject: a label or card is about to be drawn.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlProjectStruct
	{
		public IntPtr hDC;
		public RECT rect;
	}

	/// <summary>NtfyDrawTableLine: the background of a table line is about to be drawn.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlTableLine
	{
		/// <summary>Index of the line in the table, starting at 0.</summary>
		public int lineIndex;
		public IntPtr hDC;
		public RECT rect;
	}

	/// <summary>NtfyDrawTableField: the background of a table cell is about to be drawn.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlTableField
	{
		public int lineIndex;
		/// <summary>Index of the column, starting at 0.</summary>
		public int columnIndex;
		public IntPtr hDC;
		public RECT rect;
	}

	/// <summary>NtfyEvaluate: the engine asks for the value of External$(contents).</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct LlExtFct
	{
		/// <summary>UTF-16 argument of the function.</summary>
		public IntPtr contents;
		/// <summary>Set to 1 by the host when the contents cannot be evaluated.</summary>
		public int error;
		/// <summary>The result, written by the host (1024 UTF-16 units including the NUL).</summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
		public string newValue;
	}

	/// <summary>NtfyExpressionError: an expression of the project is invalid.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NtfyExprErrorEx
	{
		/// <summary>UTF-16 text of the expression.</summary>
		public IntPtr expression;
		/// <summary>UTF-16 error message.</summary>
		public IntPtr errorText;
	}

	/// <summary>NtfyMeter: progress of a lengthy operation on the objects.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlMeterInfo
	{
		public int total;
		public int current;
	}

	/// <summary>NtfyHostPrinter and NtfyChangeDCProperties*: a printer device context.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlPrinter
	{
		/// <summary>What the engine asks the host for (NtfyHostPrinter); 0 for the ChangeDCProperties notifications.</summary>
		public int command;
		/// <summary>UTF-16 name of the printer.</summary>
		public IntPtr printerName;
		/// <summary>The device context; the host may replace it.</summary>
		public IntPtr hDC;
		/// <summary>The printer's DEVMODE block.</summary>
		public IntPtr devMode;
	}

	/// <summary>NtfyPrintJobInfo: the spooler state of a print job changed.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlPrintJobInfo
	{
		public int jobId;
		/// <summary>The JOB_STATUS_* flags of the spooler.</summary>
		public int status;
	}

	/// <summary>NtfyMetafilePage: a page of the output was created as a metafile.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlNtfyEMFHandle
	{
		public int page;
		public IntPtr hEMF;
	}

	/// <summary>NtfyDelayedValue: the designer needs the value of a variable declared as delayed.</summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct LlDelayedValue
	{
		/// <summary>UTF-16 name of the variable.</summary>
		public IntPtr name;
		/// <summary>The value, written by the host (1024 UTF-16 units including the NUL).</summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
		public string contents;
	}

	/// <summary>NtfyDesignerPrintJob: the designer's preview or export tab runs a print job.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlDesignerPrintJobInfo
	{
		public int userParameter;
		/// <summary>1 start the job, 2 abort it, 3 query whether it still runs, 4 finalize it.</summary>
		public int function;
		/// <summary>The highest page the job is to print; 0 for all.</summary>
		public int pages;
		/// <summary>1 when the job must not show dialogs.</summary>
		public int withoutDialog;
		/// <summary>UTF-16 name of the temporary project file to print.</summary>
		public IntPtr projectFileName;
		/// <summary>UTF-16 name of the project file open in the designer.</summary>
		public IntPtr originalProjectFileName;
		/// <summary>UTF-16 export format; empty for the preview.</summary>
		public IntPtr exportFormat;
		public IntPtr hWndPreviewControl;
		/// <summary>Event the host signals when the job state changes.</summary>
		public IntPtr hEvent;
	}

	/// <summary>NtfyDrilldownJob: a drilldown link in the preview was followed.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlDrilldownJobInfo
	{
		/// <summary>1 start the job, 2 finalize (end) it.</summary>
		public int function;
		public int jobId;
		public int userParameter;
		/// <summary>UTF-16 name of the table the drilldown report prints.</summary>
		public IntPtr tableName;
		public IntPtr relationName;
		public IntPtr parentTableName;
		/// <summary>UTF-16 key column(s) of the parent table.</summary>
		public IntPtr parentKey;
		/// <summary>UTF-16 key column(s) of the child table.</summary>
		public IntPtr childKey;
		/// <summary>UTF-16 key value of the clicked row.</summary>
		public IntPtr keyValue;
		/// <summary>UTF-16 name of the preview file the drilldown report is printed to.</summary>
		public IntPtr previewFileName;
		public IntPtr tooltipText;
		public IntPtr hWnd;
		public IntPtr attachInfo;
		/// <summary>UTF-16 project file (or repository id) of the report to print.</summary>
		public IntPtr projectFileName;
		/// <summary>UTF-16 export format of a triggered export job; empty for a drilldown report.</summary>
		public IntPtr exportFormat;
	}

	/// <summary>NtfyExpressionToHostExpression: a part of a filter expression to translate for the data source.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlExpressionToHostExpression
	{
		/// <summary>The kind of the part, an LlExpressionPart value.</summary>
		public int Part;
		public int ArgumentCount;
		/// <summary>UTF-16 name of the table the filter is for.</summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string TableName;
		/// <summary>VARIANT*: the name of the part (field, function, operator).</summary>
		public IntPtr Name;
		/// <summary>VARIANT*: the arguments 1-4.</summary>
		public IntPtr Argument1;
		public IntPtr Argument2;
		public IntPtr Argument3;
		public IntPtr Argument4;
		/// <summary>VARIANT*: the translated expression, written by the host.</summary>
		public IntPtr Result;
	}

	/// <summary>NtfyHyperlinkClicked: the mouse is over a link in the preview or clicked it.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlHyperLinkClicked
	{
		/// <summary>1 hover, 2 click.</summary>
		public int function;
		/// <summary>UTF-16 link target.</summary>
		public IntPtr hyperlink;
		/// <summary>VARIANT*: the tooltip the host may set while hovering.</summary>
		public IntPtr tooltip;
	}

	/// <summary>NtfyViewerPrintStart/Page/End: the preview prints its pages.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct ViewerPrintCallbackData
	{
		public int page;
		public int pageCount;
	}

	/// <summary>NtfyBeforeProjectImport: a project is about to be imported.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlNtfyHostImport
	{
		/// <summary>VARIANT*: the path of the item to import; the host may replace it.</summary>
		public IntPtr ItemPath;
	}

	/// <summary>NtfyViewerActionResult: an action of the preview window has ended.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LsNtfyAction
	{
		/// <summary>The action (print, export, mail, ...).</summary>
		public int action;
		/// <summary>0 when it succeeded, otherwise an error code.</summary>
		public int result;
	}

	/// <summary>NtfyReportState/NtfyReportStateRestore: a state item of the report is saved or restored.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlNtfyReportStateItem
	{
		/// <summary>UTF-16 name of the state item.</summary>
		public IntPtr name;
		/// <summary>VARIANT*: the state value.</summary>
		public IntPtr stateObject;
	}

	/// <summary>NtfyExporterPageFinished: a page was written by the exporter.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlNtfyExporterPageFinished
	{
		public int page;
		/// <summary>UTF-16 name of the written file.</summary>
		public IntPtr fileName;
	}

	/// <summary>NtfyPageExported: a page was exported.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlNtfyPageExported
	{
		public int page;
		/// <summary>UTF-16 name of the written file.</summary>
		public IntPtr fileName;
	}

	/// <summary>NtfyReportparametersCollected/Finish: the report parameters are ready.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct LlNtfyReportparametersCollected
	{
		/// <summary>The engine's stream with the collected parameters; zero when there is none.</summary>
		public IntPtr streamRPContents;
	}
}
