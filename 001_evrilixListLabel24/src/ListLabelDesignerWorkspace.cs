namespace evrilix.ListLabel24
{
	/// <summary>The in-place designer's workspace of a component; a designer window is not hosted here.</summary>
	internal sealed class ListLabelDesignerWorkspace
	{
	}
}
