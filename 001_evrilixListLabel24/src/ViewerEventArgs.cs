using System;
using System.Windows.Forms;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Event arguments of <see cref="ListLabel.ViewerButtonState"/>: the preview asks for the state of a button.
	/// </summary>
	public class ViewerButtonStateEventArgs : EventArgs
	{
		internal ViewerButtonStateEventArgs(int buttonId, LlViewerButtonState state, ViewerWindow window)
		{
			ButtonId = buttonId;
			State = state;
			ViewerWindow = window;
		}

		/// <summary>Id of the button</summary>
		public int ButtonId { get; private set; }

		/// <summary>The state of the button; the handler may change it</summary>
		public LlViewerButtonState State { get; set; }

		/// <summary>The preview window</summary>
		public IWin32Window ViewerWindow { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.ViewerButtonClicked"/>: a button of the preview was clicked.
	/// </summary>
	public class ViewerButtonClickedEventArgs : EventArgs
	{
		internal ViewerButtonClickedEventArgs(int buttonId, ViewerWindow window)
		{
			ButtonId = buttonId;
			ViewerWindow = window;
		}

		/// <summary>Id of the button</summary>
		public int ButtonId { get; private set; }

		/// <summary>The preview window</summary>
		public IWin32Window ViewerWindow { get; private set; }

		/// <summary>True when the handler has carried out the command; the preview then does nothing</summary>
		public bool IsProcessed { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.ViewerPrint"/>: the preview prints its pages.
	/// </summary>
	public class ViewerPrintEventArgs : EventArgs
	{
		public ViewerPrintEventArgs(ViewerPrintCallbackData data, LlViewerPrintEvent eventType)
		{
			Page = data.page;
			PageCount = data.pageCount;
			EventType = eventType;
		}

		/// <summary>Start, page or end of the print</summary>
		public LlViewerPrintEvent EventType { get; private set; }

		/// <summary>The page printed</summary>
		public int Page { get; private set; }

		/// <summary>Number of pages to print</summary>
		public int PageCount { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.ViewerActionResult"/>: an action of the preview window ended.
	/// </summary>
	public class ViewerActionResultEventArgs : EventArgs
	{
		public ViewerActionResultEventArgs(LsNtfyAction data)
		{
			Action = data.action;
			Result = data.result;
		}

		/// <summary>The action (print, export, mail, ...)</summary>
		public int Action { get; private set; }

		/// <summary>0 when it succeeded, otherwise an error code</summary>
		public int Result { get; private set; }
	}
}
