using System;
using System.Windows.Forms;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// The designer window a notification comes from, as owner for dialogs that event handlers show. It
	/// wraps the given (or the active) window; without one it creates a hidden window of its own (a parentless
	/// control), which Dispose destroys; a wrapped window is left as it is.
	/// </summary>
	internal class DesignerWindow : IWin32Window, IDisposable
	{
		private Control _ownWindow;

		public DesignerWindow()
			: this(GetActiveWindow())
		{
		}

		public DesignerWindow(IntPtr handle)
		{
			if (handle == IntPtr.Zero)
			{
				_ownWindow = new Control();
				handle = _ownWindow.Handle;
			}
			Handle = handle;
		}

		public IntPtr Handle { get; private set; }

		public void Dispose()
		{
			_ownWindow?.Dispose();
			_ownWindow = null;
			Handle = IntPtr.Zero;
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
