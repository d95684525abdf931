using System;
using System.Windows.Forms;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// The designer window a notification comes from, as owner for dialogs that event handlers show.
	/// Only the handle is wrapped; after Dispose (the end of the notification) it is zero.
	/// </summary>
	internal sealed class DesignerWindow : IWin32Window, IDisposable
	{
		private IntPtr _handle;

		/// <summary>The active window, which is the designer while it sends a notification.</summary>
		public DesignerWindow()
			: this(GetActiveWindow())
		{
		}

		public DesignerWindow(IntPtr handle)
		{
			_handle = handle;
		}

		public IntPtr Handle
		{
			get { return _handle; }
		}

		public void Dispose()
		{
			_handle = IntPtr.Zero;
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
	/// Only the handle is wrapped; after Dispose (the end of the notification) it is zero.
	/// </summary>
	internal sealed class ViewerWindow : IWin32Window, IDisposable
	{
		private IntPtr _handle;

		/// <summary>The active window, which is the preview while it sends a notification.</summary>
		public ViewerWindow()
		{
			_handle = DesignerWindow.GetActiveWindow();
		}

		public IntPtr Handle
		{
			get { return _handle; }
		}

		public void Dispose()
		{
			_handle = IntPtr.Zero;
		}
	}
}
