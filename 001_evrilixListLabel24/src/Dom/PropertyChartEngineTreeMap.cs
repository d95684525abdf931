/*
 * Models tree map chart engines as a base class plus single and clustered variants. The base holds
 * the filling, algorithm, light factor, sort setting and X axis, and each variant fixes its
 * LlChartType and adds its own axes. Members that catch LL_UnknownProperty_Exception return null
 * for objects or an empty string for text, and drop writes.
 */
using System;

namespace evrilix.ListLabel24.Dom
{
    ///This is the base class of all tree map charts:
    public class PropertyChartEngineTreeMapBase : PropertyChartEngineBase
    {
        #region Constructors
        internal PropertyChartEngineTreeMapBase(LlChartType chartType, PropertyChartEngineBase item)
				: base(chartType, item)
        {}
		#endregion
		#region Properties
		/// <summary>
		/// Unlike the radar base, Filling returns null here when the engine lacks the object, so
		/// callers must handle null.
		/// </summary>
		public PropertyFilling Filling
		{
			get
			{
				try
				{
					return new PropertyFilling(GetObject("Filling", true));
				}
				catch (LL_UnknownProperty_Exception)
				{
					return null;
				}
			}
		}

		public string TreemapAlgorithm
		{
			get
			{
				try
				{
                    return GetProperty("TreemapAlgorithm");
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
					SetProperty("TreemapAlgorithm", value);
				}
				catch (LL_UnknownProperty_Exception)
				{}
			}
		}

		public string TreemapLightFactor
		{
			get
			{
				try
				{
                    return GetProperty("TreemapLightFactor");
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
					SetProperty("TreemapLightFactor", value);
				}
				catch (LL_UnknownProperty_Exception)
				{}
			}
		}

		public PropertyCategoryAxisXTreeMap XAxis
		{
			get
			{
				try
				{
					return new PropertyCategoryAxisXTreeMap(GetObject("XAxis", true));
				}
				catch (LL_UnknownProperty_Exception)
				{
					return null;
				}
			}
		}
		
		public string Sorted
		{
			get
			{
				try
				{
                    return GetProperty("Sorted");
				}
				catch (LL_UnknownProperty_Exception)
				{
                    return "";
				}
			}
			set
			{
				try
				{
					SetProperty("Sorted", value);
				}
				catch (LL_UnknownProperty_Exception)
				{}
			}
		}
		#endregion
	}

	#region Child classes
    ///This class represents the 'TreeMap_Basic' object. It holds all properties available for type 'TreeMap_Basic' charts.
    public class PropertyChartEngineTreeMapSingle : PropertyChartEngineTreeMapBase
    {
        #region Constructors
        internal PropertyChartEngineTreeMapSingle(PropertyChartEngineBase item)
            : base(LlChartType.TreeMapSimple, item)
        { }
        #endregion
        #region Properties

		/// <summary>
		/// Has no try/catch, unlike the other axes: an unknown 'YAxes' object throws to the caller;
		/// otherwise element 0 of the value axis array is returned.
		/// </summary>
		public PropertyValueAxisTreeMap YAxis
		{
			get
			{
				return new PropertyValueAxisArrayTreeMap(GetObject("YAxes", true))[0];
			}
		}
		

		#endregion
	}
    public class PropertyChartEngineTreeMapClustered : PropertyChartEngineTreeMapBase
    {
        #region Constructors
        internal PropertyChartEngineTreeMapClustered(PropertyChartEngineBase item)
            : base(LlChartType.TreeMapClustered, item)
        { }

        #endregion
		#region Properties
		
		/// <summary>
		/// In the clustered variant the category axis is the Y axis, and the value axis moves to Z.
		/// </summary>
		public PropertyCategoryAxisYTreeMap YAxis
		{
			get
			{
				try
				{
					return new PropertyCategoryAxisYTreeMap(GetObject("YAxis", true));
				}
				catch (LL_UnknownProperty_Exception)
				{
					return null;
				}
			}
		}
		

		/// <summary>
		/// Like the single variant's YAxis, catches nothing: it returns element 0 of 'ZAxes' or
		/// lets the failure propagate.
		/// </summary>
		public PropertyValueAxisTreeMap ZAxis
		{
			get
			{
                return new PropertyValueAxisArrayTreeMap(GetObject("ZAxes", true))[0];
			}
		}
		#endregion
	}
	#endregion
}
