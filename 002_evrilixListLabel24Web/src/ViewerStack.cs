/*
 * A generic Stack subclass that adds only an internal DrillDownLevel integer field.
 */
using System.Collections.Generic;

namespace evrilix.ListLabel24.Web
{
    internal class ViewerStack<T> : Stack<T>
    {
        internal int DrillDownLevel;
    }
}
