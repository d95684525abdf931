using System;
using System.Threading;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Watches the print jobs of a component so that it is not torn down while one is running.
	/// </summary>
	internal sealed class ListLabelPrintWorker : IDisposable
	{
		private ListLabel _parent;

		internal ListLabelPrintWorker(ListLabel parent)
		{
			_parent = parent;
		}

		/// <summary>Blocks until no print job of the component runs on another thread.</summary>
		internal void WaitForPrintFinished()
		{
			while (_parent != null && _parent.RunningPrintJobsInSingleThreadedMode.Count != 0)
				Thread.Sleep(10);
		}

		public void Dispose()
		{
			_parent = null;
		}
	}
}
