namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A gantt chart in a report container.
    /// </summary>
    public class SubItemGanttChart : SubItemBase
    {
        internal SubItemGanttChart(DomItem item) : base("Gantt", item)
        {
        }

        public SubItemGanttChart(CollectionSubItemBasesBase collection) : base("Gantt", collection)
        {
        }
    }
}
