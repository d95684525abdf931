/*
 * Translates between the string codes stored in DOM property objects and the typed wrappers or
 * enum values the library exposes. The Safe...Cast methods read codes such as FormatterType,
 * ActionType, BubbleChartMode or a chart engine's ChartType, DataMode, SubTypeIndex and Flat. They
 * return one of three things: a more specific wrapper built from the input, the input itself, or
 * an enum value. AdjustChartDefinitionSettings and AdjustGaugeDefinitionSettings go the other way
 * and write the codes for a chosen chart or gauge type. For every chart type the writer maps
 * except Unknown, those codes lead SafeChartTypeCast back to the same type. No state is kept, and
 * every method is static.
 */
namespace evrilix.ListLabel24.Dom
{
    internal class Helper
    {
        /// <summary>
        /// Chooses the formatter subclass from FormatterType. Each known code gets a new wrapper
        /// built from the input, and an empty code gets a new plain PropertyOutputFormatterBase.
        /// Any other code, including null (which a C# string switch sends to default), returns the
        /// very same input object.
        /// </summary>
        public static PropertyOutputFormatterBase SafeFormatterCast(PropertyOutputFormatterBase input)
        {
            // FormatterType is read once, and the subclass is built from that same input, so
            // callers go on with the returned object rather than the argument.
            switch (input.FormatterType)
            {
                case "DOUBLE":
                    return new PropertyOutputFormatterDouble(input);
                case "CURRENCY":
                    return new PropertyOutputFormatterCurrency(input);
                case "DATE":
                    return new PropertyOutputFormatterDate(input);
                case "TIME":
                    return new PropertyOutputFormatterTime(input);
                case "DATETIME":
                    return new PropertyOutputFormatterDateTime(input);
                case "PERCENTAGE":
                    return new PropertyOutputFormatterPercentage(input);
                case "DEGREE":
                    return new PropertyOutputFormatterDegree(input);
                case "DATEDIFF":
                    return new PropertyOutputFormatterDateTimeDiff(input);
                case "":
                    return new PropertyOutputFormatterBase(input);
                default:
                    return input;
            }
        }

        /// <summary>
        /// BubbleChartMode takes priority. When it exists only its value decides and AxisScale is
        /// never looked at: mode "0" gives the scattered wrapper, "1" the sorted one, and any other
        /// mode returns the input unchanged.
        /// </summary>
        public static PropertyValueAxisBase SafeValueAxisCast(PropertyValueAxisBase input)
        {
            if (input.PropertyExists("BubbleChartMode"))
            {
                switch (input.GetProperty("BubbleChartMode"))
                {
                    case "0":
                        return new PropertyValueAxisBubbleChartScattered(input);
                    case "1":
                        return new PropertyValueAxisBubbleChartSorted(input);
                    default:
                        return input;
                }
            }
            else
            {
                // Without a bubble mode, an axis that has AxisScale becomes a PropertyValueAxis.
                // An axis with neither property is returned as is.
                if (input.PropertyExists("AxisScale"))
                    return new PropertyValueAxis(input);

                return input;
            }
        }

        /// <summary>
        /// Maps the engine's stored codes to an LlChartType. ChartType picks the family. Pies,
        /// donuts and funnels are then told apart by SubTypeIndex and the other families by
        /// DataMode, while Flat chooses 2D or 3D where both exist. For example, ChartType "1",
        /// DataMode "3" and Flat false give Bar3DStacked. Any combination not listed, including a
        /// null ChartType, throws NotImplementedException, either directly or by falling through to
        /// the throw at the end.
        /// </summary>
        public static LlChartType SafeChartTypeCast(PropertyChartEngineBase input)
        {
            switch (input.ChartType)
            {
                case "0":
                    // For ChartType "0" only SubTypeIndex and Flat count. DataMode is not read,
                    // although AdjustChartDefinitionSettings writes "0" for it.
                    switch (input.SubTypeIndex)
                    {
                        case "0":
                            {
                                if (input.Flat)
                                {
                                    return LlChartType.Pie2D;
                                }
                                else
                                {
                                    return LlChartType.Pie3D;
                                }
                            }

                        case "1":
                            {
                                if (input.Flat)
                                {
                                    return LlChartType.Donut2D;
                                }
                                else
                                {
                                    return LlChartType.Donut3D;
                                }
                            }
                        // Pie codes with a SubTypeIndex other than "0" or "1" fail here at once.
                        default:
                            throw new System.NotImplementedException();    
                    }

                case "1":
                    // Bars ignore SubTypeIndex. DataMode "0", "2", "3" and "4" are split into 2D
                    // and 3D by Flat.
                    switch(input.DataMode)
                    {
                        case "0":
                            {
                                if (input.Flat)
                                {
                                    return LlChartType.Bar2D;
                                }
                                else
                                {
                                    return LlChartType.Bar3D;
                                }
                            }
                        // Flat is not consulted for this mode; both flat and non-flat codes give
                        // Bar3DMultiRow.
                        case "1":
                            {
                                return LlChartType.Bar3DMultiRow;
                            }
                        case "2":
                            {
                                if (input.Flat)
                                {
                                    return LlChartType.Bar2DClustered;
                                }
                                else
                                {
                                    return LlChartType.Bar3DClustered;
                                }
                            }
                        case "3":
                            {
                                if (input.Flat)
                                {
                                    return LlChartType.Bar2DStacked;
                                }
                                else
                                {
                                    return LlChartType.Bar3DStacked;
                                }
                            }
                        case "4":
                            {
                                if (input.Flat)
                                {
                                    return LlChartType.Bar2DStackedRelative;
                                }
                                else
                                {
                                    return LlChartType.Bar3DStackedRelative;
                                }
                            }
                        default:
                            throw new System.NotImplementedException();
                    }    

                // Line, area and bubble charts map only when Flat is true. A non-flat code, or a
                // DataMode without a case such as "2", leaves the inner switch and then the outer
                // one, and ends at the final throw.
                case "2":
                    {
                        switch (input.DataMode)
                        {
                            case "0":
                                {
                                    if (input.Flat)
                                    {
                                        return LlChartType.LineSimple;
                                    }
                                    
                                    // This break leaves only the inner switch; the break after the
                                    // inner switch leaves the outer one.
                                    break;
                                }
                            case "1":
                                {
                                    if (input.Flat)
                                    {
                                        return LlChartType.LineMultiRow;
                                    }

                                    break;
                                }
                            case "3":
                                {
                                    if (input.Flat)
                                    {
                                        return LlChartType.LineStacked;
                                    }        

                                    break;
                                }
                            case "4":
                                {
                                    if (input.Flat)
                                    {
                                        return LlChartType.LineStackedRelative;
                                    }

                                    break;
                                }
                        }
                        break;
                    }
                // Areas have no DataMode "1" case, so a flat multi-row area code throws as well.
                case "3":
                    {
                        switch (input.DataMode)
                        {
                            case "0":
                                {
                                    if (input.Flat)
                                    {
                                        return LlChartType.AreaSimple;                                        
                                    }

                                    break;
                                }


                            case "3":
                                {
                                    if (input.Flat)
                                    {
                                        return LlChartType.AreaStacked;
                                    }
                                    
                                    break;
                                }
                            case "4":
                                {
                                    if (input.Flat)
                                    {
                                        return LlChartType.AreaStackedRelative;
                                    }

                                    break;
                                }
                        }

                        break;
                    }

                // Bubble modes are "1" for sorted and "5" for scattered. Non-flat bubble codes or
                // any other mode reach the final throw.
                case "4":
                    {
                        switch (input.DataMode)
                        {
                            case "1":
                                {
                                    if (input.Flat)
                                    {
                                        return LlChartType.BubbleSorted;
                                    }

                                    break;
                                }

                            case "5":
                                {
                                    if (input.Flat)
                                    {
                                        return LlChartType.BubbleScattered;
                                    }

                                    break;
                                }
                        }

                        break;
                    }

                // Funnels ignore Flat and DataMode. Only SubTypeIndex "0" or "1" map, and anything
                // else breaks out to the final throw.
                case "5":
                    {
                        switch(input.SubTypeIndex)
                        {
                            case "0":
                                {
                                    return LlChartType.FunnelVertical;
                                }

                            case "1":
                                {
                                    return LlChartType.FunnelHorizontal;
                                }
                        }
                        break;
                    }

                // Any DataMode and Flat value give ShapeFile.
                case "6":
                    {
                        return LlChartType.ShapeFile;
                    }

                // Radar and tree map codes ignore Flat. Radar has no DataMode "2" case, so that
                // mode breaks out to the final throw.
                case "7":
                    {
                        switch (input.DataMode)
                        {
                            case "0":
                                {
                                    return LlChartType.RadarSimple;
                                }

                            case "1":
                                {
                                    return LlChartType.RadarClustered;
                                }

                            case "3":
                                {
                                    return LlChartType.RadarStacked;
                                }

                            case "4":
                                {
                                    return LlChartType.RadarStackedRelative;
                                }
                        }
                            
                        break;
                    }

                // Tree maps know only DataMode "0" and "1".
                case "8":
                    {
                        switch(input.DataMode)
                        {
                            case "0":
                                {
                                    return LlChartType.TreeMapSimple;
                                }

                            case "1":
                                {
                                    return LlChartType.TreeMapClustered;
                                }
                        }
                        break;
                    }

                // Like ShapeFile, Rscript ignores every other code.
                case "9":
                    {
                        return LlChartType.Rscript;
                    }
            }
            // Reached for any unmapped code, including ChartType "-1", which
            // AdjustChartDefinitionSettings does write. Callers must expect an exception for
            // it.
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Wraps the chart engine in the subclass matching its stored codes, following the same
        /// decision tree as SafeChartTypeCast.
        /// </summary>
        public static PropertyChartEngineBase SafeChartEngineCast(PropertyChartEngineBase input)
        {
            // Each branch returns a new wrapper subclass built from the input. An unknown
            // ChartType, SubTypeIndex or DataMode, including a null one, throws from a default
            // case rather than at the end.
            switch (input.ChartType)
            {
                // SubTypeIndex "0" or "1" decides pie or donut and Flat picks the 2D or 3D
                // wrapper; any other sub type throws.
                case "0":
                    {
                        switch (input.SubTypeIndex)
                        {
                            case "0":
                                {
                                    if (input.Flat)
                                    {
                                        return new PropertyChartEnginePie2D(input);
                                    }

                                    return new PropertyChartEnginePie3D(input);
                                }

                            case "1":
                                {
                                    if (input.Flat)
                                    {
                                        return new PropertyChartEngineDonut2D(input);
                                    }

                                    return new PropertyChartEngineDonut3D(input);
                                }

                            default:
                                throw new System.NotImplementedException();
                        }
                    }
                case "1":
                    {
                        switch (input.DataMode)
                        {
                            case "0":
                                {
                                    if (input.Flat)
                                    {
                                        return new PropertyChartEngineBar2D(input);
                                    }
                                    
                                    return new PropertyChartEngineBar3D(input);
                                    
                                }

                            // Multi-row bars get the 3D multi-row wrapper whatever Flat says,
                            // matching SafeChartTypeCast.
                            case "1":
                                {
                                    return new PropertyChartEngineBar3DMultiRow(input);                                  
                                    
                                }

                            case "2":
                                {                                   
                                    if (input.Flat)
                                    {
                                        return new PropertyChartEngineBar2DClustered(input);
                                    }
                                    return new PropertyChartEngineBar3DClustered(input);
                                    
                                }

                            case "3":
                                {
                                    if (input.Flat)
                                    {
                                        return new PropertyChartEngineBar2DStacked(input);
                                    }
                                    return new PropertyChartEngineBar3DStacked(input);                                    
                                }

                            case "4":
                                {
                                    if (input.Flat)
                                    {
                                        return new PropertyChartEngineBar2DStackedRelative(input);
                                    }
                                    return new PropertyChartEngineBar3DStackedRelative(input);
                                }

                            default:
                                throw new System.NotImplementedException();
                        }
                    }
                // The DataMode switch runs only for flat line charts. A flat line code with an
                // unlisted DataMode such as "2" throws.
                case "2":
                    {
                        if (input.Flat)
                        {
                            switch (input.DataMode)
                            {
                                case "0":
                                    {
                                        return new PropertyChartEngineLineSimple(input);
                                    }
                                    
                                case "1":
                                    {
                                        return new PropertyChartEngineLineMultiRow(input);
                                    }

                                case "3":
                                    {
                                        return new PropertyChartEngineLineStacked(input);
                                    }


                                case "4":
                                    {
                                        return new PropertyChartEngineLineStackedRelative(input);
                                    }

                                default:
                                    throw new System.NotImplementedException();
                            }
                        }

                        // A non-flat line chart comes back as the unchanged input object, whereas
                        // SafeChartTypeCast throws for the same codes.
                        return input;
                    }

                case "3":
                    {
                        if (input.Flat)
                        {
                            switch (input.DataMode)
                            {
                                case "0":
                                    {
                                        return new PropertyChartEngineAreaSimple(input);
                                    }
                            

                                case "3":
                                    {
                                        return new PropertyChartEngineAreaStacked(input);
                                    }
                                
                                case "4":
                                    {
                                        return new PropertyChartEngineAreaStackedRelative(input);
                                    }

                                default:
                                    throw new System.NotImplementedException();
                            }
                        }
                        // Area charts behave the same way: non-flat codes return the input
                        // unchanged instead of throwing.
                        return input;
                    }

                // Bubble codes must be flat. A non-flat mode "1" or "5" breaks out of the inner
                // switch and reaches the throw after it, and any other DataMode throws in the
                // default case.
                case "4":
                    {
                        switch (input.DataMode)
                        {
                            case "1":
                                {
                                    if (input.Flat)
                                    {
                                        return new PropertyChartEngineBubbleSorted(input);
                                    }

                                    break;
                                }
                                
                            case "5":
                                {
                                    if (input.Flat)
                                    {
                                        return new PropertyChartEngineBubbleScattered(input);
                                    }

                                    break;
                                }
                            default:
                                throw new System.NotImplementedException();
                        }
                        throw new System.NotImplementedException();
                    }

                // Funnel wrappers depend only on SubTypeIndex; Flat and DataMode are not read.
                case "5":
                    {
                        switch(input.SubTypeIndex)
                        {
                            case "0":
                                {
                                    return new PropertyChartEngineFunnelVertical(input);
                                }

                            case "1":
                                {
                                    return new PropertyChartEngineFunnelHorizontal(input);
                                }
                            default:
                                throw new System.NotImplementedException();
                        }
                    }

                // As in SafeChartTypeCast, shape-file engines are wrapped without looking at
                // DataMode or Flat.
                case "6":
                    {
                        return new PropertyChartEngineShapeFile(input);
                    }

                // Radar wrappers ignore Flat. Any DataMode other than "0", "1", "3" and "4"
                // throws.
                case "7":
                    {
                        switch (input.DataMode)
                        {
                            case "0":
                                {
                                    return new PropertyChartEngineRadarSimple(input);
                                }
                                
                            case "1":
                                {
                                    return new PropertyChartEngineRadarClustered(input);
                                }

                            case "3":
                                {
                                    return new PropertyChartEngineRadarStacked(input);
                                }
                            
                            case "4":
                                {
                                    return new PropertyChartEngineRadarStackedRelative(input);
                                }

                            default:
                                throw new System.NotImplementedException();
                        }
                    }

                // Mode "0" gets the PropertyChartEngineTreeMapSingle wrapper, the counterpart of
                // LlChartType.TreeMapSimple.
                case "8":
                    {
                        switch (input.DataMode)
                        {
                            case "0":
                                {
                                    return new PropertyChartEngineTreeMapSingle(input);
                                }
                                
                            case "1":
                                {
                                    return new PropertyChartEngineTreeMapClustered(input);
                                }

                            default:
                                throw new System.NotImplementedException();
                        }
                    }

                case "9":
                    {
                        return new PropertyChartEngineRscript(input);
                    }

                default:
                    throw new System.NotImplementedException();
            }
        }

        /// <summary>
        /// Picks the button action wrapper for ActionType "0" to "4". Any other value, including
        /// null, returns the same input object.
        /// </summary>
        public static PropertyInputButtonActionBase SafeButtonActionCast(PropertyInputButtonActionBase input)
        {
            switch (input.ActionType)
            {
                case "0":
                    {
                        return new PropertyInputButtonActionSendTo(input);
                    }

                case "1":
                    {
                        return new PropertyInputButtonActionSaveAs(input);
                    }

                case "2":
                    {
                        return new PropertyInputButtonActionHttpPost(input);
                    }

                case "3":
                    {
                        return new PropertyInputButtonActionLink(input);
                    }

                case "4":
                    {
                        return new PropertyInputButtonActionPdfSig(input);
                    }

                // An unrecognised action stays usable, but only through the members of the base
                // class.
                default:
                    return input;
            }
        }

        /// <summary>
        /// Compares exact runtime types, so an instance of a subclass and one of its base class
        /// count as different. A null in either argument throws NullReferenceException.
        /// ReportParameter.CopyFrom uses this check to refuse copies between different wrapper
        /// types.
        /// </summary>
        public static bool ObjectsAreOfEqualType(object object1, object object2)
        {
            return object1.GetType() == object2.GetType();
        }

        /// <summary>
        /// Writes the gauge's Style code: Round "0", LinearVertical "1", LinearHorizontal "2". Any
        /// other gauge type leaves Style as it was.
        /// </summary>
        public static void AdjustGaugeDefinitionSettings(LlDomGaugeType gaugeType, PropertyGaugeDefinition definition)
        {
            switch (gaugeType)
            {
                case LlDomGaugeType.Round:
                    {
                        definition.SetProperty("Style", "0");

                        break;
                    }

                case LlDomGaugeType.LinearVertical:
                    {
                        definition.SetProperty("Style", "1");

                        break;
                    }
                case LlDomGaugeType.LinearHorizontal:
                    {
                        definition.SetProperty("Style", "2");

                        break;
                    }
                default:
                        break;
            }

        }

        /// <summary>
        /// Reverse of AdjustGaugeDefinitionSettings. A Style other than "0", "1" or "2", including
        /// an empty or null one, is read as Round rather than raising an error.
        /// </summary>
        public static LlDomGaugeType SafeDomGaugeTypeCast(PropertyGaugeDefinition input)
        {
            switch (input.Style)
            {
                case "0":
                    {
                        return LlDomGaugeType.Round;
                    }
                case "1":
                    {
                        return LlDomGaugeType.LinearVertical;
                    }
                case "2":
                    {
                        return LlDomGaugeType.LinearHorizontal;
                    }
                default:
                    return LlDomGaugeType.Round;
            }
        }
        
        /// <summary>
        /// Fills the plain code holder with the codes for a chart type. SubTypeIndex is set only
        /// for funnels, pies and donuts and stays null otherwise, which the overload below uses to
        /// decide whether to write it.
        /// </summary>
        public static void AdjustChartDefinitionSettings(LlChartType chartType, ChartDefinitions definition)
        {
            // Each case sets ChartType, DataMode and Flat. For example, Donut3D writes ChartType
            // "0", DataMode "0", SubTypeIndex "1" and Flat false. SafeChartTypeCast reads that
            // back through its ChartType "0" branch, sub type "1" and non-flat, giving Donut3D
            // again.
            switch (chartType)
            {
                case LlChartType.Bar2D:
                    {
                        definition.ChartType = "1";
                        definition.DataMode = "0";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.Bar2DClustered:
                    {
                        definition.ChartType = "1";
                        definition.DataMode = "2";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.Bar2DStacked:
                    {
                        definition.ChartType = "1";
                        definition.DataMode = "3";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.Bar2DStackedRelative:
                    {
                        definition.ChartType = "1";
                        definition.DataMode = "4";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.Bar3D:
                    {
                        definition.ChartType = "1";
                        definition.DataMode = "0";
                        definition.Flat = false;
                        break;
                    }

                case LlChartType.Bar3DClustered:
                    {
                        definition.ChartType = "1";
                        definition.DataMode = "2";
                        definition.Flat = false;
                        break;
                    }

                // Multi-row is written as non-flat; SafeChartTypeCast ignores Flat for this mode
                // anyway.
                case LlChartType.Bar3DMultiRow:
                    {
                        definition.ChartType = "1";
                        definition.DataMode = "1";
                        definition.Flat = false;
                        break;
                    }

                case LlChartType.Bar3DStacked:
                    {
                        definition.ChartType = "1";
                        definition.DataMode = "3";
                        definition.Flat = false;
                        break;
                    }

                case LlChartType.Bar3DStackedRelative:
                    {
                        definition.ChartType = "1";
                        definition.DataMode = "4";
                        definition.Flat = false;
                        break;
                    }

                case LlChartType.LineStacked:
                    {
                        definition.ChartType = "2";
                        definition.DataMode = "3";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.LineStackedRelative:
                    {
                        definition.ChartType = "2";
                        definition.DataMode = "4";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.LineMultiRow:
                    {
                        definition.ChartType = "2";
                        definition.DataMode = "1";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.LineSimple:
                    {
                        definition.ChartType = "2";
                        definition.DataMode = "0";
                        definition.Flat = true;
                        break;
                    }

                // Pies and donuts share ChartType "0" and are told apart only by SubTypeIndex: "0"
                // for pie, "1" for donut.
                case LlChartType.Pie2D:
                    {
                        definition.ChartType = "0";
                        definition.DataMode = "0";
                        definition.Flat = true;
                        definition.SubTypeIndex = "0";
                        break;
                    }

                case LlChartType.Pie3D:
                    {
                        definition.ChartType = "0";
                        definition.DataMode = "0";
                        definition.Flat = false;
                        definition.SubTypeIndex = "0";
                        break;
                    }

                case LlChartType.AreaSimple:
                    {
                        definition.ChartType = "3";
                        definition.DataMode = "0";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.AreaStacked:
                    {
                        definition.ChartType = "3";
                        definition.DataMode = "3";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.AreaStackedRelative:
                    {
                        definition.ChartType = "3";
                        definition.DataMode = "4";
                        definition.Flat = true;
                        break;
                    }

                // Bubble charts use DataMode "1" and "5"; these are the only values the bubble
                // branches of both cast methods accept.
                case LlChartType.BubbleSorted:
                    {
                        definition.ChartType = "4";
                        definition.DataMode = "1";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.BubbleScattered:
                    {
                        definition.ChartType = "4";
                        definition.DataMode = "5";
                        definition.Flat = true;
                        break;
                    }

                // Funnels also rely on SubTypeIndex, "1" for horizontal and "0" for vertical,
                // while DataMode stays "0".
                case LlChartType.FunnelHorizontal:
                    {
                        definition.ChartType = "5";
                        definition.DataMode = "0";
                        definition.Flat = true;
                        definition.SubTypeIndex = "1";
                        break;
                    }

                case LlChartType.FunnelVertical:
                    {
                        definition.ChartType = "5";
                        definition.DataMode = "0";
                        definition.Flat = true;
                        definition.SubTypeIndex = "0";
                        break;
                    }

                case LlChartType.Donut2D:
                    {
                        definition.ChartType = "0";
                        definition.DataMode = "0";
                        definition.SubTypeIndex = "1";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.Donut3D:
                    {
                        definition.ChartType = "0";
                        definition.DataMode = "0";
                        definition.SubTypeIndex = "1";
                        definition.Flat = false;
                        break;
                    }

                // ShapeFile and Rscript write DataMode "0" and Flat true, though neither cast
                // method reads them for these types.
                case LlChartType.ShapeFile:
                    {
                        definition.ChartType = "6";
                        definition.DataMode = "0";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.RadarSimple:
                    {
                        definition.ChartType = "7";
                        definition.DataMode = "0";
                        definition.Flat = true;
                        break;
                    }
                
                case LlChartType.RadarClustered:
                    {
                        definition.ChartType = "7";
                        definition.DataMode = "1";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.RadarStacked:
                    {
                        definition.ChartType = "7";
                        definition.DataMode = "3";
                        definition.Flat = true;
                        break;
                    }


                case LlChartType.RadarStackedRelative:
                    {
                        definition.ChartType = "7";
                        definition.DataMode = "4";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.TreeMapSimple:
                    {
                        definition.ChartType = "8";
                        definition.DataMode = "0";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.TreeMapClustered:
                    {
                        definition.ChartType = "8";
                        definition.DataMode = "1";
                        definition.Flat = true;
                        break;
                    }

                // SafeChartEngineCast, like SafeChartTypeCast, throws for the "-1" written here.
                case LlChartType.Unknown:
                    {
                        definition.ChartType = "-1";
                        definition.DataMode = "0";
                        definition.Flat = true;
                        break;
                    }

                case LlChartType.Rscript:
                    {
                        definition.ChartType = "9";
                        definition.DataMode = "0";
                        definition.Flat = true;
                        break;
                    }

                // An LlChartType without a case leaves the holder untouched. A fresh
                // ChartDefinitions then keeps null ChartType and DataMode and Flat false, and the
                // overload below writes those values.
                default:
                        break;
            }
        }

        /// <summary>
        /// Builds the codes in a temporary ChartDefinitions first, so one switch serves both
        /// overloads, then copies them onto the definition's chart engine.
        /// </summary>
        public static void AdjustChartDefinitionSettings(LlChartType chartType, PropertyChartDefinition definition)
        {
            var cd = new ChartDefinitions();
            AdjustChartDefinitionSettings(chartType, cd);

            // ChartType is set on the object returned by GetObject("ChartEngine", true). This
            // happens before the ChartEngine property is read for the remaining codes.
            definition.GetObject("ChartEngine", true).SetProperty("ChartType", cd.ChartType);
            // DataMode and Flat are always written, so a previous mode never survives a type
            // change; pies and funnels get "0".
            definition.ChartEngine.DataMode = cd.DataMode;
            definition.ChartEngine.Flat = cd.Flat;
            // Switching from Donut2D to Bar2D, for example, leaves the engine's old SubTypeIndex
            // "1" in place. The bar branches of both cast methods never read it.
            if (cd.SubTypeIndex != null)
            {
                definition.ChartEngine.SubTypeIndex = cd.SubTypeIndex;
            }
        }

        /// <summary>
        /// Plain holder for one chart type's codes. A new instance has null strings and Flat false
        /// until AdjustChartDefinitionSettings fills it.
        /// </summary>
        public class ChartDefinitions
        {
            public string ChartType { get; set; }
            public string DataMode { get; set; }
            public bool Flat { get; set; }
            public string SubTypeIndex { get; set; }
        }

        /// <summary>
        /// Every method is static, so no instance is needed; the private constructor keeps outside
        /// code from creating one.
        /// </summary>
        private Helper() { }
    }
}
