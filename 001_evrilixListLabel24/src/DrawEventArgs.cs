using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace evrilix.ListLabel24
{
	// Event arguments of the drawing notifications. Each one offers a Graphics on the engine's device
	// context, created on first use and disposed with the args. With scaling (LlCore.NeedsScalingInCallback)
	// the Graphics takes engine units (1/1000 inch), otherwise device pixels; the rectangles are in the
	// same units.

	/// <summary>
	/// Event arguments of <see cref="ListLabel.DrawObject"/>: an object is about to be drawn. The handler may
	/// draw into its rectangle or hide it.
	/// </summary>
	public class DrawObjectEventArgs : EventArgs, IDisposable
	{
		private readonly LlObject _data;
		private readonly bool _scale;
		private Graphics _graphics;

		public DrawObjectEventArgs(LlObject data, bool scale)
		{
			_data = data;
			_scale = scale;
		}

		/// <summary>Name of the object</summary>
		public string ObjectName { get { return Marshal.PtrToStringUni(_data.objectName); } }

		/// <summary>Rectangle of the object</summary>
		public Rectangle ObjectRectangle { get { return (Rectangle)_data.rect; } }

		/// <summary>Graphics to draw into the object</summary>
		public Graphics Graphics
		{
			get { return _graphics ?? (_graphics = GDIPlusHelper.GetGraphicsFromhDC(_data.hDC, _data.hDC, ObjectRectangle, _scale)); }
		}

		/// <summary>True to keep the engine from drawing the object</summary>
		public bool HideObject { get; set; }

		/// <summary>The engine's data of the notification</summary>
		public LlObject CallbackData { get { return _data; } }

		public void Dispose()
		{
			if (_graphics != null)
			{
				_graphics.Dispose();
				_graphics = null;
			}
		}
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.DrawPage"/>: a page is about to be drawn.
	/// </summary>
	public class DrawPageEventArgs : EventArgs, IDisposable
	{
		private readonly LlPage _data;
		private readonly bool _scale;
		private Graphics _graphics;

		public DrawPageEventArgs(LlPage data, bool scale)
		{
			_data = data;
			_scale = scale;
		}

		/// <summary>Number of the page, starting at 1</summary>
		public int Page { get { return _data.page; } }

		/// <summary>Rectangle of the page</summary>
		public Rectangle PageRectangle { get { return (Rectangle)_data.rect; } }

		/// <summary>Graphics to draw on the page</summary>
		public Graphics Graphics
		{
			get { return _graphics ?? (_graphics = GDIPlusHelper.GetGraphicsFromhDC(_data.hDC, _data.hDC, PageRectangle, _scale)); }
		}

		public void Dispose()
		{
			if (_graphics != null)
			{
				_graphics.Dispose();
				_graphics = null;
			}
		}
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.DrawProject"/>: a label or card is about to be drawn.
	/// </summary>
	public class DrawProjectEventArgs : EventArgs, IDisposable
	{
		private readonly LlProjectStruct _data;
		private readonly bool _scale;
		private Graphics _graphics;

		public DrawProjectEventArgs(LlProjectStruct data, bool scale)
		{
			_data = data;
			_scale = scale;
		}

		/// <summary>Rectangle of the label or card</summary>
		public Rectangle ProjectRectangle { get { return (Rectangle)_data.rect; } }

		/// <summary>Graphics to draw on the label or card</summary>
		public Graphics Graphics
		{
			get { return _graphics ?? (_graphics = GDIPlusHelper.GetGraphicsFromhDC(_data.hDC, _data.hDC, ProjectRectangle, _scale)); }
		}

		public void Dispose()
		{
			if (_graphics != null)
			{
				_graphics.Dispose();
				_graphics = null;
			}
		}
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.DrawTableLine"/>: the background of a table line is about to
	/// be drawn, for example to colour every second line.
	/// </summary>
	public class DrawTableLineEventArgs : EventArgs, IDisposable
	{
		private readonly LlTableLine _data;
		private readonly bool _scale;
		private Graphics _graphics;

		public DrawTableLineEventArgs(LlTableLine data, bool scale)
		{
			_data = data;
			_scale = scale;
		}

		/// <summary>Index of the line in the table, starting at 0</summary>
		public int LineIndex { get { return _data.lineIndex; } }

		/// <summary>Rectangle of the line</summary>
		public Rectangle LineRectangle { get { return (Rectangle)_data.rect; } }

		/// <summary>Graphics to draw the background</summary>
		public Graphics Graphics
		{
			get { return _graphics ?? (_graphics = GDIPlusHelper.GetGraphicsFromhDC(_data.hDC, _data.hDC, LineRectangle, _scale)); }
		}

		public void Dispose()
		{
			if (_graphics != null)
			{
				_graphics.Dispose();
				_graphics = null;
			}
		}
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.DrawTableField"/>: the background of a table cell is about to
	/// be drawn.
	/// </summary>
	public class DrawTableFieldEventArgs : EventArgs, IDisposable
	{
		private readonly LlTableField _data;
		private readonly bool _scale;
		private Graphics _graphics;

		public DrawTableFieldEventArgs(LlTableField data, bool scale)
		{
			_data = data;
			_scale = scale;
		}

		/// <summary>Index of the line in the table, starting at 0</summary>
		public int LineIndex { get { return _data.lineIndex; } }

		/// <summary>Index of the column, starting at 0</summary>
		public int ColumnIndex { get { return _data.columnIndex; } }

		/// <summary>Rectangle of the cell</summary>
		public Rectangle FieldRectangle { get { return (Rectangle)_data.rect; } }

		/// <summary>Graphics to draw the background</summary>
		public Graphics Graphics
		{
			get { return _graphics ?? (_graphics = GDIPlusHelper.GetGraphicsFromhDC(_data.hDC, _data.hDC, FieldRectangle, _scale)); }
		}

		public void Dispose()
		{
			if (_graphics != null)
			{
				_graphics.Dispose();
				_graphics = null;
			}
		}
	}
}
