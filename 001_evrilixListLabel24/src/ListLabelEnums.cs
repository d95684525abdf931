using System;

namespace evrilix.ListLabel24
{
	// Values of the ListLabel properties that are stored as engine options, and of event data.

	/// <summary>Measurement unit of the engine's coordinates (option Units).</summary>
	public enum LlUnits
	{
		SysDefault = 0
	}

	/// <summary>Expression mode of the designer (option NewExpressions).</summary>
	public enum LlNewExpressions
	{
		/// <summary>Legacy expressions.</summary>
		Pascal = 0,
		/// <summary>Formula expressions.</summary>
		Formula = 1
	}

	/// <summary>How preview data is stored (option StorageSystem).</summary>
	public enum LlStorageSystem
	{
		/// <summary>All pages in one file.</summary>
		SingleFile = 1
	}

	/// <summary>Treatment of tab characters in text objects (option TabStops).</summary>
	public enum LlTabStop
	{
		Delete = 0
	}

	/// <summary>Who colours table lines (option TableColoring).</summary>
	public enum LlTableColoring
	{
		/// <summary>The project's own colouring.</summary>
		ListLabel = 0,
		/// <summary>The application colours the lines (DrawTableLine, DrawTableField).</summary>
		Program = 1
	}

	// The dialog look is sent as one value: a mode (low bits) ORed with the frame, 3D text and bitmap
	// button flags, which therefore lie above the mode bits.

	/// <summary>Style of the engine's dialogs.</summary>
	public enum LlDialogMode
	{
		/// <summary>Dialog mode 10 with the classic UI style.</summary>
		Office2003 = 10,
		/// <summary>Sent as dialog mode 10 with UI style 1.</summary>
		Office2010 = 11,
		/// <summary>Sent as dialog mode 10 with UI style 2.</summary>
		Office2013 = 12
	}

	/// <summary>Frame flag of the dialog look.</summary>
	public enum LlDialogFrame
	{
		Standard = 0
	}

	/// <summary>3D text flag of the dialog look.</summary>
	public enum LlDialog3DText
	{
		Texts_2D = 0
	}

	/// <summary>Bitmap button flag of the dialog look.</summary>
	public enum LlDialogBitmapButton
	{
		Without_Bitmaps = 0
	}

	/// <summary>Parameter and result types of a <see cref="DesignerFunction"/> (flags).</summary>
	[Flags]
	public enum LlParamType
	{
		Double = 0x01,
		Date = 0x02,
		/// <summary>Same as <see cref="Date"/>: dates carry their time.</summary>
		DateTime = Date,
		String = 0x04,
		Bool = 0x08,
		Drawing = 0x10,
		Barcode = 0x20,
		All = Double | Date | String | Bool | Drawing | Barcode,
		/// <summary>The parameter may be NULL.</summary>
		CanBeNull = 0x1000
	}

	/// <summary>Kind of help the designer asks for (high word of the NtfyDesignerHelp value).</summary>
	public enum LlHelpType
	{
		/// <summary>Help for a context id (the low word).</summary>
		Context = 1,
		/// <summary>The table of contents.</summary>
		Contents = 3
	}

	/// <summary>State of a button of the preview window.</summary>
	public enum LlViewerButtonState
	{
		/// <summary>Leave the button as the preview has it.</summary>
		Default = 0,
		Enabled = 1,
		Disabled = 2,
		Hidden = 3
	}

	/// <summary>Phase of a print started from the preview window.</summary>
	public enum LlViewerPrintEvent
	{
		Start,
		Page,
		End
	}

	/// <summary>What a progress notification reports.</summary>
	public enum NotifyProgressEventType
	{
		/// <summary>The data structure is passed to the engine.</summary>
		DataInitialization,
		/// <summary>Records are printed.</summary>
		PrintProgress
	}
}
