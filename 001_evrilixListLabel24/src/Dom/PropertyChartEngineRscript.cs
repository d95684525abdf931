/*
 * Wraps the R-Script chart engine. Two string settings and one boolean flag are read and written
 * through the engine's property store, and the objects for script data, output extension and
 * common variable export are returned as fresh wrappers on each read.
 */
namespace evrilix.ListLabel24.Dom
{
    ///<summary>
    ///This class represents the 'chartengine_rscriptchart' object. It holds all properties available for R-Script charts.
    ///</summary>
    public class PropertyChartEngineRscript : PropertyChartEngineBase
    {
        public PropertyChartEngineRscript(PropertyChartEngineBase item)
            : base(LlChartType.Rscript, item)
		{}

        public string DataSamplesForDesigner
		{
			get
			{
				try
				{
                    return GetProperty("DataSamplesForDesigner");
				}
				catch (LL_UnknownProperty_Exception)
				{
                    return string.Empty;
				}
			}
			set
			{
				try
				{
					SetProperty("DataSamplesForDesigner", value);
				}
				catch (LL_UnknownProperty_Exception)
				{}
			}
		}

		/// <summary>
		/// Passed through as a string with no numeric check; an unknown property reads as
		/// string.Empty, and writes to it are ignored.
		/// </summary>
		public string RScriptTimeoutMS
		{
			get
			{
				try
				{
                    return GetProperty("RScriptTimeoutMS");
				}
				catch (LL_UnknownProperty_Exception)
				{
                    return string.Empty;
				}
			}
			set
			{
				try
				{
					SetProperty("RScriptTimeoutMS", value);
				}
				catch (LL_UnknownProperty_Exception)
				{}
			}
		}

		
		public bool RScriptEnableRealtimePreview
		{
			get
			{
				try
				{
                    // Only the exact, case-sensitive text "True" maps to true. "true", "1", an
                    // empty value or an unknown property all read as false.
                    return (GetProperty("RScriptEnableRealtimePreview")=="True");
				}
				catch (LL_UnknownProperty_Exception)
				{
                    return false;
				}
			}
			set
			{
				try
				{
					// Writes exactly "True" or "False", the forms the getter recognises.
					SetProperty("RScriptEnableRealtimePreview", value ? "True" : "False");
				}
				catch (LL_UnknownProperty_Exception)
				{}
			}
		}
		/// <summary>
		/// None of these three wrappers catch exceptions, so if the engine lacks the object, the
		/// exception from GetObject propagates.
		/// </summary>
		public PropertyRScriptData RScriptData { get { return new PropertyRScriptData(GetObject("RScriptData", true)); } }
		public PropertyRScriptOutputExtension RScriptOutputExtension { get { return new PropertyRScriptOutputExtension(GetObject("RScriptOutputExtension", true)); } }
		public PropertyRScriptCommonVarExport RScriptCommonVarExport { get { return new PropertyRScriptCommonVarExport(GetObject("RScriptCommonVarExport", true)); } }
    }
}
