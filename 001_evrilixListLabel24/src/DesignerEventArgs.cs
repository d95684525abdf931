using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace evrilix.ListLabel24
{
	// Event arguments of the designer's notifications. Strings come from the engine as UTF-16.

	/// <summary>
	/// Event arguments of <see cref="ListLabel.ShowHelp"/>: the designer asks for help.
	/// </summary>
	public class ShowHelpEventArgs : EventArgs
	{
		internal ShowHelpEventArgs(LlHelpType helpType, int value, DesignerWindow window)
		{
			HelpType = helpType;
			Value = value;
			DesignerWindow = window;
		}

		/// <summary>The kind of help asked for</summary>
		public LlHelpType HelpType { get; private set; }

		/// <summary>The value that goes with the kind, such as the context id</summary>
		public int Value { get; private set; }

		/// <summary>The designer window, as owner for a help window</summary>
		public IWin32Window DesignerWindow { get; private set; }

		/// <summary>True when the handler has shown help; the designer then shows none of its own</summary>
		public bool IsProcessed { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.EnableMenu"/>: the designer updates the state of its menu.
	/// </summary>
	public class EnableMenuEventArgs : EventArgs
	{
		internal EnableMenuEventArgs(IntPtr menuHandle, DesignerWindow window)
		{
			MenuHandle = menuHandle;
			DesignerWindow = window;
		}

		/// <summary>Handle of the designer's menu</summary>
		public IntPtr MenuHandle { get; private set; }

		/// <summary>The designer window</summary>
		public IWin32Window DesignerWindow { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.ModifyMenu"/>: the designer has created its menu.
	/// </summary>
	public class ModifyMenuEventArgs : EventArgs
	{
		internal ModifyMenuEventArgs(IntPtr menuHandle, DesignerWindow window)
		{
			MenuHandle = menuHandle;
			DesignerWindow = window;
		}

		/// <summary>Handle of the designer's menu</summary>
		public IntPtr MenuHandle { get; private set; }

		/// <summary>The designer window</summary>
		public IWin32Window DesignerWindow { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.SelectMenu"/>: a menu item of the designer was chosen.
	/// </summary>
	public class SelectMenuEventArgs : EventArgs
	{
		internal SelectMenuEventArgs(int menuId, DesignerWindow window)
		{
			MenuId = menuId;
			DesignerWindow = window;
		}

		/// <summary>Id of the menu item</summary>
		public int MenuId { get; private set; }

		/// <summary>The designer window</summary>
		public IWin32Window DesignerWindow { get; private set; }

		/// <summary>True when the handler has carried out the command; the designer then does nothing</summary>
		public bool IsProcessed { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.SaveFilename"/>: the name of the project file chosen or saved.
	/// </summary>
	public class SaveFilenameEventArgs : EventArgs
	{
		public SaveFilenameEventArgs(string fileName, bool fromDesigner)
		{
			FileName = fileName;
			FromDesigner = fromDesigner;
		}

		/// <summary>The project file</summary>
		public string FileName { get; private set; }

		/// <summary>True when the designer saved the file, false when it was chosen for printing or designing</summary>
		public bool FromDesigner { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.VariableHelpText"/>: the designer asks for the description of
	/// a variable or field.
	/// </summary>
	public class VariableHelpTextEventArgs : EventArgs
	{
		public VariableHelpTextEventArgs(string variable)
		{
			Variable = variable;
			HelpText = string.Empty;
		}

		/// <summary>Name of the variable or field</summary>
		public string Variable { get; private set; }

		/// <summary>The description, set by the handler</summary>
		public string HelpText { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.DesignerPrintJob"/>: the designer's preview or export tab asks
	/// the host to run, abort, query or finalize a print job.
	/// </summary>
	public class DesignerPrintJobEventArgs : EventArgs
	{
		private readonly LlDesignerPrintJobInfo _data;

		public DesignerPrintJobEventArgs(LlDesignerPrintJobInfo data)
		{
			_data = data;
		}

		/// <summary>What the designer asks: 1 start, 2 abort, 3 query whether the job still runs, 4 finalize</summary>
		public int Function { get { return _data.function; } }

		/// <summary>The designer's own parameter of the job</summary>
		public int UserParameter { get { return _data.userParameter; } }

		/// <summary>The highest page to print; 0 for all</summary>
		public int MaxPages { get { return _data.pages; } }

		/// <summary>True when the job must not show dialogs</summary>
		public bool WithoutDialog { get { return _data.withoutDialog != 0; } }

		/// <summary>The temporary project file to print</summary>
		public string ProjectFileName { get { return Marshal.PtrToStringUni(_data.projectFileName); } }

		/// <summary>The project file open in the designer</summary>
		public string OriginalProjectFileName { get { return Marshal.PtrToStringUni(_data.originalProjectFileName); } }

		/// <summary>The export format; empty for the preview</summary>
		public string ExportFormat { get { return Marshal.PtrToStringUni(_data.exportFormat); } }

		/// <summary>The designer's preview control that shows the result</summary>
		public IntPtr PreviewControlHandle { get { return _data.hWndPreviewControl; } }

		/// <summary>Event to signal when the state of the job changes</summary>
		public IntPtr EventHandle { get { return _data.hEvent; } }

		/// <summary>The answer to the designer (for a query: 1 while the job runs)</summary>
		public int ReturnValue { get; set; }
	}

	/// <summary>
	/// Event arguments of a drilldown job: a drilldown link of the preview is followed and a report of the
	/// related data is printed to a preview file.
	/// </summary>
	public class DrilldownJobEventArgs : EventArgs
	{
		private readonly LlDrilldownJobInfo _data;

		public DrilldownJobEventArgs(LlDrilldownJobInfo data)
		{
			_data = data;
		}

		/// <summary>1 start the job, 2 finalize it</summary>
		public int Function { get { return _data.function; } }

		/// <summary>Id of the job, the same for its start and its end</summary>
		public int JobId { get { return _data.jobId; } }

		public int UserParameter { get { return _data.userParameter; } }

		/// <summary>The table the drilldown report prints</summary>
		public string TableName { get { return Marshal.PtrToStringUni(_data.tableName); } }

		/// <summary>The relation from the parent table to that table</summary>
		public string RelationName { get { return Marshal.PtrToStringUni(_data.relationName); } }

		public string ParentTableName { get { return Marshal.PtrToStringUni(_data.parentTableName); } }

		/// <summary>Key column(s) of the parent table</summary>
		public string ParentKey { get { return Marshal.PtrToStringUni(_data.parentKey); } }

		/// <summary>Key column(s) of the child table</summary>
		public string ChildKey { get { return Marshal.PtrToStringUni(_data.childKey); } }

		/// <summary>Key value of the clicked row</summary>
		public string KeyValue { get { return Marshal.PtrToStringUni(_data.keyValue); } }

		/// <summary>The preview file to print to</summary>
		public string PreviewFileName { get { return Marshal.PtrToStringUni(_data.previewFileName); } }

		public string TooltipText { get { return Marshal.PtrToStringUni(_data.tooltipText); } }

		/// <summary>The preview window</summary>
		public IntPtr WindowHandle { get { return _data.hWnd; } }

		public IntPtr AttachInfo { get { return _data.attachInfo; } }

		/// <summary>The project file (or repository id) of the report to print</summary>
		public string ProjectFileName { get { return Marshal.PtrToStringUni(_data.projectFileName); } }

		/// <summary>The export format of a triggered export job; empty for a drilldown report</summary>
		public string ExportFormat { get { return Marshal.PtrToStringUni(_data.exportFormat); } }

		/// <summary>The answer to the engine</summary>
		public int ReturnValue { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.NotifyFrameHandle"/>: the designer window was created.
	/// </summary>
	public class NotifyFrameHandleEventArgs : EventArgs
	{
		public NotifyFrameHandleEventArgs(IntPtr frameHandle)
		{
			FrameHandle = frameHandle;
		}

		/// <summary>Handle of the designer's frame window</summary>
		public IntPtr FrameHandle { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.QueryObjectLoadAllowed"/>: a project is about to be loaded in
	/// the designer.
	/// </summary>
	public class QueryObjectLoadAllowedEventArgs : EventArgs
	{
		/// <param name="fileName">Pointer to the UTF-16 name (file or repository id) of the project.</param>
		public QueryObjectLoadAllowedEventArgs(IntPtr fileName)
		{
			FileName = Marshal.PtrToStringUni(fileName);
		}

		/// <summary>The project file or repository id</summary>
		public string FileName { get; private set; }

		/// <summary>True to keep the project from being loaded</summary>
		public bool SuppressLoading { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.QueryFileNameReplacement"/>: the engine is about to use a file;
	/// the handler may give another file path or repository id.
	/// </summary>
	public class QueryFileNameReplacementEventArgs : EventArgs
	{
		private readonly IntPtr _variant;

		/// <param name="variant">Pointer to the VARIANT that holds the file path or repository id.</param>
		public QueryFileNameReplacementEventArgs(IntPtr variant)
		{
			_variant = variant;
			FilepathOrRepositoryId = Convert.ToString(Marshal.GetObjectForNativeVariant(variant));
		}

		/// <summary>The file path or repository id; setting it hands the new one to the engine</summary>
		public string FilepathOrRepositoryId
		{
			get { return _filepathOrRepositoryId; }
			set
			{
				Marshal.GetNativeVariantForObject(value, _variant);
				_filepathOrRepositoryId = value;
				HasModifiedFilepathOrRepositoryId = true;
			}
		}
		private string _filepathOrRepositoryId;

		/// <summary>True when the handler has given another file path or repository id</summary>
		public bool HasModifiedFilepathOrRepositoryId { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.BeforeProjectImport"/>: a project is about to be imported.
	/// </summary>
	public class BeforeProjectImportEventArgs : EventArgs
	{
		public BeforeProjectImportEventArgs(LlNtfyHostImport data)
		{
			ItemPath = Convert.ToString(Marshal.GetObjectForNativeVariant(data.ItemPath));
		}

		/// <summary>The path of the item to import</summary>
		public string ItemPath { get; private set; }

		/// <summary>True to cancel the import</summary>
		public bool CancelImport { get; set; }

		/// <summary>A file to import instead of the item</summary>
		public string FilepathForImport { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.DelayedValue"/>: the designer needs the value of a variable
	/// declared as delayed.
	/// </summary>
	public class DelayedValueEventArgs : EventArgs
	{
		private LlDelayedValue _data;

		public DelayedValueEventArgs(LlDelayedValue data)
		{
			_data = data;
		}

		/// <summary>Name of the variable</summary>
		public string Name { get { return Marshal.PtrToStringUni(_data.name); } }

		/// <summary>The value, set by the handler (at most 1023 characters)</summary>
		public string Contents
		{
			get { return _data.contents; }
			set { _data.contents = value; }
		}

		/// <summary>The engine's data with the value</summary>
		public LlDelayedValue DelayedValue { get { return _data; } }
	}
}
