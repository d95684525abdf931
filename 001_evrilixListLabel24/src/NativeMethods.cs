/*
 * Declares the native entry points the component calls: the report engine's job, variable,
 * printing, designer, expression and object-model functions, the dialog-control library, and four
 * kernel32 memory functions. Engine functions take an int job handle as their first argument, so a
 * job has to be opened before any of them is called. Strings go in through marshalling attributes,
 * and strings the engine returns come back as raw pointers that PtrToString turns into managed
 * strings. Callback delegates declared here are handed to the engine, which calls them later,
 * outside the call that registered them.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Notification callback of the engine: message, message data and the user parameter.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	public delegate IntPtr LlCallbackHandler(short nMsg, IntPtr lParam, int lUserParam);

	/// <summary>
	/// Receives the engine's debug output for the thread that registered it.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	internal delegate void LlDebugSinkHandler(int level, IntPtr text);

	/// <summary>
	/// P/Invoke declarations of the report engine and of the Windows functions the component calls.
	/// Strings are passed as UTF-8; strings returned by the engine point into memory owned by the job
	/// (or the DOM object) and are copied with <see cref="PtrToString"/> at once.
	/// </summary>
	internal static class NativeMethods
	{
		/// <summary>
		/// Every engine import names this library, and the runtime resolves it by its DLL search on
		/// the first call to any of them, so a missing file only shows up as DllNotFoundException
		/// at that point.
		/// </summary>
		private const string Engine = "evrilixll24.dll";
		/// <summary>
		/// The control library exists as two builds, and a process can load only the one matching
		/// its bitness; each control function is therefore imported once from each, and calling the
		/// wrong one fails with DllNotFoundException or BadImageFormatException.
		/// </summary>
		private const string Ctl32 = "evrilixct24.dll";
		private const string Ctl64 = "evrilixct24x64.dll";
		private const string Kernel = "kernel32.dll";
		/// <summary>
		/// All engine imports and both callback delegates use cdecl; a mismatch with the native
		/// side would unbalance the stack on 32-bit. The kernel32 and control imports leave the
		/// convention at the platform default instead.
		/// </summary>
		private const CallingConvention Cc = CallingConvention.Cdecl;
		/// <summary>
		/// LPUTF8Str marshals a managed string as a null-terminated UTF-8 copy that the marshaller
		/// frees after the call, so the engine must not keep such a pointer.
		/// </summary>
		private const UnmanagedType Utf8 = UnmanagedType.LPUTF8Str;

		/// <summary>
		/// Decodes a null-terminated UTF-8 string at an unmanaged pointer by first counting bytes
		/// up to the terminator, then copying that many bytes and decoding them; for the bytes 41
		/// 42 00 the length becomes 2 and the result is "AB".
		/// </summary>
		internal static string PtrToString(IntPtr ptr)
		{
			// A null pointer yields null, not an empty string, so callers can tell "no value" from
			// an empty value.
			if (ptr == IntPtr.Zero)
				return null;
			int length = 0;
			// The scan relies on the terminator being present; a pointer to unterminated memory
			// would be read past its end.
			while (Marshal.ReadByte(ptr, length) != 0)
				length++;
			// A zero-length string gives an empty array, and decoding it returns an empty string.
			byte[] bytes = new byte[length];
			Marshal.Copy(ptr, bytes, 0, length);
			return Encoding.UTF8.GetString(bytes);
		}

		#region job and options
		/// <summary>
		/// The returned int is the job handle that almost every other engine import takes as hJob.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlJobOpen(int language);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlJobOpenLCID(int lcid);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern void LlJobClose(int hJob);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlGetLanguage(int hJob);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern void LlSetDebug(int flags);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlSetDlgboxMode(int mode);
		/// <summary>
		/// The value is pointer-sized, so the same declaration carries handles and pointers in both
		/// 32-bit and 64-bit processes.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlSetOption(int hJob, int option, IntPtr value);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern IntPtr LlGetOption(int hJob, int option);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlSetOptionString(int hJob, int option, [MarshalAs(Utf8)] string value);
		/// <summary>
		/// The out pointer refers to engine-owned memory and is read with PtrToString rather than
		/// freed by the caller.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlGetOptionString(int hJob, int option, out IntPtr value);
		/// <summary>
		/// The runtime builds a native thunk for the delegate that stays valid only while the
		/// delegate object is reachable, so the caller must keep a reference for as long as the
		/// engine may call back.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlSetNotificationCallback(int hJob, LlCallbackHandler callback);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlLoadString(int hJob, int id, out IntPtr text);
		/// <summary>
		/// level is passed as an int; DebugOutputLogger sends the numeric value of its LogLevels
		/// here.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDebugOutput(int level, [MarshalAs(Utf8)] string text);
		/// <summary>
		/// The same delegate lifetime rule applies; the returned handle is what LlRemoveDebugSink
		/// takes to unregister the sink.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern IntPtr LlAddDebugSink(LlDebugSinkHandler sink);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern void LlRemoveDebugSink(IntPtr handle);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlUtilsGetProjectType(int hJob, [MarshalAs(Utf8)] string file);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlUtilsIDFromOrgID([MarshalAs(Utf8)] string orgId, out IntPtr id);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlLocAddDictionaryEntry(int hJob, int lcid, [MarshalAs(Utf8)] string key, [MarshalAs(Utf8)] string value, int type);
		#endregion

		#region variables, fields and tables
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDefineVariableStart(int hJob);
		/// <summary>
		/// Name, contents and type code are passed separately; contents is always a string,
		/// whatever the type.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDefineVariableExt(int hJob, [MarshalAs(Utf8)] string name, [MarshalAs(Utf8)] string contents, int type);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDefineFieldStart(int hJob);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDefineFieldExt(int hJob, [MarshalAs(Utf8)] string name, [MarshalAs(Utf8)] string contents, int type);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDefineChartFieldStart(int hJob);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDefineChartFieldExt(int hJob, [MarshalAs(Utf8)] string name, [MarshalAs(Utf8)] string contents, int type);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlGetFieldContents(int hJob, [MarshalAs(Utf8)] string name, out IntPtr contents);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlGetVariableContents(int hJob, [MarshalAs(Utf8)] string name, out IntPtr contents);
		/// <summary>
		/// Enumeration is position based: the first call returns a position, LlEnumGetNextEntry
		/// advances from a given position, and LlEnumGetEntry reads the entry at one.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern IntPtr LlEnumGetFirstField(int hJob, int flags);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern IntPtr LlEnumGetNextEntry(int hJob, IntPtr position, int flags);
		/// <summary>
		/// The name and contents pointers come back as engine-owned UTF-8 strings to be copied with
		/// PtrToString.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlEnumGetEntry(int hJob, IntPtr position, out IntPtr name, out IntPtr contents, out IntPtr handle, out int type);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintIsVariableOrFieldUsed(int hJob, [MarshalAs(Utf8)] string name);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlGetUsedTables(int hJob, [MarshalAs(Utf8)] string projectFile, out IntPtr tables);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDbAddTable(int hJob, [MarshalAs(Utf8)] string table, [MarshalAs(Utf8)] string displayName, int options);
		/// <summary>
		/// Child and parent columns are passed as strings; how several columns are joined is up to
		/// the engine.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDbAddTableRelation(int hJob, [MarshalAs(Utf8)] string childTable, [MarshalAs(Utf8)] string parentTable, [MarshalAs(Utf8)] string relationId, [MarshalAs(Utf8)] string childColumns, [MarshalAs(Utf8)] string parentColumns);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDbAddTableSortOrder(int hJob, [MarshalAs(Utf8)] string table, [MarshalAs(Utf8)] string sortOrderId, [MarshalAs(Utf8)] string displayName);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDbSetMasterTable(int hJob, [MarshalAs(Utf8)] string table);
		#endregion

		#region printing
		/// <summary>
		/// hWnd is the parent window for the progress box; the project file and title go in as
		/// UTF-8.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintWithBoxStart(int hJob, int projectType, [MarshalAs(Utf8)] string projectFile, int printMode, int boxType, IntPtr hWnd, [MarshalAs(Utf8)] string title);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrint(int hJob);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintFields(int hJob);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintFieldsEnd(int hJob);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintEnd(int hJob, int pages);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintAbort(int hJob);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintResetProjectState(int hJob);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintSetOption(int hJob, int option, int value);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintGetOption(int hJob, int option);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintSetOptionString(int hJob, int option, [MarshalAs(Utf8)] string value);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintSetBoxText(int hJob, [MarshalAs(Utf8)] string text, int percent);
		/// <summary>
		/// Both out pointers are engine-owned strings, converted with PtrToString.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintGetPrinterInfo(int hJob, out IntPtr printerName, out IntPtr port);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintOptionsDialog(int hJob, IntPtr hWnd, [MarshalAs(Utf8)] string text);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintDbGetRootTableCount(int hJob);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintDbGetCurrentTable(int hJob, out IntPtr table);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintDbGetCurrentTableRelation(int hJob, out IntPtr relation);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintDbGetCurrentTableSortOrder(int hJob, out IntPtr sortOrder);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintDbGetCurrentTableFilter(int hJob, out IntPtr filter);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPrintDeclareChartRow(int hJob, int flags);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlXSetParameter(int hJob, int extensionType, [MarshalAs(Utf8)] string extensionName, [MarshalAs(Utf8)] string key, [MarshalAs(Utf8)] string value);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPreviewSetTempPath(int hJob, [MarshalAs(Utf8)] string path);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPreviewDisplay(int hJob, [MarshalAs(Utf8)] string file, [MarshalAs(Utf8)] string path, IntPtr hWnd);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlPreviewDeleteFiles(int hJob, [MarshalAs(Utf8)] string file, [MarshalAs(Utf8)] string path);
		/// <summary>
		/// sessionHandle is an int handle of its own, distinct from the job handle.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlTriggerExport(int hJob, int sessionHandle, [MarshalAs(Utf8)] string reportId, [MarshalAs(Utf8)] string exportFormat, int flags);
		#endregion

		#region designer
		/// <summary>
		/// chosenFile receives the selected file as an engine-owned string pointer.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlSelectFileDlgTitleEx(int hJob, IntPtr hWnd, [MarshalAs(Utf8)] string title, int projectType, [MarshalAs(Utf8)] string file, out IntPtr chosenFile);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDefineLayout(int hJob, IntPtr hWnd, [MarshalAs(Utf8)] string title, int projectType, [MarshalAs(Utf8)] string file);
		/// <summary>
		/// reserved is an IntPtr, so a null pointer can be passed as IntPtr.Zero.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDesignerAddAction(int hJob, int id, int flags, [MarshalAs(Utf8)] string menuText, [MarshalAs(Utf8)] string menuHierarchy, [MarshalAs(Utf8)] string tooltip, int icon, IntPtr reserved);
		#endregion

		#region expressions
		/// <summary>
		/// Returns an IntPtr handle to the parsed expression; LlExprType, LlExprEvaluate and
		/// LlExprTranslate all take that handle, and LlExprFree releases it.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern IntPtr LlExprParse(int hJob, [MarshalAs(Utf8)] string expression, int includeFields);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlExprType(int hJob, IntPtr expression);
		/// <summary>
		/// result receives a pointer to the value computed from the parsed expression handle.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlExprEvaluate(int hJob, IntPtr expression, out IntPtr result);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern void LlExprFree(int hJob, IntPtr expression);
		/// <summary>
		/// The text is an engine-owned string read with PtrToString.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlExprError(int hJob, out IntPtr text);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlExprGetUsedVars(int hJob, [MarshalAs(Utf8)] string expression, int includeFields, out IntPtr names);
		/// <summary>
		/// Translates a parsed expression for the named table; result receives the translated text
		/// and values a pointer to its constant values.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlExprTranslate(int hJob, IntPtr expression, [MarshalAs(Utf8)] string table, out IntPtr result, out IntPtr values);
		#endregion

		#region project and object model
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlProjectOpen(int hJob, int projectType, [MarshalAs(Utf8)] string file, int openMode);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlProjectSave(int hJob, [MarshalAs(Utf8)] string file);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlProjectClose(int hJob);
		/// <summary>
		/// DOM objects are IntPtr handles; the project object obtained here is the root from which
		/// sub-objects are reached by name or by index.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDomGetProject(int hJob, out IntPtr domObject);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDomGetObjectType(IntPtr domObject, out IntPtr type);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDomGetObject(IntPtr domObject, [MarshalAs(Utf8)] string name, out IntPtr subObject);
		/// <summary>
		/// count arrives through an out int, while the int return value is the call's status.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDomGetSubobjectCount(IntPtr domObject, out int count);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDomGetSubobject(IntPtr domObject, int index, out IntPtr subObject);
		/// <summary>
		/// Creates a sub-object of the named type at the given index and returns its handle through
		/// subObject.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDomCreateSubobject(IntPtr domObject, int index, [MarshalAs(Utf8)] string type, out IntPtr subObject);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDomDeleteSubobject(IntPtr domObject, int index);
		/// <summary>
		/// Property values travel as strings in both directions: UTF-8 in, and an engine-owned
		/// pointer out.
		/// </summary>
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDomGetProperty(IntPtr domObject, [MarshalAs(Utf8)] string name, out IntPtr value);
		[DllImport(Engine, CallingConvention = Cc)] internal static extern int LlDomSetProperty(IntPtr domObject, [MarshalAs(Utf8)] string name, [MarshalAs(Utf8)] string value);
		#endregion

		#region dialog controls (Windows only)
		/// <summary>
		/// Each control function has a 32-bit and a 64-bit import that differ only in suffix;
		/// EntryPoint maps both to the same exported name.
		/// </summary>
		[DllImport(Ctl32, EntryPoint = "CtlJobOpen")] internal static extern void CtlJobOpen32();
		[DllImport(Ctl64, EntryPoint = "CtlJobOpen")] internal static extern void CtlJobOpen64();
		[DllImport(Ctl32, EntryPoint = "CtlJobClose")] internal static extern void CtlJobClose32();
		[DllImport(Ctl64, EntryPoint = "CtlJobClose")] internal static extern void CtlJobClose64();
		/// <summary>
		/// pRC is passed as a raw pointer to a rectangle that the caller has to provide in
		/// unmanaged memory.
		/// </summary>
		[DllImport(Ctl32, EntryPoint = "CtlPaintPushButtonBMP")] internal static extern void CtlPaintPushButtonBMP32(IntPtr hDC, int nBitmap, int nState, IntPtr pRC, bool bCenter);
		[DllImport(Ctl64, EntryPoint = "CtlPaintPushButtonBMP")] internal static extern void CtlPaintPushButtonBMP64(IntPtr hDC, int nBitmap, int nState, IntPtr pRC, bool bCenter);
		[DllImport(Ctl32, EntryPoint = "CtlGetInternalBitmapCount")] internal static extern uint CtlGetInternalBitmapCount32();
		[DllImport(Ctl64, EntryPoint = "CtlGetInternalBitmapCount")] internal static extern uint CtlGetInternalBitmapCount64();
		/// <summary>
		/// Unlike the engine imports, these pass strings as UTF-16 because of CharSet.Unicode.
		/// </summary>
		[DllImport(Ctl32, EntryPoint = "CtlMessageBoxEx", CharSet = CharSet.Unicode)] internal static extern int CtlMessageBoxEx32(IntPtr handle, string text, string title, int mode, int helpId);
		[DllImport(Ctl64, EntryPoint = "CtlMessageBoxEx", CharSet = CharSet.Unicode)] internal static extern int CtlMessageBoxEx64(IntPtr handle, string text, string title, int mode, int helpId);
		#endregion

		#region kernel32 (printer DEVMODE blocks)
		/// <summary>
		/// Standard Win32 movable-memory calls: GlobalLock returns a pointer to a block's memory
		/// and must be paired with GlobalUnlock, GlobalSize reports the block's size in bytes, and
		/// GlobalFree releases the handle.
		/// </summary>
		[DllImport(Kernel)] internal static extern IntPtr GlobalLock(IntPtr hMem);
		[DllImport(Kernel)] internal static extern bool GlobalUnlock(IntPtr hMem);
		[DllImport(Kernel)] internal static extern IntPtr GlobalFree(IntPtr hMem);
		[DllImport(Kernel)] internal static extern UIntPtr GlobalSize(IntPtr hMem);
		#endregion
	}
}
