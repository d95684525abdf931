using System;
using System.Runtime.InteropServices;

namespace evrilix.ListLabel24.DesignerExtensions
{
	/// <summary>
	/// Implemented by <see cref="ListLabel"/> and handed to the engine as the LLX interface: the engine
	/// walks the registered designer functions with it. Vtable: IUnknown, 3 GetFirst, 4 GetNext.
	/// </summary>
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("8A40C618-2810-4715-B600-DCA5759181CE")]
	public interface IDesignerFunctionEnumeration
	{
		/// <returns>0 when <paramref name="item"/> is the first function, 1 when there is none.</returns>
		[PreserveSig]
		int GetFirst([MarshalAs(UnmanagedType.Interface)] out IDesignerFunction item);

		/// <returns>0 when <paramref name="item"/> is the next function, 1 when there are no more.</returns>
		[PreserveSig]
		int GetNext([MarshalAs(UnmanagedType.Interface)] out IDesignerFunction item);
	}

	/// <summary>
	/// Implemented by <see cref="ListLabel"/>: the engine walks the registered designer objects with it.
	/// Vtable: IUnknown, 3 GetFirst, 4 GetNext.
	/// </summary>
	[ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("E1A8ED90-3D88-471D-B32A-27860C55DB66")]
	public interface IDesignerObjectEnumeration
	{
		/// <returns>0 when <paramref name="item"/> is the first object, 1 when there is none.</returns>
		[PreserveSig]
		int GetFirst([MarshalAs(UnmanagedType.Interface)] out IDesignerObject item);

		/// <returns>0 when <paramref name="item"/> is the next object, 1 when there are no more.</returns>
		[PreserveSig]
		int GetNext([MarshalAs(UnmanagedType.Interface)] out IDesignerObject item);
	}
}
