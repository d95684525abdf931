/*
 * Typed wrappers for a chart engine. Each constructor passes its LlChartType and an existing
 * engine wrapper to the PropertyChartEngineBase constructor, which reuses that wrapper's Parent
 * and Handle. That constructor gets the type's ChartType, DataMode, Flat and SubTypeIndex codes
 * from Helper.AdjustChartDefinitionSettings and writes each code that differs from the engine's
 * current value. So creating a wrapper can change the chart's type in the project; it does not
 * only read it. When the helper returns no ChartType code, nothing is written. These classes add
 * no members of their own.
 */
namespace evrilix.ListLabel24.Dom
{
  // The chart engines of the pie, donut, bar, line, area, bubble and funnel charts. Each one wraps
  // the chart engine object as its chart type (see PropertyChartEngineBase).

  public class PropertyChartEnginePie2D : PropertyChartEngineBase
  {
    /// <summary>
    /// Constructing this is a write, not a cast: an engine of another type becomes a 2D pie chart.
    /// Other wrappers on the same engine read the new codes, because they share its handle and read
    /// properties from the engine each time.
    /// </summary>
    public PropertyChartEnginePie2D(PropertyChartEngineBase item)
      : base(LlChartType.Pie2D, item)
    {
    }
  }

  public class PropertyChartEnginePie3D : PropertyChartEngineBase
  {
    /// <summary>
    /// The item must wrap a live engine, such as the one PropertyChartDefinition.ChartEngine
    /// returns; that property builds a new plain wrapper on each read.
    /// </summary>
    public PropertyChartEnginePie3D(PropertyChartEngineBase item)
      : base(LlChartType.Pie3D, item)
    {
    }
  }

  public class PropertyChartEngineDonut2D : PropertyChartEngineBase
  {
    public PropertyChartEngineDonut2D(PropertyChartEngineBase item)
      : base(LlChartType.Donut2D, item)
    {
    }
  }

  public class PropertyChartEngineDonut3D : PropertyChartEngineBase
  {
    public PropertyChartEngineDonut3D(PropertyChartEngineBase item)
      : base(LlChartType.Donut3D, item)
    {
    }
  }

  /// <summary>
  /// SubTypeIndex is written only when the helper gives a code for it. Otherwise the engine keeps
  /// its current sub type, and settings outside the four codes are never touched.
  /// </summary>
  public class PropertyChartEngineBar2D : PropertyChartEngineBase
  {
    public PropertyChartEngineBar2D(PropertyChartEngineBase item)
      : base(LlChartType.Bar2D, item)
    {
    }
  }

  public class PropertyChartEngineBar3D : PropertyChartEngineBase
  {
    public PropertyChartEngineBar3D(PropertyChartEngineBase item)
      : base(LlChartType.Bar3D, item)
    {
    }
  }

  public class PropertyChartEngineBar3DMultiRow : PropertyChartEngineBase
  {
    public PropertyChartEngineBar3DMultiRow(PropertyChartEngineBase item)
      : base(LlChartType.Bar3DMultiRow, item)
    {
    }
  }

  public class PropertyChartEngineBar2DClustered : PropertyChartEngineBase
  {
    public PropertyChartEngineBar2DClustered(PropertyChartEngineBase item)
      : base(LlChartType.Bar2DClustered, item)
    {
    }
  }

  public class PropertyChartEngineBar3DClustered : PropertyChartEngineBase
  {
    public PropertyChartEngineBar3DClustered(PropertyChartEngineBase item)
      : base(LlChartType.Bar3DClustered, item)
    {
    }
  }

  public class PropertyChartEngineBar2DStacked : PropertyChartEngineBase
  {
    public PropertyChartEngineBar2DStacked(PropertyChartEngineBase item)
      : base(LlChartType.Bar2DStacked, item)
    {
    }
  }

  public class PropertyChartEngineBar3DStacked : PropertyChartEngineBase
  {
    public PropertyChartEngineBar3DStacked(PropertyChartEngineBase item)
      : base(LlChartType.Bar3DStacked, item)
    {
    }
  }

  public class PropertyChartEngineBar2DStackedRelative : PropertyChartEngineBase
  {
    public PropertyChartEngineBar2DStackedRelative(PropertyChartEngineBase item)
      : base(LlChartType.Bar2DStackedRelative, item)
    {
    }
  }

  public class PropertyChartEngineBar3DStackedRelative : PropertyChartEngineBase
  {
    public PropertyChartEngineBar3DStackedRelative(PropertyChartEngineBase item)
      : base(LlChartType.Bar3DStackedRelative, item)
    {
    }
  }

  /// <summary>
  /// Building the same type twice on one engine writes only what still differs, because each code
  /// is compared with the engine's value before it is set.
  /// </summary>
  public class PropertyChartEngineLineSimple : PropertyChartEngineBase
  {
    public PropertyChartEngineLineSimple(PropertyChartEngineBase item)
      : base(LlChartType.LineSimple, item)
    {
    }
  }

  public class PropertyChartEngineLineMultiRow : PropertyChartEngineBase
  {
    public PropertyChartEngineLineMultiRow(PropertyChartEngineBase item)
      : base(LlChartType.LineMultiRow, item)
    {
    }
  }

  public class PropertyChartEngineLineStacked : PropertyChartEngineBase
  {
    public PropertyChartEngineLineStacked(PropertyChartEngineBase item)
      : base(LlChartType.LineStacked, item)
    {
    }
  }

  public class PropertyChartEngineLineStackedRelative : PropertyChartEngineBase
  {
    public PropertyChartEngineLineStackedRelative(PropertyChartEngineBase item)
      : base(LlChartType.LineStackedRelative, item)
    {
    }
  }

  public class PropertyChartEngineAreaSimple : PropertyChartEngineBase
  {
    public PropertyChartEngineAreaSimple(PropertyChartEngineBase item)
      : base(LlChartType.AreaSimple, item)
    {
    }
  }

  public class PropertyChartEngineAreaStacked : PropertyChartEngineBase
  {
    public PropertyChartEngineAreaStacked(PropertyChartEngineBase item)
      : base(LlChartType.AreaStacked, item)
    {
    }
  }

  public class PropertyChartEngineAreaStackedRelative : PropertyChartEngineBase
  {
    public PropertyChartEngineAreaStackedRelative(PropertyChartEngineBase item)
      : base(LlChartType.AreaStackedRelative, item)
    {
    }
  }

  public class PropertyChartEngineBubbleSorted : PropertyChartEngineBase
  {
    public PropertyChartEngineBubbleSorted(PropertyChartEngineBase item)
      : base(LlChartType.BubbleSorted, item)
    {
    }
  }

  public class PropertyChartEngineBubbleScattered : PropertyChartEngineBase
  {
    public PropertyChartEngineBubbleScattered(PropertyChartEngineBase item)
      : base(LlChartType.BubbleScattered, item)
    {
    }
  }

  /// <summary>
  /// The codes are compared and written in a fixed order: ChartType, then DataMode, then Flat, then
  /// SubTypeIndex.
  /// </summary>
  public class PropertyChartEngineFunnelVertical : PropertyChartEngineBase
  {
    public PropertyChartEngineFunnelVertical(PropertyChartEngineBase item)
      : base(LlChartType.FunnelVertical, item)
    {
    }
  }

  public class PropertyChartEngineFunnelHorizontal : PropertyChartEngineBase
  {
    /// <summary>
    /// To add an engine type, add a class here that passes its LlChartType. If the helper has no
    /// ChartType code for that type, construction leaves the engine unchanged without any error.
    /// </summary>
    public PropertyChartEngineFunnelHorizontal(PropertyChartEngineBase item)
      : base(LlChartType.FunnelHorizontal, item)
    {
    }
  }
}
