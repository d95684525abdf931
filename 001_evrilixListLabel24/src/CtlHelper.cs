/*
 * Sends each control-library call (opening and closing a job, painting a push-button bitmap,
 * counting internal bitmaps, showing a message box) to its 32-bit or 64-bit native entry point,
 * chosen by LlCore.CurrentProcessType. The type is read again on every call, so no result is
 * cached between calls. Any process type other than the two known ones throws
 * PlatformNotSupportedException before any native call is made.
 */
using System;

namespace evrilix.ListLabel24
{
	internal static class CtlHelper
	{
		internal static void CtlJobOpen()
		{
			switch (LlCore.CurrentProcessType)
			{
				case LlCore.ProcessType.pt32Bit:
					NativeMethods.CtlJobOpen32();
					break;
				case LlCore.ProcessType.pt64Bit:
					NativeMethods.CtlJobOpen64();
					break;
				// Reached only when the process type is neither 32-bit nor 64-bit, so no native
				// entry point runs.
				default:
					throw new PlatformNotSupportedException("Platform not supported by List & Label");
			}
		}

		internal static void CtlJobClose()
		{
			switch (LlCore.CurrentProcessType)
			{
				case LlCore.ProcessType.pt32Bit:
					NativeMethods.CtlJobClose32();
					break;
				case LlCore.ProcessType.pt64Bit:
					NativeMethods.CtlJobClose64();
					break;
				default:
					throw new PlatformNotSupportedException("Platform not supported by List & Label");
			}
		}

		/// <summary>
		/// All five arguments, including the handle and the pointer pRC, are passed unchanged to
		/// the chosen native function.
		/// </summary>
		internal static void CtlPaintPushButtonBMP(IntPtr hDC, int nBitmap, int nState, IntPtr pRC, bool bCenter)
		{
			switch (LlCore.CurrentProcessType)
			{
				case LlCore.ProcessType.pt32Bit:
					NativeMethods.CtlPaintPushButtonBMP32(hDC, nBitmap, nState, pRC, bCenter);
					break;
				case LlCore.ProcessType.pt64Bit:
					NativeMethods.CtlPaintPushButtonBMP64(hDC, nBitmap, nState, pRC, bCenter);
					break;
				default:
					throw new PlatformNotSupportedException("Platform not supported by List & Label");
			}
		}

		/// <summary>
		/// Returns the native count as it is, with no check or conversion.
		/// </summary>
		internal static uint CtlGetInternalBitmapCount()
		{
			switch (LlCore.CurrentProcessType)
			{
				case LlCore.ProcessType.pt32Bit:
					return NativeMethods.CtlGetInternalBitmapCount32();
				case LlCore.ProcessType.pt64Bit:
					return NativeMethods.CtlGetInternalBitmapCount64();
				default:
					throw new PlatformNotSupportedException("Platform not supported by List & Label");
			}
		}

		/// <summary>
		/// Returns the native function's int result unchanged to the caller.
		/// </summary>
		internal static int CtlMessageBoxEx(IntPtr handle, string text, string title, int mode, int helpId)
		{
			switch (LlCore.CurrentProcessType)
			{
				case LlCore.ProcessType.pt32Bit:
					return NativeMethods.CtlMessageBoxEx32(handle, text, title, mode, helpId);
				case LlCore.ProcessType.pt64Bit:
					return NativeMethods.CtlMessageBoxEx64(handle, text, title, mode, helpId);
				default:
					throw new PlatformNotSupportedException("Platform not supported by List & Label");
			}
		}
	}
}
