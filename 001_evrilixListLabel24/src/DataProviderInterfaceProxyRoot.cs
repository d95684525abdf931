using System.Runtime.InteropServices;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// The COM object handed to the engine as its data provider (option 253) while a job prints or
	/// designs with a data source. The engine stand-in only keeps the pointer: it receives the data
	/// through the fields, variables and tables the component passes.
	/// </summary>
	[ComVisible(true)]
	internal sealed class DataProviderInterfaceProxyRoot
	{
		internal DataProviderInterfaceProxyRoot(ListLabel parent)
		{
		}
	}
}
