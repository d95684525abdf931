using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using evrilix.ListLabel24.DataProviders;
using evrilix.ListLabel24.Internal;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// The managed wrapper of one job of the report engine. <see cref="ListLabel"/> drives the engine
	/// through it; engine return codes become exceptions through <see cref="LLException.CheckReturn"/>.
	/// </summary>
	public class LlCore : IDisposable
	{
		/// <summary>Bitness of the running process.</summary>
		public enum ProcessType
		{
			pt32Bit,
			pt64Bit
		}

		private static readonly Dictionary<IntPtr, LlDebugSinkHandler> _debugSinks = new Dictionary<IntPtr, LlDebugSinkHandler>();

		private readonly ListLabel _parent;
		private LlCallbackHandler _callback;
		private readonly Dictionary<int, object> _nativeAggregateResults = new Dictionary<int, object>();
		private string _usedTablesFile;
		private List<string> _usedTables;

		internal LlCore(ListLabel parent)
		{
			_parent = parent;
			Handle = -1;
			OwnsJob = true;
			Fields = new FieldCollection(this);
			Variables = new VariableCollection(this);
			ChartFields = new ChartFieldCollection(this);
		}

		internal LlCore(ListLabel parent, int jobHandle) : this(parent)
		{
			Handle = jobHandle;
			OwnsJob = false;
		}

		#region state
		internal ListLabel Parent => _parent;

		/// <summary>The engine's job handle, -1 while no job is open.</summary>
		public int Handle { get; private set; }

		/// <summary>False when the job was opened by someone else and only wrapped here.</summary>
		public bool OwnsJob { get; private set; }

		public FieldCollection Fields { get; private set; }
		public VariableCollection Variables { get; private set; }
		public ChartFieldCollection ChartFields { get; private set; }

		/// <summary>The language the engine chose for the job.</summary>
		public int Language => NativeMethods.LlGetLanguage(Handle);

		/// <summary>True between LlPrintWithBoxStart and LlPrintEnd.</summary>
		public bool IsPrinting { get; private set; }

		/// <summary>True while this or any other core of the same component prints.</summary>
		public bool IsPrintingEx => IsPrinting || _parent.RunningPrintJobsInSingleThreadedMode.Count != 0;

		/// <summary>The project file of the print job being prepared.</summary>
		public string FileNamePendingPrint { get; set; }

		/// <summary>The printer the next print jobs go to.</summary>
		public string FixedPrinterName { get; set; }

		/// <summary>The folder for preview files; null keeps them beside the project.</summary>
		public string TempPath { get; set; }

		internal PrintJobOptions Options { get; set; }
		internal bool IsDesigningFromStream { get; set; }
		internal bool DomActive { get; set; }
		internal Dom.ProjectBase CurrentlySearchedDomProject { get; set; }
		internal bool IsDrilldownDenied { get; set; }

		/// <summary>The device contexts the engine hands to drawing callbacks are in pixels already.</summary>
		internal bool NeedsScalingInCallback => false;

		internal List<string> PassedTables { get; } = new List<string>();
		internal List<string> SuppressedTables { get; } = new List<string>();
		internal List<string> PassedRelations { get; } = new List<string>();
		internal List<string> VisitedRelations { get; } = new List<string>();
		internal List<string> RootTables { get; } = new List<string>();
		internal List<ITableRelation> DelayedRelations { get; } = new List<ITableRelation>();

		public static ProcessType CurrentProcessType => IntPtr.Size == 8 ? ProcessType.pt64Bit : ProcessType.pt32Bit;
		#endregion

		#region job
		public void LlJobOpen(int language)
		{
			Handle = LLException.CheckReturn(NativeMethods.LlJobOpen(language));
		}

		public void LlJobOpenLCID(int lcid)
		{
			Handle = LLException.CheckReturn(NativeMethods.LlJobOpenLCID(lcid));
		}

		public void LlJobClose()
		{
			NativeMethods.LlJobClose(Handle);
			Handle = -1;
		}

		public void Dispose()
		{
			if (OwnsJob && Handle != -1)
			{
				NativeMethods.LlSetNotificationCallback(Handle, null);
				LlJobClose();
			}
			_callback = null;
		}

		/// <summary>Registers the notification callback; the delegate is kept alive here.</summary>
		public void LlSetNotificationCallback(LlCallbackHandler callback)
		{
			_callback = callback;
			LLException.CheckReturn(NativeMethods.LlSetNotificationCallback(Handle, callback));
		}

		/// <summary>The application's active window, the owner of the engine's dialogs; zero without one.</summary>
		public IntPtr GetActiveWindow()
		{
			// Form.ActiveForm is only asked when a form is open, so that a console program needs no display.
			if (System.Windows.Forms.Application.OpenForms.Count == 0)
				return IntPtr.Zero;
			return System.Windows.Forms.Form.ActiveForm?.Handle ?? IntPtr.Zero;
		}
		#endregion

		#region options
		public void LlSetOption(LlOption option, int value) => LlSetOption((int)option, new IntPtr(value));
		public void LlSetOption(LlOption option, IntPtr value) => LlSetOption((int)option, value);
		public void LlSetOption(int option, int value) => LlSetOption(option, new IntPtr(value));

		public void LlSetOption(int option, IntPtr value)
		{
			LLException.CheckReturn(NativeMethods.LlSetOption(Handle, option, value));
		}

		public IntPtr LlGetOption(int option) => NativeMethods.LlGetOption(Handle, option);

		public static IntPtr LlGetOption(int jobHandle, int option) => NativeMethods.LlGetOption(jobHandle, option);

		public void LlSetOptionString(LlOptionString option, string value) => LlSetOptionString((int)option, value);

		public void LlSetOptionString(int option, string value)
		{
			LLException.CheckReturn(NativeMethods.LlSetOptionString(Handle, option, value ?? string.Empty));
		}

		public string LlGetOptionString(LlOptionString option)
		{
			LLException.CheckReturn(NativeMethods.LlGetOptionString(Handle, (int)option, out IntPtr value));
			return NativeMethods.PtrToString(value);
		}

		public static void LlSetDlgboxMode(int mode) => NativeMethods.LlSetDlgboxMode(mode);

		public static void LlSetDebug(LlDebug debug) => NativeMethods.LlSetDebug((int)debug);

		public string LoadString(int id) => LoadString(Handle, id);

		public static string LoadString(int jobHandle, int id)
		{
			LLException.CheckReturn(NativeMethods.LlLoadString(jobHandle, id, out IntPtr text));
			return NativeMethods.PtrToString(text);
		}
		#endregion

		#region debug sinks
		/// <summary>Passes the engine's debug output of the calling thread to <paramref name="logger"/>.</summary>
		public static IntPtr SetDebugSinkForCurrentThreadFromLogger(ILlLogger logger)
		{
			LlDebugSinkHandler sink = (level, text) => logger.Debug(LogCategory.Net, "{0}", NativeMethods.PtrToString(text));
			IntPtr handle = NativeMethods.LlAddDebugSink(sink);
			lock (_debugSinks)
				_debugSinks[handle] = sink;
			return handle;
		}

		public static void LlRemoveDebugSinkForCurrentThread(IntPtr handle)
		{
			NativeMethods.LlRemoveDebugSink(handle);
			lock (_debugSinks)
				_debugSinks.Remove(handle);
		}
		#endregion

		#region data definition
		/// <summary>Forgets the tables and relations passed for the previous job.</summary>
		internal void CleanUpDataStructure()
		{
			PassedTables.Clear();
			SuppressedTables.Clear();
			PassedRelations.Clear();
			VisitedRelations.Clear();
			RootTables.Clear();
			DelayedRelations.Clear();
			LLException.CheckReturn(NativeMethods.LlDbAddTable(Handle, string.Empty, string.Empty, 0));
		}

		public void LlDbAddTable(string table) => LlDbAddTable(table, LlTableOptions.None);

		public void LlDbAddTable(string table, LlTableOptions options)
		{
			LLException.CheckReturn(NativeMethods.LlDbAddTable(Handle, table, table, (int)options));
		}

		public void LlDbAddTableRelation(string childTable, string parentTable, string relationId, string childColumns, string parentColumns)
		{
			LLException.CheckReturn(NativeMethods.LlDbAddTableRelation(Handle, childTable, parentTable, relationId, childColumns, parentColumns));
		}

		public void LlDbAddTableSortOrder(string table, string sortOrderId, string displayName)
		{
			LLException.CheckReturn(NativeMethods.LlDbAddTableSortOrder(Handle, table, sortOrderId, displayName));
		}

		public void LlDbSetMasterTable(string table)
		{
			LLException.CheckReturn(NativeMethods.LlDbSetMasterTable(Handle, table));
		}

		/// <summary>
		/// The tables the project pending print uses, or null when that is unknown (no such project yet).
		/// </summary>
		internal List<string> GetUsedTables()
		{
			if (string.IsNullOrEmpty(FileNamePendingPrint))
				return null;
			if (_usedTablesFile != FileNamePendingPrint)
			{
				_usedTablesFile = FileNamePendingPrint;
				_usedTables = null;
				if (NativeMethods.LlGetUsedTables(Handle, FileNamePendingPrint, out IntPtr tables) >= 0)
					_usedTables = new List<string>(NativeMethods.PtrToString(tables).Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries));
			}
			return _usedTables;
		}

		internal bool UsedIdentifiersContainTable(string table)
		{
			List<string> usedTables = GetUsedTables();
			return usedTables == null || usedTables.Contains(table);
		}

		public bool LlPrintIsVariableOrFieldUsed(string name)
		{
			return LLException.CheckReturn(NativeMethods.LlPrintIsVariableOrFieldUsed(Handle, name)) == 1;
		}

		public string LlGetFieldContents(string name, bool variable)
		{
			int result = variable ? NativeMethods.LlGetVariableContents(Handle, name, out IntPtr contents) : NativeMethods.LlGetFieldContents(Handle, name, out contents);
			LLException.CheckReturn(result);
			return NativeMethods.PtrToString(contents);
		}

		public IntPtr LlEnumGetFirstField(LlFieldType flags) => NativeMethods.LlEnumGetFirstField(Handle, (int)flags);

		public IntPtr LlEnumGetNextEntry(IntPtr position, LlFieldType flags) => NativeMethods.LlEnumGetNextEntry(Handle, position, (int)flags);

		public void LlEnumGetEntry(IntPtr position, ref string name, ref string contents, ref IntPtr handle, ref LlFieldType type)
		{
			LLException.CheckReturn(NativeMethods.LlEnumGetEntry(Handle, position, out IntPtr namePtr, out IntPtr contentsPtr, out handle, out int fieldType));
			name = NativeMethods.PtrToString(namePtr);
			contents = NativeMethods.PtrToString(contentsPtr);
			type = (LlFieldType)fieldType;
		}

		public void LlLocAddDictionaryEntry(int lcid, string key, string value, LlDictionaryType type)
		{
			LLException.CheckReturn(NativeMethods.LlLocAddDictionaryEntry(Handle, lcid, key, value, (int)type));
		}

		public string LlUtilsIDFromOrgID(string orgId) => LlUtilsIDFromOrgIDStatic(orgId, Handle);

		public static string LlUtilsIDFromOrgIDStatic(string orgId, int jobHandle)
		{
			LLException.CheckReturn(NativeMethods.LlUtilsIDFromOrgID(orgId, out IntPtr id));
			return NativeMethods.PtrToString(id);
		}

		public LlProject LlUtilsGetProjectType(string projectFile) => (LlProject)NativeMethods.LlUtilsGetProjectType(Handle, projectFile);
		#endregion

		#region printing
		public void LlPrintWithBoxStart(LlProject projectType, string projectFile, LlPrintMode printMode, LlBoxType boxType, IntPtr hWnd, string title)
		{
			_nativeAggregateResults.Clear();
			_parent.UpdateLLXBase(true);
			IsPrinting = true;
			try
			{
				LLException.CheckReturn(NativeMethods.LlPrintWithBoxStart(Handle, (int)projectType, projectFile, (int)printMode, (int)boxType, hWnd, title));
				if (!string.IsNullOrEmpty(FixedPrinterName))
					LlPrintSetOptionString(LlPrintOptionString.PrinterName, FixedPrinterName);
			}
			catch
			{
				IsPrinting = false;
				_parent.RemoveLLXBase(true);
				throw;
			}
		}

		/// <summary>Starts a page (or prints a label); false when the engine wants the call repeated.</summary>
		public bool LlPrint()
		{
			return LLException.CheckReturn(NativeMethods.LlPrint(Handle)) != LlErrorCode.RepeatData;
		}

		public int LlPrintFields() => LLException.CheckReturn(NativeMethods.LlPrintFields(Handle));

		public int LlPrintFieldsEnd() => LLException.CheckReturn(NativeMethods.LlPrintFieldsEnd(Handle));

		public void LlPrintEnd() => LlPrintEnd(0);

		/// <summary>Ends the print job and writes its output; nothing happens after an abort.</summary>
		public void LlPrintEnd(int pages)
		{
			if (!IsPrinting)
				return;
			try
			{
				LLException.CheckReturn(NativeMethods.LlPrintEnd(Handle, pages));
			}
			finally
			{
				FinishPrintJob();
			}
		}

		public void LlPrintAbort()
		{
			if (!IsPrinting)
				return;
			try
			{
				LLException.CheckReturn(NativeMethods.LlPrintAbort(Handle));
			}
			finally
			{
				FinishPrintJob();
			}
		}

		private void FinishPrintJob()
		{
			IsPrinting = false;
			_parent.RemoveLLXBase(true);
			_parent.CleanUpAfterPrint();
			_parent.OnPrintJobFinished(EventArgs.Empty);
		}

		public void LlPrintResetProjectState() => LLException.CheckReturn(NativeMethods.LlPrintResetProjectState(Handle));

		public void LlPrintSetBoxText(string text, int percent) => LLException.CheckReturn(NativeMethods.LlPrintSetBoxText(Handle, text, percent));

		public int LlPrintGetOption(LlPrintOption option) => LLException.CheckReturn(NativeMethods.LlPrintGetOption(Handle, (int)option));

		public void LlPrintSetOption(LlPrintOption option, int value) => LLException.CheckReturn(NativeMethods.LlPrintSetOption(Handle, (int)option, value));

		public void LlPrintSetOptionString(LlPrintOptionString option, string value) => LLException.CheckReturn(NativeMethods.LlPrintSetOptionString(Handle, (int)option, value ?? string.Empty));

		public void LlPrintGetPrinterInfo(ref string printerName, ref string port)
		{
			LLException.CheckReturn(NativeMethods.LlPrintGetPrinterInfo(Handle, out IntPtr name, out IntPtr portPtr));
			printerName = NativeMethods.PtrToString(name);
			port = NativeMethods.PtrToString(portPtr);
		}

		public void LlPrintOptionsDialog(IntPtr hWnd, string text) => LLException.CheckReturn(NativeMethods.LlPrintOptionsDialog(Handle, hWnd, text));

		public int LlPrintDbGetRootTableCount() => LLException.CheckReturn(NativeMethods.LlPrintDbGetRootTableCount(Handle));

		public string LlPrintDbGetCurrentTable()
		{
			LLException.CheckReturn(NativeMethods.LlPrintDbGetCurrentTable(Handle, out IntPtr table));
			return NativeMethods.PtrToString(table);
		}

		public string LlPrintDbGetCurrentTableRelation()
		{
			LLException.CheckReturn(NativeMethods.LlPrintDbGetCurrentTableRelation(Handle, out IntPtr relation));
			return NativeMethods.PtrToString(relation);
		}

		public string LlPrintDbGetCurrentTableSortOrder()
		{
			LLException.CheckReturn(NativeMethods.LlPrintDbGetCurrentTableSortOrder(Handle, out IntPtr sortOrder));
			return NativeMethods.PtrToString(sortOrder);
		}

		/// <summary>The filter the project sets for the current table; the engine passes it without parameters.</summary>
		public void LlPrintDbGetCurrentTableFilter(ref object filter, ref object filterParameters)
		{
			LLException.CheckReturn(NativeMethods.LlPrintDbGetCurrentTableFilter(Handle, out IntPtr text));
			filter = NativeMethods.PtrToString(text);
			filterParameters = null;
		}

		public void LlPrintDeclareChartRow(LlDeclareChartRow flags) => LLException.CheckReturn(NativeMethods.LlPrintDeclareChartRow(Handle, (int)flags));

		public void LlXSetParameter(LlExtensionType extensionType, string extensionName, string key, string value)
		{
			LLException.CheckReturn(NativeMethods.LlXSetParameter(Handle, (int)extensionType, extensionName ?? string.Empty, key, value ?? string.Empty));
		}

		public void LlPreviewSetTempPath(string path) => LLException.CheckReturn(NativeMethods.LlPreviewSetTempPath(Handle, path ?? string.Empty));

		public void LlPreviewDisplay(string file, string path, IntPtr hWnd) => LLException.CheckReturn(NativeMethods.LlPreviewDisplay(Handle, file, path ?? string.Empty, hWnd));

		public void LlPreviewDeleteFiles(string file, string path) => LLException.CheckReturn(NativeMethods.LlPreviewDeleteFiles(Handle, file, path ?? string.Empty));

		public void LlTriggerExport(int sessionHandle, string reportId, string exportFormat, int flags)
		{
			LLException.CheckReturn(NativeMethods.LlTriggerExport(Handle, sessionHandle, reportId, exportFormat, flags));
		}
		#endregion

		#region designer
		/// <summary>Lets the engine's file dialog choose a project; <paramref name="file"/> receives the choice.</summary>
		public void LlSelectFileDlgTitleEx(IntPtr hWnd, string title, LlProject projectType, ref string file)
		{
			LLException.CheckReturn(NativeMethods.LlSelectFileDlgTitleEx(Handle, hWnd, title, (int)projectType, file ?? string.Empty, out IntPtr chosen));
			file = NativeMethods.PtrToString(chosen);
		}

		/// <summary>Runs the designer; the data provider and designer extensions are registered meanwhile.</summary>
		public void LlDefineLayout(IntPtr hWnd, string title, LlProject projectType, string projectFile)
		{
			_parent.OpenDesigners++;
			_parent.UpdateLLXBase(true);
			try
			{
				_parent.DesignerActions.AddTo(this);
				LLException.CheckReturn(NativeMethods.LlDefineLayout(Handle, hWnd, title, (int)projectType, projectFile));
			}
			finally
			{
				_parent.RemoveLLXBase(true);
				_parent.OpenDesigners--;
			}
		}

		public void LlDesignerAddAction(int id, int flags, string menuText, string menuHierarchy, string tooltip, int icon, IntPtr reserved)
		{
			LLException.CheckReturn(NativeMethods.LlDesignerAddAction(Handle, id, flags, menuText, menuHierarchy, tooltip, icon, reserved));
		}
		#endregion

		#region expressions
		/// <summary>Parses an expression; IntPtr.Zero when it is invalid (see <see cref="LlExprError"/>).</summary>
		public IntPtr LlExprParse(string expression, bool includeFields) => NativeMethods.LlExprParse(Handle, expression, includeFields ? 1 : 0);

		/// <summary>Evaluates a parsed expression to a number, date, boolean or text.</summary>
		public object LlExprEvaluateVar(IntPtr expression)
		{
			int type = LLException.CheckReturn(NativeMethods.LlExprType(Handle, expression));
			LLException.CheckReturn(NativeMethods.LlExprEvaluate(Handle, expression, out IntPtr result));
			string text = NativeMethods.PtrToString(result);
			switch ((LlFieldType)type)
			{
				case LlFieldType.Numeric:
					return double.Parse(text, CultureInfo.InvariantCulture);
				case LlFieldType.Boolean:
					return text == "True";
				case LlFieldType.Date:
					return DateTime.Parse(text, CultureInfo.InvariantCulture);
				default:
					return text;
			}
		}

		public void LlExprFree(IntPtr expression) => NativeMethods.LlExprFree(Handle, expression);

		public string LlExprError()
		{
			NativeMethods.LlExprError(Handle, out IntPtr text);
			return NativeMethods.PtrToString(text);
		}

		public string[] LlExprGetUsedVars(string expression, bool includeFields)
		{
			LLException.CheckReturn(NativeMethods.LlExprGetUsedVars(Handle, expression, includeFields ? 1 : 0, out IntPtr names));
			return NativeMethods.PtrToString(names).Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>Parses the expression of a native aggregate function; an invalid one throws with the engine's error text.</summary>
		internal NativeExpressionParseResult GetParsedNativeAggregateExpression(string expression)
		{
			IntPtr handle = LlExprParse(expression, true);
			if (handle == IntPtr.Zero)
				throw new LL_Expression_Exception(LlExprError());
			LlExprFree(handle);
			// the base table is the table of the first field the expression names ("Table.Field")
			string field = Array.Find(LlExprGetUsedVars(expression, true), name => name.Contains("."));
			return new NativeExpressionParseResult(this, expression, field?.Substring(0, field.IndexOf('.')));
		}

		/// <summary>The expression translated for a table of the data source (null when a part cannot be), and its constants.</summary>
		internal string LlExprTranslate(string expression, string tableName, out object[] values)
		{
			IntPtr handle = LlExprParse(expression, true);
			if (handle == IntPtr.Zero)
				throw new LL_Expression_Exception(LlExprError());
			try
			{
				int count = LLException.CheckReturn(NativeMethods.LlExprTranslate(Handle, handle, tableName, out IntPtr result, out IntPtr variants));
				values = new object[count];
				for (int i = 0; i < count; i++)
					values[i] = Marshal.GetObjectForNativeVariant(variants + i * (8 + 2 * IntPtr.Size));
				return result == IntPtr.Zero ? null : NativeMethods.PtrToString(result);
			}
			finally
			{
				LlExprFree(handle);
			}
		}

		/// <summary>Runs or ends a drilldown report or a triggered export the engine asks for.</summary>
		internal void OnDrilldownJob(ListLabel sender, DrilldownJobEventArgs e)
		{
			sender.RunDrilldownJob(e);
		}

		/// <summary>Returns the cached result of a native aggregate call, computing it on the first request.</summary>
		internal object TryGetCachedNativeAggregateResult(int callHash, Func<object> compute)
		{
			if (!_nativeAggregateResults.TryGetValue(callHash, out object result))
			{
				result = compute();
				_nativeAggregateResults[callHash] = result;
			}
			return result;
		}
		#endregion

		#region static helpers
		/// <summary>A new file name in the temp folder, e.g. prefix + unique part + extension.</summary>
		public static string LlGetTempFileName(string prefix, string extension, int options)
		{
			if (!string.IsNullOrEmpty(extension) && !extension.StartsWith("."))
				extension = "." + extension;
			return Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N") + extension);
		}

		/// <summary>Copies a memory block into a string, as base64 or as hexadecimal digits.</summary>
		public static string LlConvertBLOBToString(IntPtr data, int size, bool base64)
		{
			byte[] bytes = new byte[size];
			Marshal.Copy(data, bytes, 0, size);
			return base64 ? Convert.ToBase64String(bytes) : BitConverter.ToString(bytes).Replace("-", string.Empty);
		}

		/// <summary>Project references into a repository have the form "repository://{id}".</summary>
		public static bool IsRepositoryID(string fileNameOrId)
		{
			return fileNameOrId != null && fileNameOrId.StartsWith("repository://", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The text form of a report parameter value.</summary>
		public static string GetProfContentsFromVariant(object value)
		{
			if (value is DateTime date)
				return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
			if (value is bool flag)
				return flag ? "True" : "False";
			return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
		}

		/// <summary>A report parameter value from its text form.</summary>
		public static object GetVariantFromProfContents(string contents)
		{
			return contents;
		}
		#endregion
	}
}
