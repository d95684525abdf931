/*
 * Wraps the shape-file chart engine, returning new wrappers for the shape definition and X axis on
 * each read while building the Y axis collection once and reusing it.
 */
namespace evrilix.ListLabel24.Dom
{
    public class PropertyChartEngineShapeFile : PropertyChartEngineBase
    {
        public PropertyChartEngineShapeFile(PropertyChartEngineBase item)
            : base(LlChartType.ShapeFile, item)
        { }

        public PropertyShapeDefinition ShapeDefinition { get { return new PropertyShapeDefinition(GetObject("ShapeDefinition", true)); } }
        public PropertyShapeXAxis XAxis { get { return new PropertyShapeXAxis(GetObject("XAxis", true)); } }

        private CollectionPropertyShapeAxis _YAxes = null;
        public CollectionPropertyShapeAxis YAxes
        {
            get
            {
                // Built and filled by InitializeList on first access only; later reads return the
                // same cached instance.
                if (_YAxes == null)
                {
                    _YAxes = new CollectionPropertyShapeAxis(GetObject("YAxes", true));
                    _YAxes.InitializeList();
                }
                return _YAxes;
            }
        }
    }
}
