/*
 * Wraps the radar chart engine objects as a small class hierarchy. A shared base holds the radar
 * settings, the filling and the X axis. PropertyChartEngineRadar adds the Y and Z axes used by the
 * clustered, stacked and relative-stacked variants, while the simple variant exposes a value axis
 * as its Y axis instead. Each public constructor fixes its own LlChartType when it calls the base,
 * so callers only pass the engine item to wrap. Most members treat an LL_UnknownProperty_Exception
 * as an absent setting rather than letting it reach the caller.
 */
using System;

namespace evrilix.ListLabel24.Dom
{
    ///<summary>
    ///This class represents the base object 'chartengine_radarbase' for all radar charts, extending the base object 'chartengine_base'. It is the parent object for all other types of radar charts and therefore is not used directly.
    ///</summary>
    public class PropertyChartEngineRadarBase : PropertyChartEngineBase
    {
        #region Constructors
        /// <summary>
        /// Internal, so code outside this assembly builds radar engines only through the derived
        /// classes' public constructors, each of which supplies its own chart type.
        /// </summary>
        internal PropertyChartEngineRadarBase(LlChartType chartType, PropertyChartEngineBase item)
				: base(chartType, item)
        {}
		#endregion
		#region Properties
	
		




		/// <summary>
		/// Values are exchanged as raw strings with no parsing or checks. When the engine does not
		/// know the property, the getter yields String.Empty and the setter does nothing, so an
		/// empty read can mean an empty value or an unsupported property.
		/// </summary>
		public string RadarCenterMinimumValue
        {
            get
            {
                try
                {
                    return GetProperty("RadarCenterMinimumValue");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return String.Empty;
                }
            }
            // The exception is swallowed, so a caller cannot tell from this setter whether the
            // value was stored; the other radar string settings behave the same way.
            set
            {
                try
                {
                    SetProperty("RadarCenterMinimumValue", value);
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }

		public string RadarCircularMode
        {
            get
            {
                try
                {
                    return GetProperty("RadarCircularMode");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return String.Empty;
                }
            }
            set
            {
                try
                {
                    SetProperty("RadarCircularMode", value);
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }

		public string RadarForceAutoZeroValues
        {
            get
            {
                try
                {
                    return GetProperty("RadarForceAutoZeroValues");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return String.Empty;
                }
            }
            set
            {
                try
                {
                    SetProperty("RadarForceAutoZeroValues", value);
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }

		public string RadarForceCentered
        {
            get
            {
                try
                {
                    return GetProperty("RadarForceCentered");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return String.Empty;
                }
            }
            set
            {
                try
                {
                    SetProperty("RadarForceCentered", value);
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }

		public string RadarRotateClockwise
        {
            get
            {
                try
                {
                    return GetProperty("RadarRotateClockwise");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return String.Empty;
                }
            }
            set
            {
                try
                {
                    SetProperty("RadarRotateClockwise", value);
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }

		public string RadarRotationDelta
        {
            get
            {
                try
                {
                    return GetProperty("RadarRotationDelta");
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return String.Empty;
                }
            }
            set
            {
                try
                {
                    SetProperty("RadarRotationDelta", value);
                }
                catch (LL_UnknownProperty_Exception)
                { }
            }
        }

		/// <summary>
		/// Has no try/catch, unlike XAxis, so an LL_UnknownProperty_Exception from GetObject
		/// reaches the caller. A new PropertyFilling wrapper is built on every read rather than
		/// cached.
		/// </summary>
		public PropertyFilling Filling { get { return new PropertyFilling(GetObject("Filling", true)); } }

		/// <summary>
		/// Returns null instead of throwing when the engine has no XAxis object, so callers must
		/// check the result before using it.
		/// </summary>
		public PropertyCategoryAxisXRadar XAxis
		{
			get
			{
				try
				{
					return new PropertyCategoryAxisXRadar(GetObject("XAxis", true));
				}
				catch (LL_UnknownProperty_Exception)
				{
					return null;
				}
			}
		}
		
		#endregion
	}
	#region Child classes

    ///This class represents the 'radar_clustered' object. It holds all properties available for type 'radar_clustered' charts.
    public class PropertyChartEngineRadar : PropertyChartEngineRadarBase
	{
        #region Constructors
        /// <summary>
        /// Kept internal with a chart type parameter because the clustered, stacked and
        /// relative-stacked classes derive from this one and each passes its own LlChartType.
        /// </summary>
        internal PropertyChartEngineRadar(LlChartType chartType, PropertyChartEngineBase item)
				: base(chartType, item)
        { }
		#endregion
		#region Properties
		/// <summary>
		/// Here the Y axis is a category axis read from the single 'YAxis' object, and the value
		/// axis is the Z axis; the simple radar instead uses its value axis as YAxis.
		/// </summary>
		public PropertyCategoryAxisYRadar YAxis
		{
			get
			{
				try
				{
					return new PropertyCategoryAxisYRadar(GetObject("YAxis", true));
				}
				catch (LL_UnknownProperty_Exception)
				{
					return null;
				}
			}
		}
		

		/// <summary>
		/// Reads the 'ZAxes' array object and returns only element 0. Only
		/// LL_UnknownProperty_Exception is mapped to null, so any other failure, including one from
		/// the indexer, propagates.
		/// </summary>
		public PropertyValueAxisRadar ZAxis
		{
			get
			{
				try
				{
					return new PropertyValueAxisArrayRadar(GetObject("ZAxes", true))[0];
				}
				catch (LL_UnknownProperty_Exception)
				{
					return null;
				}
			}
		}
		#endregion
	}
    /// <summary>
    /// Has no category Y axis; its value axis is exposed as YAxis, taken from element 0 of 'YAxes'.
    /// </summary>
    public class PropertyChartEngineRadarSimple : PropertyChartEngineRadarBase
    {
        #region Constructors
        public PropertyChartEngineRadarSimple(PropertyChartEngineBase item)
            : base(LlChartType.RadarSimple, item)
        { }
        #endregion
        #region Properties

		public PropertyValueAxisRadar YAxis
        {
            get
            {
                try
                {
                    return new PropertyValueAxisArrayRadar(GetObject("YAxes", true))[0];
                }
                catch (LL_UnknownProperty_Exception)
                {
                    return null;
                }
            }
        }

        #endregion
    }

	/// <summary>
	/// Adds RadarDrawHiddenLines, the one setting among these radar variants that only the
	/// clustered type exposes.
	/// </summary>
	public class PropertyChartEngineRadarClustered : PropertyChartEngineRadar
    {
        #region Constructors
        public PropertyChartEngineRadarClustered(PropertyChartEngineBase item)
            : base(LlChartType.RadarClustered, item)
        { }
        #endregion
        #region Properties
	
		




		public string RadarDrawHiddenLines
		{
			get
			{
				try
				{
                    return GetProperty("RadarDrawHiddenLines");
				}
				catch (LL_UnknownProperty_Exception)
				{
                    return String.Empty;
				}
			}
			set
			{
				try
				{
					SetProperty("RadarDrawHiddenLines", value);
				}
				catch (LL_UnknownProperty_Exception)
				{}
			}
		}

		#endregion
	}
	
	public class PropertyChartEngineRadarStacked : PropertyChartEngineRadar
    {
        #region Constructors
        /// <summary>
        /// Inherits every property from PropertyChartEngineRadar and differs only in passing
        /// LlChartType.RadarStacked.
        /// </summary>
        public PropertyChartEngineRadarStacked(PropertyChartEngineBase item)
            : base(LlChartType.RadarStacked, item)
        { }
        #endregion
    }

	public class PropertyChartEngineRadarStackedRelative : PropertyChartEngineRadar
    {
        #region Constructors
        /// <summary>
        /// Same as the stacked variant except that it passes LlChartType.RadarStackedRelative.
        /// </summary>
        public PropertyChartEngineRadarStackedRelative(PropertyChartEngineBase item)
            : base(LlChartType.RadarStackedRelative, item)
        { }
		#endregion
	}
	#endregion
}
