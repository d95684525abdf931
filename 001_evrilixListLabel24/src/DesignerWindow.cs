using System;
using System.Windows.Forms;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// The designer window a notification comes from, as owner for dialogs that event handlers show. It
	/// wraps the given (or the active) window; without one it creates a hidden window of its own, which
	/// Dispose destroys (a wrapped window is only released).
	/// </summary>
	internal class DesignerWindow : NativeWindow, IDisposable
	{
		private readonly bool _ownsHandle;

		public DesignerWindow()
			: this(GetActiveWindow())
		{
		}

		public DesignerWindow(IntPtr handle)
		{
			_ownsHandle = handle == IntPtr.Zero;
			if (_ownsHandle)
				CreateHandle(new CreateParams());
			else
				AssignHandle(handle);
		}

		public void Dispose()
		{
			if (Handle == IntPtr.Zero)
				return;
			if (_ownsHandle)
				DestroyHandle();
			else
				ReleaseHandle();
		}

		/// <summary>The application's active window; zero without one (forms are only asked when one is open).</summary>
		internal static IntPtr GetActiveWindow()
		{
			if (Application.OpenForms.Count == 0)
				return IntPtr.Zero;
			Form form = Form.ActiveForm;
			return form == null ? IntPtr.Zero : form.Handle;
		}
	}

	/// <summary>
	/// The preview window a notification comes from, as owner for dialogs that event handlers show.
	/// </summary>
	internal sealed class ViewerWindow : DesignerWindow
	{
	}
}
