using System;
using System.Runtime.InteropServices;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// The value of a VARIANT owned by the engine. The value is read when the wrapper is created; a value
	/// assigned to <see cref="Object"/> is written back into the VARIANT when the wrapper is disposed.
	/// </summary>
	public sealed class NativeVariantWrapper : IDisposable
	{
		private IntPtr _variant;
		private object _object;
		private bool _changed;

		/// <param name="variant">Pointer to the engine's VARIANT.</param>
		internal NativeVariantWrapper(IntPtr variant)
		{
			_variant = variant;
			_object = Marshal.GetObjectForNativeVariant(variant);
		}

		/// <summary>The value of the VARIANT.</summary>
		public object Object
		{
			get { return _object; }
			set
			{
				_object = value;
				_changed = true;
			}
		}

		/// <summary>Writes the current value into the VARIANT at <paramref name="variant"/>.</summary>
		internal void SaveValue(IntPtr variant)
		{
			Marshal.GetNativeVariantForObject(_object, variant);
		}

		/// <summary>Writes a changed value back into the engine's VARIANT; afterwards the wrapper is detached from it.</summary>
		public void Dispose()
		{
			if (_changed && _variant != IntPtr.Zero)
				SaveValue(_variant);
			_changed = false;
			_variant = IntPtr.Zero;
		}
	}
}
