namespace evrilix.ListLabel24
{
	/// <summary>A drilldown report running for a preview (PLAN job 8, a later issue).</summary>
	internal sealed class ListLabelDrilldownWorker
	{
	}
}
