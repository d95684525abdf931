using System;
using System.Runtime.InteropServices;

namespace evrilix.ListLabel24.DesignerExtensions
{
	/// <summary>
	/// A function the engine offers in its formula editor and calls when it evaluates an expression.
	/// Implemented by <see cref="DesignerFunction"/>; the engine reaches it through the LLX interface
	/// (<see cref="IDesignerFunctionEnumeration"/>).
	/// </summary>
	/// <remarks>
	/// Vtable (the engine calls through it): slots 0-2 IUnknown, then the methods below in declaration
	/// order, which is the order in which DesignerFunction.cs implements them: 3 SetLLJob, 4 SetOption,
	/// 5 GetOption, 6 GetName, 7 GetDescr, 8 GetGroups, 9 GetGroupDescr, 10 GetParaCount,
	/// 11 GetParaTypes, 12 CheckSyntax, 13 Execute, 14 GetVisibleFlag, 15 GetParaValueHint.
	/// Every method returns an HRESULT (0 = S_OK). Strings are BSTRs, objects are VARIANTs (the four
	/// arguments by value), bools are 32-bit BOOLs.
	/// </remarks>
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("15FF95A2-F48B-44EA-8823-C6EB0161FD76")]
	public interface IDesignerFunction
	{
		[PreserveSig]
		int SetLLJob(int hLLJob, int pLLBase);

		[PreserveSig]
		int SetOption(int nOption, int nValue);

		[PreserveSig]
		int GetOption(int nOption, out int pnValue);

		[PreserveSig]
		int GetName([MarshalAs(UnmanagedType.BStr)] out string pbsName);

		[PreserveSig]
		int GetDescr([MarshalAs(UnmanagedType.BStr)] out string pbsDescr);

		[PreserveSig]
		int GetGroups([MarshalAs(UnmanagedType.BStr)] out string pbsGroups);

		[PreserveSig]
		int GetGroupDescr([MarshalAs(UnmanagedType.BStr)] string bsGroup, [MarshalAs(UnmanagedType.BStr)] out string pbsDescr);

		[PreserveSig]
		int GetParaCount(out int pnMinParas, out int pnMaxParas);

		[PreserveSig]
		int GetParaTypes(out int pnTypeRes, out int pnTypeArg1, out int pnTypeArg2, out int pnTypeArg3, out int pnTypeArg4);

		[PreserveSig]
		int CheckSyntax([MarshalAs(UnmanagedType.BStr)] ref string pbsError, out int pnTypeRes, out int pnTypeResLL, ref int pnDecs, int nArgs,
			[MarshalAs(UnmanagedType.Struct)] Object VarArg1, [MarshalAs(UnmanagedType.Struct)] Object VarArg2,
			[MarshalAs(UnmanagedType.Struct)] Object VarArg3, [MarshalAs(UnmanagedType.Struct)] Object VarArg4);

		[PreserveSig]
		int Execute([MarshalAs(UnmanagedType.Struct)] out Object pVarRes, out int pnTypeRes, out int pnTypeResLL, ref int pnDecs, int nArgs,
			[MarshalAs(UnmanagedType.Struct)] Object VarArg1, [MarshalAs(UnmanagedType.Struct)] Object VarArg2,
			[MarshalAs(UnmanagedType.Struct)] Object VarArg3, [MarshalAs(UnmanagedType.Struct)] Object VarArg4);

		[PreserveSig]
		int GetVisibleFlag([MarshalAs(UnmanagedType.Bool)] out bool pbVisible);

		[PreserveSig]
		int GetParaValueHint(int nPara, [MarshalAs(UnmanagedType.BStr)] out string pbsHint, [MarshalAs(UnmanagedType.BStr)] out string pbsTabbedList);
	}
}
