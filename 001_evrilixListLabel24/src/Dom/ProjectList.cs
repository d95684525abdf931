namespace evrilix.ListLabel24.Dom
{
    /// <summary>
    /// A list project: report containers with tables, plus the objects of its pages.
    /// </summary>
    public class ProjectList : ProjectBase
    {
        /// <summary>
        /// A list project of the component's job; call Create or Open before using it.
        /// </summary>
        public ProjectList(ListLabel parent) : base(parent, LlProject.List)
        {
        }
    }
}
