using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace evrilix.ListLabel24
{
	/// <summary>Creates the Graphics that drawing callbacks hand to the application.</summary>
	internal static class GDIPlusHelper
	{
		/// <summary>
		/// A Graphics on the engine's device context, clipped to <paramref name="rectangle"/>. With
		/// <paramref name="scale"/> the coordinates are engine units (1/1000 inch) and are scaled to the
		/// device's pixels; otherwise they are the device's pixels.
		/// </summary>
		/// <param name="hDC">The device context to draw into.</param>
		/// <param name="refhDC">The reference (printer) device context the layout was made for; the output
		/// goes to <paramref name="hDC"/>, whose resolution decides the scaling.</param>
		/// <param name="rectangle">The area of the object, in the coordinates described above.</param>
		/// <param name="scale">Whether engine units are to be scaled to pixels.</param>
		internal static Graphics GetGraphicsFromhDC(IntPtr hDC, IntPtr refhDC, Rectangle rectangle, bool scale)
		{
			Graphics graphics = Graphics.FromHdc(hDC);
			if (scale)
			{
				graphics.PageUnit = GraphicsUnit.Pixel;
				graphics.ScaleTransform(graphics.DpiX / 1000f, graphics.DpiY / 1000f, MatrixOrder.Prepend);
			}
			if (rectangle.Width > 0 && rectangle.Height > 0)
				graphics.SetClip(rectangle);
			return graphics;
		}
	}
}
