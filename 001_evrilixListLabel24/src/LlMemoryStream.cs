using System;
using System.IO;
using System.Runtime.InteropServices;
using evrilix.ListLabel24.DesignerExtensions;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// A <see cref="Stream"/> over the engine's stream of a designer object's parameters: reads, writes
	/// and seeks go straight to the <see cref="ILlStream"/>, starting at its current position.
	/// </summary>
	internal sealed class LlMemoryStream : Stream
	{
		private const int SeekBegin = 0;
		private const int SeekCurrent = 1;
		private const int SeekEnd = 2;

		private ILlStream _stream;

		public LlMemoryStream(ILlStream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			_stream = stream;
		}

		public override bool CanRead { get { return _stream != null; } }
		public override bool CanSeek { get { return _stream != null; } }
		public override bool CanWrite { get { return _stream != null; } }

		public override long Length
		{
			get
			{
				long position = SeekTo(0, SeekCurrent);
				long end = SeekTo(0, SeekEnd);
				SeekTo(position, SeekBegin);
				return end;
			}
		}

		public override long Position
		{
			get { return SeekTo(0, SeekCurrent); }
			set { SeekTo(value, SeekBegin); }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			CheckArguments(buffer, offset, count);
			if (count == 0)
				return 0;
			GCHandle pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				int read;
				Check(Open().Read(IntPtr.Add(pinned.AddrOfPinnedObject(), offset), count, out read));
				return read;
			}
			finally
			{
				pinned.Free();
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			CheckArguments(buffer, offset, count);
			if (count == 0)
				return;
			GCHandle pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			try
			{
				int written;
				Check(Open().Write(IntPtr.Add(pinned.AddrOfPinnedObject(), offset), count, out written));
				if (written != count)
					throw new IOException(string.Format("The engine's stream took {0} of {1} bytes.", written, count));
			}
			finally
			{
				pinned.Free();
			}
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			switch (origin)
			{
				case SeekOrigin.Begin:
					return SeekTo(offset, SeekBegin);
				case SeekOrigin.Current:
					return SeekTo(offset, SeekCurrent);
				case SeekOrigin.End:
					return SeekTo(offset, SeekEnd);
				default:
					throw new ArgumentOutOfRangeException("origin");
			}
		}

		/// <summary>The engine's stream is written through, so there is nothing to flush.</summary>
		public override void Flush()
		{
		}

		/// <summary>The engine's stream grows when it is written; its size cannot be set.</summary>
		public override void SetLength(long value)
		{
			throw new NotSupportedException("The length of the engine's stream cannot be set.");
		}

		protected override void Dispose(bool disposing)
		{
			// The engine owns the stream; it is only given up here, not released.
			_stream = null;
			base.Dispose(disposing);
		}

		private long SeekTo(long offset, int origin)
		{
			long position;
			Check(Open().Seek(offset, origin, out position));
			return position;
		}

		private ILlStream Open()
		{
			if (_stream == null)
				throw new ObjectDisposedException("LlMemoryStream");
			return _stream;
		}

		private static void Check(int hresult)
		{
			if (hresult < 0)
				Marshal.ThrowExceptionForHR(hresult);
		}

		private static void CheckArguments(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
				throw new ArgumentNullException("buffer");
			if (offset < 0 || count < 0 || offset + count > buffer.Length)
				throw new ArgumentOutOfRangeException("count");
		}
	}
}
