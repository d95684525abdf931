using System;

namespace evrilix.ListLabel24
{
	// Values shared with the engine: the engine's header (ll24.h) holds the same numbers.

	/// <summary>Project types and the flags that may accompany them.</summary>
	[Flags]
	public enum LlProject
	{
		Unknown = 0,
		Label = 1,
		List = 2,
		Card = 3,
		ListProjectTypeMask = 0x0f,
		NoNameInTitle = 0x2000,
		NoSelect = 0x4000,
		FileAlsoNew = 0x8000
	}

	/// <summary>Languages of the engine's user interface; Default lets the engine choose.</summary>
	public enum LlLanguage
	{
		Default = -1,
		GERMAN = 0,
		ENGLISH = 1,
		DUTCH = 2,
		FRENCH = 3,
		ITALIAN = 4,
		JAPANESE = 5,
		POLISH = 6,
		PORTUGUESE = 7,
		RUSSIAN = 8,
		SPANISH = 9,
		SWISS_GERMAN = 10
	}

	/// <summary>Debug output flags of the engine.</summary>
	[Flags]
	public enum LlDebug
	{
		Disabled = 0,
		Enabled = 1,
		LogToFile = 2,
		PrinterInfo = 4
	}

	/// <summary>Output destinations of a print job.</summary>
	public enum LlPrintMode
	{
		Normal = 0,
		Preview = 1,
		Export = 2,
		PreviewControl = 3
	}

	/// <summary>Progress and abort boxes shown while printing.</summary>
	public enum LlBoxType
	{
		None = 0,
		Normalwait = 1,
		NormalMeter = 2,
		BridgeMeter = 3,
		StandardAbort = 4,
		Marquee = 5
	}

	/// <summary>Types of variables and fields; also used as filter flags when enumerating fields.</summary>
	[Flags]
	public enum LlFieldType
	{
		Unknown = 0,
		Text = 0x01,
		Numeric = 0x02,
		Date = 0x04,
		Boolean = 0x08,
		Drawing = 0x10,
		Barcode = 0x20,
		Other = 0x100,
		Expression = 0x200,
		ExpressionVariant = 0x400
	}

	/// <summary>Options of a table passed with LlDbAddTable.</summary>
	[Flags]
	public enum LlTableOptions
	{
		None = 0,
		AccessSqlSortEnabled = 0x01,
		AccessSqlFilterEnabled = 0x02,
		OnlyFor1To1Relations = 0x04
	}

	/// <summary>Extension kinds addressed by LlXSetParameter.</summary>
	public enum LlExtensionType
	{
		Export = 1
	}

	/// <summary>Dictionary kinds of LlLocAddDictionaryEntry.</summary>
	public enum LlDictionaryType
	{
		Static = 1,
		Identifier = 2,
		Table = 3,
		Relation = 4,
		SortOrder = 5
	}

	/// <summary>Return codes of LlPrintFields and LlPrintFieldsEnd.</summary>
	public enum LlPrintFieldsReturnCode
	{
		NeedData = -998
	}

	/// <summary>Destinations of the print options dialog.</summary>
	public enum LlPrintDialogDestination
	{
		Preview = 2
	}

	/// <summary>Flags of LlPrintDeclareChartRow.</summary>
	public enum LlDeclareChartRow
	{
		ForObjects = 1
	}

	/// <summary>Job options read and written with LlSetOption/LlGetOption. Besides these, the code uses
	/// the raw numbers 16 (preview magnification), 172, 253, 259 and 338.</summary>
	public enum LlOption
	{
		AddVarsToFields = 1,
		AutoMultiPage = 2,
		CallbackMask = 3,
		CompressStorage = 41,
		ConvertCRLF = 5,
		DataproviderThreadedness = 6,
		DelayTableHeader = 7,
		DesignerExportParameter = 8,
		DesignerPreviewParameter = 9,
		DesignerPrintSingleThreaded = 10,
		EmfResolution = 11,
		ExpressionSeparatorRepresentationCode = 12,
		HelpAvailable = 13,
		IncludeFontDescent = 14,
		InterCharSpacing = 15,
		LCID = 51,
		ReportParameterNotifications = 53,
		LLXInterface = 17,
		LockNextCharRepresentationCode = 18,
		MaxRtfVersion = 19,
		NewExpressions = 20,
		NoAutoPropertyCorrection = 21,
		NoNoTableCheck = 22,
		NoParameterCheck = 23,
		PhantomspaceRepresentationCode = 24,
		PreviewHideSuccessMessage = 25,
		Preview_RectHeight = 26,
		Preview_RectLeft = 27,
		Preview_RectTop = 28,
		Preview_RectWidth = 29,
		Preview_Zoom_Percent = 30,
		SetCreationInfo = 31,
		SortVariables = 32,
		SpaceOptimization = 33,
		StorageSystem = 34,
		SupportPagebreak = 35,
		TabRepresentationCode = 36,
		TabStops = 37,
		TableColoring = 38,
		TextquoteRepresentationCode = 39,
		UIStyle = 40,
		Units = 4,
		UseBarcodeSizes = 42,
		VarsCaseSensitive = 43,
		XlatVarNames = 44,
		NoPrintJobSupervision = 45,
		UseHostprinter = 46,
		UseChartFields = 47,
		IncrementalPreview = 48,
		DrilldownAvailable = 49
	}

	/// <summary>Job string options read and written with LlSetOptionString/LlGetOptionString.</summary>
	public enum LlOptionString
	{
		LicensingInfo = 1,
		LogFilePath = 2,
		PreviewFileName = 3,
		ProjectPassword = 4
	}

	/// <summary>Options of a running print job.</summary>
	public enum LlPrintOption
	{
		Copies = 1,
		Copies_Supported = 2,
		Dialog_Destination = 3,
		Dialog_OnlyPrinterCopies = 4,
		PageIndex = 5,
		LastPage = 7
	}

	/// <summary>String options of a running print job.</summary>
	public enum LlPrintOptionString
	{
		Export = 1,
		PrinterName = 2
	}

	/// <summary>Notifications the engine sends to the callback.</summary>
	public static class LlMessage
	{
		public const int NtfyDrawObject = 1;
		public const int NtfyDrawPage = 2;
		public const int NtfyDrawProject = 3;
		public const int NtfyDrawTableLine = 4;
		public const int NtfyDrawTableField = 5;
		public const int NtfyEvaluate = 6;
		public const int NtfyMeter = 7;
		public const int NtfyProgress = 8;
		public const int NtfyExpressionError = 9;
		public const int NtfyFailsFilter = 10;
		public const int NtfyVariableHelpText = 11;
		public const int NtfySaveFilename = 12;
		public const int NtfyDesignerHelp = 13;
		public const int NtfyDesignerEnableMenu = 14;
		public const int NtfyDesignerModifyMenu = 15;
		public const int NtfyDesignerMenu = 16;
		public const int NtfyDesignerActionState = 17;
		public const int NtfyDesignerPrintJob = 18;
		public const int NtfyDesignerProjectLoad = 19;
		public const int NtfyInplaceDesignerClosed = 20;
		public const int NtfyViewerButtonState = 21;
		public const int NtfyViewerButtonClicked = 22;
		public const int NtfyViewerPrintStart = 23;
		public const int NtfyViewerPrintPage = 24;
		public const int NtfyViewerPrintEnd = 25;
		public const int NtfyViewerActionResult = 26;
		public const int NtfyHostPrinter = 27;
		public const int NtfyChangeDCPropertiesCreate = 28;
		public const int NtfyChangeDCPropertiesDoc = 29;
		public const int NtfyChangeDCPropertiesPage = 30;
		public const int NtfyPrintJobInfo = 31;
		public const int NtfyModifyMetafile = 32;
		public const int NtfyMetafilePage = 33;
		public const int NtfyDelayedValue = 34;
		public const int NtfyReplace = 35;
		public const int NtfyReportState = 36;
		public const int NtfyReportStateRestore = 37;
		public const int NtfyExporterPageFinished = 38;
		public const int NtfyPageExported = 39;
		public const int NtfyReportparametersCollected = 40;
		public const int NtfyReportparametersFinish = 41;
		public const int NtfyNotifyFrameHandle = 42;
		public const int NtfyDrilldownJob = 43;
		public const int NtfyQueryDrilldownDenied = 44;
		public const int NtfyExpressionToHostExpression = 45;
		public const int NtfyHyperlinkClicked = 46;
		public const int NtfyTriggeredJob = 47;
		public const int NtfyQueryFilenameForExportJob = 48;
		public const int NtfyQueryObjectLoadAllowed = 49;
		public const int NtfyQueryFilenameReplacement = 50;
		public const int NtfyBeforeProjectImport = 51;
	}

	/// <summary>Error codes returned by the engine; <see cref="LLException.CheckReturn"/> turns them into exceptions.</summary>
	internal static class LlErrorCode
	{
		internal const int BadJobHandle = -1;
		internal const int NotYetPrinting = -7;
		internal const int NoProject = -10;
		internal const int Printing = -12;
		internal const int Parameter = -18;
		internal const int BadExpression = -19;
		internal const int CfgNotFound = -22;
		internal const int CannotCreateTempFile = -28;
		internal const int NoDestination = -30;
		internal const int InvalidOperation = -31;
		internal const int UnknownProperty = -50;
		internal const int BadDatabaseStructure = -55;
		internal const int UserAborted = -99;
		internal const int TableChange = -996;
		internal const int RepeatData = -998;
	}
}
