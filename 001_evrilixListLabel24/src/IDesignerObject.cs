using System;
using System.Runtime.InteropServices;

namespace evrilix.ListLabel24.DesignerExtensions
{
	/// <summary>
	/// An object type of the host that the designer places, edits and prints like its own objects.
	/// Implemented by <see cref="DesignerObject"/>; the engine reaches it through the LLX interface
	/// (<see cref="IDesignerObjectEnumeration"/>).
	/// </summary>
	/// <remarks>
	/// Vtable: slots 0-2 IUnknown, then the methods in declaration order (the order of DesignerObject.cs):
	/// 3 SetLLJob, 4 GetName, 5 GetDescr, 6 GetIcon, 7 IsProjectSupported, 8 SetOption, 9 GetOption,
	/// 10 SetOptionString, 11 GetOptionString, 12 SetParameters, 13 GetParameters, 14 Clone,
	/// 15 FirstCreation, 16 GetMinDimensionsSCM, 17 Show, 18 GetTrueRect, 19 GetErrorcode,
	/// 20 AllowPageBreak, 21 ResetPrintState, 22 ForceResetPrintState, 23 PrintWaiting,
	/// 24 PrintUnfinished, 25 PrintFinished, 26 PrintPastFinished, 27 SetNtfySink, 28 Edit,
	/// 29 ClearEditPartInfo, 30 CanEditPart, 31 EditPart, 32 CancelEditPart, 33 OnDragDrop,
	/// 34 IsSetFontSupported, 35 SetFont, 36 OnObject, 37 InObject, 38 CalcDistanceToFrame,
	/// 39 OnMouseMove, 40 OnMouseLButton, 41 OnDeclareChartRow, 42 CanCreateObjectFromType,
	/// 43 GetVarSizeInfo.
	/// HRESULT returns; strings are BSTRs, bools 32-bit BOOLs, RECT and POINT as in Win32, the stream,
	/// clone and sink arguments are IUnknown pointers.
	/// </remarks>
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("13F76079-B408-4D01-97CA-422686331414")]
	public interface IDesignerObject
	{
		[PreserveSig]
		int SetLLJob(int hLLJob, int pLLBase);

		[PreserveSig]
		int GetName([MarshalAs(UnmanagedType.BStr)] out string pbsName);

		[PreserveSig]
		int GetDescr([MarshalAs(UnmanagedType.BStr)] out string pbsDescr);

		[PreserveSig]
		int GetIcon(out IntPtr phIcon);

		[PreserveSig]
		int IsProjectSupported(int nProjType, [MarshalAs(UnmanagedType.Bool)] out bool pbSupported);

		[PreserveSig]
		int SetOption(int nOption, int nValue);

		[PreserveSig]
		int GetOption(int nOption, out IntPtr pnValue);

		[PreserveSig]
		int SetOptionString([MarshalAs(UnmanagedType.BStr)] string sOption, [MarshalAs(UnmanagedType.BStr)] string sText);

		[PreserveSig]
		int GetOptionString([MarshalAs(UnmanagedType.BStr)] string sOption, [MarshalAs(UnmanagedType.BStr)] out string psText);

		[PreserveSig]
		int SetParameters([MarshalAs(UnmanagedType.IUnknown)] Object pUnk);

		[PreserveSig]
		int GetParameters([MarshalAs(UnmanagedType.IUnknown)] Object pUnk);

		[PreserveSig]
		int Clone([MarshalAs(UnmanagedType.IUnknown)] out Object ppNewObj);

		[PreserveSig]
		int FirstCreation(IntPtr hWndParent);

		[PreserveSig]
		int GetMinDimensionsSCM([MarshalAs(UnmanagedType.Bool)] bool bForNew, ref int ptMinSize);

		[PreserveSig]
		int Show(IntPtr hDC, ref RECT prcPaint, IntPtr hExportProfJob, IntPtr hExportProfList, int nExportVerbosity, int nDestination, [MarshalAs(UnmanagedType.Bool)] bool bSelected);

		[PreserveSig]
		int GetTrueRect(ref RECT prc);

		[PreserveSig]
		int GetErrorcode();

		[PreserveSig]
		int AllowPageBreak();

		[PreserveSig]
		int ResetPrintState();

		[PreserveSig]
		int ForceResetPrintState();

		[PreserveSig]
		int PrintWaiting();

		[PreserveSig]
		int PrintUnfinished();

		[PreserveSig]
		int PrintFinished();

		[PreserveSig]
		int PrintPastFinished();

		[PreserveSig]
		int SetNtfySink([MarshalAs(UnmanagedType.IUnknown)] object pNtfySink);

		[PreserveSig]
		int Edit(IntPtr hWnd, PointInt ptMouse);

		[PreserveSig]
		int ClearEditPartInfo();

		[PreserveSig]
		int CanEditPart(PointInt ptMouse, IntPtr phMenu);

		[PreserveSig]
		int EditPart(IntPtr hWnd, PointInt ptMouse, int nMenuID);

		[PreserveSig]
		int CancelEditPart();

		[PreserveSig]
		int OnDragDrop(IntPtr pDataObj, int grfKeyState, PointInt p, IntPtr pdwEffect, [MarshalAs(UnmanagedType.Bool)] bool bQuery);

		[PreserveSig]
		int IsSetFontSupported([MarshalAs(UnmanagedType.Bool)] out bool pbSupported);

		[PreserveSig]
		int SetFont(IntPtr pLF, int nSize, IntPtr rgbColor);

		[PreserveSig]
		int OnObject(IntPtr hDC, PointInt ptMouse);

		[PreserveSig]
		int InObject(IntPtr hDC, PointInt ptMouse);

		[PreserveSig]
		int CalcDistanceToFrame(IntPtr hDC, PointInt ptMouse, ref int pnDistance);

		[PreserveSig]
		int OnMouseMove(IntPtr hDC, PointInt ptMouse, ref IntPtr phCrs);

		[PreserveSig]
		int OnMouseLButton(IntPtr hDC, PointInt ptMouse, IntPtr hWnd);

		[PreserveSig]
		int OnDeclareChartRow([MarshalAs(UnmanagedType.BStr)] string sActiveTable);

		[PreserveSig]
		int CanCreateObjectFromType(int nLLType, [MarshalAs(UnmanagedType.BStr)] string sVarName, ref RECT prcCreate);

		[PreserveSig]
		int GetVarSizeInfo(IntPtr hDC, IntPtr prcSpaceAvailable, ref int pnMinHeight, ref int pnIdealHeight);
	}

	/// <summary>
	/// Hands the properties of a designer object to the engine one by one (an IEnumUnknown-like
	/// enumeration). Vtable: IUnknown, 3 Next, 4 Skip, 5 Reset, 6 Clone.
	/// </summary>
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("82AAAF34-92C9-4FC0-8B4F-C82AE84E2C92")]
	public interface IPropertyEnumeration
	{
		[PreserveSig]
		int Next(int size, [MarshalAs(UnmanagedType.IUnknown)] out Object property, out int count);

		[PreserveSig]
		int Skip(int value);

		[PreserveSig]
		int Reset();

		/// <summary>Not preserved: a failure comes back as the HRESULT, the clone as the out value.</summary>
		IPropertyEnumeration Clone();
	}

	// The engine implements the next three interfaces; they are imported (ComImport), so that the
	// engine's objects can be cast to them.

	/// <summary>
	/// Implemented by the engine: a designer object tells it to redraw. Vtable: IUnknown, 3 UpdateView.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("110E5762-4ADE-429D-A548-A52AAB57FF9F")]
	public interface IDesignerObjectNotifySink
	{
		/// <param name="nFlags">2 when the object's view has changed, otherwise 0.</param>
		/// <param name="bImmediate">Redraw at once instead of at the next idle time.</param>
		[PreserveSig]
		int UpdateView(int nFlags, [MarshalAs(UnmanagedType.Bool)] bool bImmediate);
	}

	/// <summary>
	/// The extended sink of the engine. It starts with the slot of <see cref="IDesignerObjectNotifySink"/>,
	/// so one vtable can serve both: IUnknown, 3 UpdateView, 4 ResetIdleIterationCounter.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("80B8236C-01C0-4FB5-8F69-1DBA67D96ECA")]
	public interface IDesignerObjectNotifySink2
	{
		[PreserveSig]
		int UpdateView(int nFlags, [MarshalAs(UnmanagedType.Bool)] bool bImmediate);

		/// <summary>Tells the engine the object made progress, so its idle iterations start again; 0 = done.</summary>
		[PreserveSig]
		int ResetIdleIterationCounter();
	}

	/// <summary>
	/// The engine's stream that holds a designer object's parameters. Its slots are those of IStream up to
	/// Seek: IUnknown, 3 Read, 4 Write, 5 Seek.
	/// </summary>
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("B7D69C7F-F295-4D73-AABD-DC37CE757FBC")]
	public interface ILlStream
	{
		[PreserveSig]
		int Read(IntPtr pv, int cb, out int pcbRead);

		[PreserveSig]
		int Write(IntPtr pv, int cb, out int pcbWritten);

		/// <param name="dlibMove">Offset in bytes.</param>
		/// <param name="dwOrigin">0 = from the start, 1 = from the current position, 2 = from the end.</param>
		/// <param name="plibNewPosition">The position after the move.</param>
		[PreserveSig]
		int Seek(long dlibMove, int dwOrigin, out long plibNewPosition);
	}

	/// <summary>Options the engine sets on a designer object with IDesignerObject.SetOption.</summary>
	public enum LlxObjectOptions
	{
		/// <summary>The reference (printer) device context; the value is the handle.</summary>
		PrinterDC = 1,
		/// <summary>1 when the object sits in a table cell.</summary>
		Placement = 2,
		/// <summary>1 when the current page is not printed (outside the print range).</summary>
		PageIsOutOfPrintingRange = 3
	}
}
