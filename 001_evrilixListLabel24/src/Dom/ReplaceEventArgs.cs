using System;
using System.Runtime.InteropServices;

namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// The data of the engine's replace notification: the property in which a text was found, the
    /// text, its replacement, and the action code answered to the engine.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct LlFindAndReplace
    {
        /// <summary>The property name (UTF-8).</summary>
        public IntPtr PropertyName;
        /// <summary>The text found (UTF-8).</summary>
        public IntPtr FoundText;
        /// <summary>The replacement (UTF-8).</summary>
        public IntPtr ReplaceText;
        /// <summary>The action code; the engine's proposal.</summary>
        public int Action;
    }

    /// <summary>
    /// Arguments of <see cref="ProjectBase.Replace"/>; the strings are copied from the notification
    /// at once. The handler sets <see cref="Action"/> to the code returned to the engine.
    /// </summary>
    public class ReplaceEventArgs : EventArgs, IDisposable
    {
        public ReplaceEventArgs(LlFindAndReplace data)
        {
            PropertyName = NativeMethods.PtrToString(data.PropertyName);
            FoundText = NativeMethods.PtrToString(data.FoundText);
            ReplaceText = NativeMethods.PtrToString(data.ReplaceText);
            Action = data.Action;
        }

        public string PropertyName { get; private set; }

        public string FoundText { get; private set; }

        public string ReplaceText { get; private set; }

        /// <summary>
        /// The action code returned to the engine.
        /// </summary>
        public int Action { get; set; }

        /// <summary>
        /// The arguments hold only copied strings; nothing is released.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
