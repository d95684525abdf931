/*
 * Parts of the ListLabel component offer SQL-side aggregates (sum, count, min, max and others) as
 * designer functions named "Native" plus the enum name. AddNativeAggregateFunction registers them
 * for the first table that supports them. Each registered function then uses FillValuesFromFields
 * for parameter autocomplete, designerFunction_CheckFunctionSyntax for validation and
 * DesignerFunction_EvaluateFunction for results. Both the check and the evaluation go through
 * CreateNativeAggregateFunctionArguments, which translates the expression and optional filter into
 * native filters and numbered constants. The file also keeps per-thread core objects under a lock,
 * defines option classes for print, drilldown, designer and export jobs, and holds per-language
 * translation tables behind the localization interfaces.
 */
namespace evrilix.ListLabel24
{
    using evrilix.ListLabel24.PublicApi;
    using evrilix.ListLabel24.DataProviders;
    using evrilix.ListLabel24.DesignerExtensions;
    using System;
    using System.CodeDom;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing.Design;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Xml.Serialization;
    using System.Linq;

    #region ListLabel as component [designable]

    public partial class ListLabel : Component, IDesignerFunctionEnumeration, IDesignerObjectEnumeration
    {
        /// <summary>
        /// Static, so this one map of drilldown workers, keyed by an int, is shared by every
        /// ListLabel instance in the process.
        /// </summary>
        private static Dictionary<int, ListLabelDrilldownWorker> drillDownWorkers = new Dictionary<int, ListLabelDrilldownWorker>();

        internal delegate void DrillDownJobFinishedDelegate(int jobId);

        /// <summary>
        /// Static lock object that guards lookups and inserts in the name-to-aggregate cache, so
        /// concurrent designer or print threads do not add the same name twice.
        /// </summary>
        private static readonly object _lockForNativeFunctionAggregateCache = new object();

        /// <summary>Added to the index of each constant while a filter is translated after the aggregated expression.</summary>
        private int _translatedValueOffset;

        /// <summary>
        /// Returns the core registered for the thread id, or, when defaultIfNotAvailable is true,
        /// falls back to InternalCore(false); otherwise returns null for an unknown thread. The
        /// lookup runs under the same lock as the set and dispose methods, so it never sees a
        /// half-updated map.
        /// </summary>
        internal LlCore GetCoreFromThreadId(int threadId, bool defaultIfNotAvailable)
        {
            lock (_lockForCoreList)
            {
                if (this.CorePerThread.TryGetValue(threadId, out LlCore core))
                {
                    return core;
                }
                else if (defaultIfNotAvailable)
                {
                    return this.InternalCore(false);
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Passing a null core removes the thread's entry instead of storing null, so a later
        /// lookup for that thread falls through to the default or null branch.
        /// </summary>
        internal void SetCoreForThreadId(int threadId, LlCore core)
        {
            lock (_lockForCoreList)
            {
                if (core != null)
                {
                    this.CorePerThread[threadId] = core;
                }
                else
                {
                    this.CorePerThread.Remove(threadId);
                }
            }
        }

        /// <summary>
        /// The entry is removed before the core is disposed, both under the lock, so no other
        /// thread can fetch a core that is being torn down.
        /// </summary>
        internal void DisposeCoreFromThreadId(int threadId)
        {
            lock (_lockForCoreList)
            {
                LlCore core = this.CorePerThread[threadId];
                this.CorePerThread.Remove(threadId);
                core.Dispose();
            }
        }

        /// <summary>
        /// Category attribute whose names are translated to German only when the current UI
        /// culture's three-letter Windows language name is "DEU".
        /// </summary>
        [ComVisible(false)]
        protected sealed class LlCategoryAttribute : CategoryAttribute
        {
            public LlCategoryAttribute(string category) : base(category)
            {
            }

            /// <summary>
            /// Returning null makes CategoryAttribute show the raw category value, which is what
            /// every non-German culture and every unmatched value gets; CategoryDesigner maps to
            /// itself even in German.
            /// </summary>
            protected override string GetLocalizedString(string value)
            {
                if (CultureInfo.CurrentUICulture.ThreeLetterWindowsLanguageName == "DEU")
                {
                    switch (value)
                    {
                        case CategoryPrintDesign: return "Print & Design Methoden";
                        case CategoryDesigner: return CategoryDesigner;
                        case CategoryPreview: return "Vorschau";
                        case CategoryPrint: return "Druck";
                        case CategoryRepres: return "Ersetzungscodes";
                        case CategoryConfigurations: return "Konfigurationen";
                        case CategoryData: return "Daten";
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Maps a designer function name to its enum value by comparing against "Native" plus each
        /// enum name, e.g. "NativeSum" gives Sum. Misses are cached as null too, so an unknown name
        /// scans the enum only once and then throws on every call.
        /// </summary>
        private NativeAggregateFunction GetNativeAggregateFunctionByName(string name)
        {
            NativeAggregateFunction? retValue;

            lock (_lockForNativeFunctionAggregateCache)
            {
                if (!_nativeAggregateFunctionCache.TryGetValue(name, out retValue))
                {
                    foreach (NativeAggregateFunction function in Enum.GetValues(typeof(NativeAggregateFunction)))
                    {
                        if (name == "Native" + function.ToString())
                        {
                            retValue = function;
                            break;
                        }
                    }

                    _nativeAggregateFunctionCache.Add(name, retValue);
                }
            }

            // The throw happens outside the lock, so a failed lookup leaves the cache consistent.
            if (retValue.HasValue) return retValue.Value;

            throw new ListLabelException("Unknown aggregate function");
        }

        private string LoadString(Strings stringId) { return this.Core.LoadString((int)stringId); }


        /// <summary>
        /// Builds one designer function for an aggregate: one to three parameters (the aggregated
        /// field, an optional nullable string filter, an optional bool), a Double result, and
        /// shared evaluate and syntax-check handlers. The switch only sets what differs per
        /// aggregate: the allowed type of parameter 1, the description and which autocomplete
        /// handler lists fields.
        /// </summary>
        private void AddDesignerFunction(NativeAggregateFunction function)
        {
            // This name is also what GetNativeAggregateFunctionByName parses back, so the "Native"
            // prefix must stay in step in both places.
            string functionName = "Native" + function.ToString();

            // do not add again if we already have this kind of function
            for (int i = 0; i < this.DesignerFunctions.Count; i++)
            {
                this.DesignerFunctions[i].GetName(out string name);
                if (name == functionName)
                    return;
            }

            DesignerFunction designerFunction = new DesignerFunction();
            designerFunction.GroupName = LoadString(Strings.IDS_NATIVESQLAGGREGATES_GROUPNAME);
            designerFunction.MinimalParameters = 1;
            designerFunction.MaximumParameters = 3;
            designerFunction.FunctionName = functionName;

            designerFunction.Parameter1.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_PARAMETER1_DESCRIPTION);
            designerFunction.Parameter2.Type = LlParamType.String | LlParamType.CanBeNull;
            designerFunction.Parameter2.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_PARAMETER2_DESCRIPTION);
            designerFunction.Parameter3.Type = LlParamType.Bool;
            designerFunction.Parameter3.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_PARAMETER3_DESCRIPTION);

            designerFunction.ResultType = LlParamType.Double;

            designerFunction.EvaluateFunction += new EvaluateFunctionHandler(this.DesignerFunction_EvaluateFunction);
            designerFunction.CheckFunctionSyntax += designerFunction_CheckFunctionSyntax;

            // Count accepts any type in parameter 1, Min and Max accept numbers or dates, and the
            // remaining aggregates accept numbers only; an enum value not listed here keeps the
            // default parameter 1 type, no description and no autocomplete.
            switch (function)
            {
                case NativeAggregateFunction.Avg:
                    designerFunction.Parameter1.Type = LlParamType.Double | LlParamType.CanBeNull;
                    designerFunction.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_AVG_DESCRIPTION);
                    designerFunction.ParameterAutoComplete += designerFunction_ParameterAutoCompleteNumeric;
                    break;
                case NativeAggregateFunction.Count:
                    designerFunction.Parameter1.Type = LlParamType.All | LlParamType.CanBeNull;
                    designerFunction.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_COUNT_DESCRIPTION);
                    designerFunction.ParameterAutoComplete += designerFunction_ParameterAutoCompleteAllTypes;
                    break;
                case NativeAggregateFunction.Max:
                    designerFunction.Parameter1.Type = LlParamType.Double | LlParamType.DateTime | LlParamType.CanBeNull;
                    designerFunction.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_MAX_DESCRIPTION);
                    designerFunction.ParameterAutoComplete += designerFunction_ParameterAutoCompleteDateNumeric;
                    break;
                case NativeAggregateFunction.Min:
                    designerFunction.Parameter1.Type = LlParamType.Double | LlParamType.DateTime | LlParamType.CanBeNull;
                    designerFunction.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_MIN_DESCRIPTION);
                    designerFunction.ParameterAutoComplete += designerFunction_ParameterAutoCompleteDateNumeric;
                    break;
                case NativeAggregateFunction.Sum:
                    designerFunction.Parameter1.Type = LlParamType.Double | LlParamType.CanBeNull;
                    designerFunction.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_SUM_DESCRIPTION);
                    designerFunction.ParameterAutoComplete += designerFunction_ParameterAutoCompleteNumeric;
                    break;
                case NativeAggregateFunction.StdDevSamp:
                    designerFunction.Parameter1.Type = LlParamType.Double | LlParamType.CanBeNull;
                    designerFunction.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_STDDEVSAMP_DESCRIPTION);
                    designerFunction.ParameterAutoComplete += designerFunction_ParameterAutoCompleteNumeric;
                    break;
                case NativeAggregateFunction.StdDevPop:
                    designerFunction.Parameter1.Type = LlParamType.Double | LlParamType.CanBeNull;
                    designerFunction.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_STDDEVPOP_DESCRIPTION);
                    designerFunction.ParameterAutoComplete += designerFunction_ParameterAutoCompleteNumeric;
                    break;
                case NativeAggregateFunction.VarSamp:
                    designerFunction.Parameter1.Type = LlParamType.Double | LlParamType.CanBeNull;
                    designerFunction.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_VARSAMP_DESCRIPTION);
                    designerFunction.ParameterAutoComplete += designerFunction_ParameterAutoCompleteNumeric;
                    break;
                case NativeAggregateFunction.VarPop:
                    designerFunction.Parameter1.Type = LlParamType.Double | LlParamType.CanBeNull;
                    designerFunction.Description = LoadString(Strings.IDS_NATIVESQLAGGREGATES_VARPOP_DESCRIPTION);
                    designerFunction.ParameterAutoComplete += designerFunction_ParameterAutoCompleteNumeric;
                    break;
            }

            // add function
            this.DesignerFunctions.Add(designerFunction);
        }

        /// <summary>
        /// Only the first table that implements ISupportNativeAggregateFunctions is asked which
        /// aggregates it supports; the break stops the scan, so later tables never add further
        /// functions. Duplicates across calls are filtered inside AddDesignerFunction.
        /// </summary>
        private void AddNativeAggregateFunction(IDataProvider dataSource)
        {
            // add native aggregate functions, depending on the fact if the datasource/table supports them or not
            foreach (ITable table in dataSource.Tables)
            {
                if (table is ISupportNativeAggregateFunctions)
                {
                    foreach (NativeAggregateFunction function in Enum.GetValues(typeof(NativeAggregateFunction)))
                    {
                        // does the connection support custom sql aggregates
                        if ((table as ISupportNativeAggregateFunctions).SupportsNativeAggregateFunction(function))
                            this.AddDesignerFunction(function);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Walks the core's field enumeration for the given type flags, from the first-field
        /// context through each next entry until a zero context ends the loop, and appends each
        /// field name to the autocomplete list. Names containing "@" are skipped. The len and type
        /// out-values are read but not used.
        /// </summary>
        private void FillValuesFromFields(LlFieldType fieldType, IList values)
        {
            string name = String.Empty;
            string type = String.Empty;
            IntPtr len = IntPtr.Zero;
            LlFieldType fieldtype = LlFieldType.Unknown;

            // No field of the type gives a zero context and no entry.
            IntPtr context = Core.LlEnumGetFirstField(fieldType);
            while (context != IntPtr.Zero)
            {
                Core.LlEnumGetEntry(context, ref name, ref type, ref len, ref fieldtype);

                if (!name.Contains("@"))
                    values.Add(name);

                context = Core.LlEnumGetNextEntry(context, fieldType);

            }
        }

        /// <summary>
        /// Parameter index 0 is the aggregated field, so it gets numeric fields; any other index
        /// lists non-numeric field kinds.
        /// </summary>
        void designerFunction_ParameterAutoCompleteNumeric(object sender, ParameterAutoCompleteEventArgs e)
        {
            int parameter = e.ParameterIndex;
            if (parameter == 0) // field name must be numeric
            {
                FillValuesFromFields(LlFieldType.Numeric, e.Values);
            }
            else   // grouping field can be any type but must not be numeric
            {
                FillValuesFromFields(LlFieldType.Other | LlFieldType.Expression | LlFieldType.ExpressionVariant, e.Values);
            }
        }

        void designerFunction_ParameterAutoCompleteAllTypes(object sender, ParameterAutoCompleteEventArgs e)
        {
            // field name can be any type
            FillValuesFromFields(LlFieldType.Other | LlFieldType.Expression | LlFieldType.ExpressionVariant, e.Values);
        }

        /// <summary>
        /// Same split as the numeric handler, but index 0 also offers date fields, matching the
        /// Double or DateTime type that Min and Max allow for parameter 1.
        /// </summary>
        void designerFunction_ParameterAutoCompleteDateNumeric(object sender, ParameterAutoCompleteEventArgs e)
        {
            int parameter = e.ParameterIndex;
            if (parameter == 0) // field name must be numeric or a date
            {
                FillValuesFromFields(LlFieldType.Numeric | LlFieldType.Date, e.Values);
            }
            else   // grouping field can be any type
            {
                FillValuesFromFields(LlFieldType.Expression | LlFieldType.ExpressionVariant, e.Values);
            }
        }

        /// <summary>
        /// Validation runs in this order: parse parameter 1 for its base table, find that table in
        /// the data provider, require both aggregate and advanced-filter support plus support for
        /// this specific function, build the check arguments, then let the table check them. Any
        /// path that falls out of the table block gets the generic "function not supported" text.
        /// An expression exception returns its own message instead.
        /// </summary>
        void designerFunction_CheckFunctionSyntax(object sender, CheckFunctionSyntaxEventArgs e)
        {
            e.IsValid = false;            // default is: unable to compile expression

            try
            {
                // check if parameter 1 is in the format ‘Tablename.Fieldname’ or ‘Fieldname’
                // if so, get tablename from parameter 1 and check for table of same name in data source
                var parseResult = this.Core.GetParsedNativeAggregateExpression((string)e.Parameter1);
                // A null parse result or a name without a table both leave table null, which skips
                // straight to the generic unsupported error.
                string table = parseResult == null ? null :  parseResult.BaseTableName;
                if (table != null)
                {
                    // The using block disposes the looked-up table on every return path, including
                    // the early returns below.
                    using (DisposableTable sourceTable = DisposableTable.GetDisposableTable(this.GetDataProvider().GetTable(table)))
                    {
                        if (sourceTable == null)
                        {
                            // The localized message carries a "%s" placeholder that is replaced
                            // with the missing table's name.
                            e.ErrorText = LoadString(Strings.IDS_NATIVESQLAGGREGATES_TABLENOTFOUND_ERROR).Replace("%s", table);
                            return;
                        }

                        if (sourceTable.Table is ISupportNativeAggregateFunctions && sourceTable.Table is IAdvancedFiltering && (sourceTable.Table as ISupportNativeAggregateFunctions).SupportsNativeAggregateFunction(this.GetNativeAggregateFunctionByName(e.FunctionName)))
                        {
                            // table has been found in the data source; now ask the table if it can compute the aggregate
                            var args = CreateNativeAggregateFunctionArguments(e) as CheckNativeAggregateFunctionSyntaxArguments;

                            // Returns without setting ErrorText, so IsValid stays false while the
                            // message is whatever the caller's args already held; this happens
                            // when parameter 1 has no "." and thus no table name was derived.
                            if (args.TableName == null || args.Expression == null)
                            {
                                return;
                            }

                            // Error text set while building the arguments (an untranslatable
                            // filter in parameter 2) takes precedence over asking the table.
                            if (!string.IsNullOrEmpty(args.ErrorText))
                            {
                                // syntax error in filter expression
                                e.ErrorText = args.ErrorText;
                            }
                            else
                            {
                                if (!(sourceTable.Table as ISupportNativeAggregateFunctions).CheckNativeAggregateFunctionSyntax(args))
                                {
                                    if (!string.IsNullOrEmpty(args.ErrorText))
                                    {
                                        // get error message
                                        e.ErrorText = args.ErrorText;
                                    }
                                    else if (args.ErrorId != 0)
                                    {
                                        // get error message
                                        e.ErrorText = LoadString((Strings)args.ErrorId);
                                    }
                                }
                                else
                                {
                                    // remember to return expression as valid
                                    e.IsValid = true;
                                }
                            }

                            return;
                        }
                    }
                }
            }
            catch (LL_Expression_Exception ex)
            {
                e.ErrorText = ex.Message;
                return;
            }

            // get standard error message if aggregate computation has not been successful
            e.ErrorText = LoadString(Strings.IDS_NATIVESQLAGGREGATES_FUNCTIONNOTSUPPORTED_ERROR);
            return;

        }

        /// <summary>
        /// Evaluates an aggregate during preview or print. The argument hash is the cache key, so
        /// the table query only runs when the core has no stored result for an identical call. Any
        /// exception is logged and swallowed, leaving ResultValue unset for the engine.
        /// </summary>
        private void DesignerFunction_EvaluateFunction(object sender, EvaluateFunctionEventArgs args)
        {
            try
            {
                var arguments = this.CreateNativeAggregateFunctionArguments(args);
                int callHash = arguments.ComputeFunctionCallHash();

                var result = this.Core.TryGetCachedNativeAggregateResult(callHash, () =>
                {
                    // The table is looked up by the name derived from parameter 1 and disposed as
                    // soon as the query returns; a table without aggregate support would fail on
                    // the cast and end up in the logging catch.
                    using (var table = DisposableTable.GetDisposableTable(this.GetDataProvider().GetTable(arguments.TableName)))
                    {
                        return (table.Table as evrilix.ListLabel24.DataProviders.ISupportNativeAggregateFunctions).ExecuteNativeAggregateFunction(arguments);
                    }
                });



                // the function's result type is Double: a database's decimal is handed on as one
                if (result is decimal value)
                    result = (double)value;
                args.ResultValue = result;
            }
            catch (Exception ex)
            {
                LoggingHelper.LogExceptionDetails(ex, Logger);
            }
        }

        /// <summary>
        /// Turns the designer call into aggregate arguments: table name from parameter 1, a native
        /// filter and its constants from the expression, an optional loader filter from parameter
        /// 2, and the force-total-row flag from parameter 3. Syntax-check calls get the check
        /// subtype, which carries error text; evaluation calls get a row id taken while printing.
        /// </summary>
        private ExecuteNativeAggregateFunctionArguments CreateNativeAggregateFunctionArguments(EvaluateFunctionEventArgs args)
        {
            ITable table = null;
            string filter = null;
            bool forceTotalRow = false;
            string tableLoaderFilter = null;
            object[] tableLoaderFilterValues = null;
            string tableName = null;
            string errorText = null;
            NativeExpressionParseResult parseResult;
            object[] filterValues;

            // determine table from fully qualified name
            if (args.Parameter1.ToString().Contains(".")) // no table for fields from project file variables
            {
                parseResult = this.Core.GetParsedNativeAggregateExpression((string)args.Parameter1);

                tableName = parseResult.BaseTableName;
                if (tableName != null)
                {
                    // Tables are fetched from the data provider once per name and reused from this
                    // cache for later translations.
                    if (!this._tableCacheForTranslateFilterSyntax.TryGetValue(tableName, out table))
                    {
                        table = this.GetDataProvider().GetTable(tableName);
                        this._tableCacheForTranslateFilterSyntax.Add(tableName, table);
                    }

                    // analyse and translate LL grouping expression and filter into native SQL expressions
                    if (table is IAdvancedFiltering)
                    {
                        // Translation happens only for tables that implement IAdvancedFiltering;
                        // for others filter stays null and parameters 2 and 3 are ignored.
                        filter = parseResult.GetTranslatedFilter(out filterValues, tableName);

                        if (filter != null)
                        {
                            // Without parameter 2 the loader filter values are just the
                            // expression's own constants.
                            tableLoaderFilterValues = filterValues;
                            if (args.Parameter2 != null)
                            {
                                // the filter's constants follow the expression's: numbered after them, passed after them
                                _translatedValueOffset = filterValues.Length;
                                // Example: the expression yields 2 constants, so the offset is 2
                                // and the filter's first constant is numbered 2 rather than 0;
                                // after concatenation the combined array holds 3 values, indexes 0
                                // to 2. The finally resets the offset even if translation throws,
                                // so later translations start numbering at 0 again.
                                try
                                {
                                    tableLoaderFilter = this.Core.GetParsedNativeAggregateExpression((string)args.Parameter2).GetTranslatedFilter(out tableLoaderFilterValues, tableName);
                                }
                                finally
                                {
                                    _translatedValueOffset = 0;
                                }
                                // The expression's constants come first, then the filter's,
                                // matching the offset numbering above.
                                tableLoaderFilterValues = filterValues.Concat(tableLoaderFilterValues).ToArray();
                                // only do this when parameter 2 is specified
                                if (tableLoaderFilter == null &&
                                     args as CheckFunctionSyntaxEventArgs != null) // only throw exception if Error Context is the expression editor
                                {
                                    errorText = this._core.LoadString((int)Strings.IDS_NATIVESQLAGGREGATES_FUNCTIONNOTSUPPORTED_ERROR);
                                }
                            }

                            if (args.Parameter3 != null)
                            {
                                // Convert.ToBoolean accepts bools, numbers and "True"/"False"
                                // strings; other values throw out of this method.
                                forceTotalRow = Convert.ToBoolean(args.Parameter3);
                            }
                        }
                    }
                }
            }
            // Both branches pass the variables used by parameter 1, as reported by the core, for
            // the arguments' use.
            if (args is CheckFunctionSyntaxEventArgs)
            {
                return new CheckNativeAggregateFunctionSyntaxArguments(this.GetNativeAggregateFunctionByName(args.FunctionName), tableName, filter, this.Core.LlExprGetUsedVars(args.Parameter1.ToString(), true), forceTotalRow, tableLoaderFilter, tableLoaderFilterValues, (string)args.Parameter1, (string)args.Parameter2, errorText);
            }
            else
            {
                string id = string.Empty;
                // Only while printing is a row id fetched; otherwise id stays empty. The fetched
                // id is kept in lastId.
                if (this.Core.IsPrinting)
                {
                    // The id is read from the "__LL__ID" field of the table currently being
                    // printed, so it reflects the row that is current at the moment of
                    // evaluation.
                    // a table without that field (a DbCommandSetDataProvider's) has no row id: id stays empty
                    try
                    {
                        // Builds the field name as the current table's name plus ".__LL__ID" and
                        // reads its contents, so the id is that of the row current at evaluation
                        // time.
                        id = this.Core.LlGetFieldContents(this.Core.LlPrintDbGetCurrentTable() + ".__LL__ID", false);
                    }
                    catch (LL_Parameter_Exception)
                    {
                    }
                    // lastId is overwritten on each printing evaluation, including with an empty
                    // id when the field is missing.
                    lastId = id;
                }

                return new ExecuteNativeAggregateFunctionArguments(this.GetNativeAggregateFunctionByName(args.FunctionName), tableName, filter, this.Core.LlExprGetUsedVars(args.Parameter1.ToString(), true), forceTotalRow, tableLoaderFilter, tableLoaderFilterValues, (string)args.Parameter1, (string)args.Parameter2, id);
            }
        }
    }
    #endregion

    #region PrintJobOptions and derived classes

    // JobOptions for normal print/display/disigner
    class PrintJobOptions
    {
        public string ProjectFile { get; set; } = null;
        public bool ShowFileSelect { get; set; } = false;
        public bool ShowPrintOptions { get; set; } = false;
        public LlBoxType BoxType { get; set; }
        public LlPrintMode Destination { get; set; }

    }

    // JobOptions for drilldown print/preview/designer
    class DrilldownPrintJobOptions : PrintJobOptions
    {
        public int JobId { get; set; }

        public string ParentKey { get; set; } = null;
        public string ChildKey { get; set; } = null;
        public string KeyValue { get; set; } = null;
        public string ParentTableName { get; set; } = null;
        public string PreviewFileName { get; set; } = null;
        public string RelationName { get; set; } = null;
        public string TableName { get; set; } = null;
        public string TooltipText { get; set; } = null;
        public int UserParameter { get; set; } = 0;
        public IntPtr WindowHandle { get; set; } = IntPtr.Zero;
        public IDataProvider DataSource { get; set; }
        public IntPtr AttachInfo { get; set; } = IntPtr.Zero;
        public string FilterString { get; set; } = null;
        public CultureInfo CultureInfo { get; set; } = null;
    }

    // JobOptions for triggered print
    class TriggeredPrintJobOptions : DrilldownPrintJobOptions
    {
        public string ReportId { get; set; } = null;
        public string ExportFormat { get; set; } = null;
        public string ExportFile { get; set; } = null;
        public string ExportPath { get; set; } = null;
        public string ShowResult { get; set; } = null;
    }

    /// <summary>
    /// Export file and path of a triggered print job.
    /// </summary>
    class TriggeredPrintJobInfo
    {
        public string ExportFile { get; set; } = null;
        public string ExportPath { get; set; } = null;
    }

    /// <summary>
    /// Options for designer-hosted jobs: control and event handles, the original project file, a
    /// page count, a fixed export format and a flag to suppress dialogs.
    /// </summary>
    class DesignerPrintJobOptions : PrintJobOptions
    {
        public IntPtr ControlHandle { get; set; }
        public string OriginalProjectFile { get; set; } = null;
        public IntPtr EventHandle { get; set; }
        public int PageCount { get; set; }
        public string FixedExportFormat { get; set; } = null;
        public bool SuppressDialog { get; set; }
    }

    // JobOptions for export
    class ExportPrintJobOptions : PrintJobOptions
    {
        public ExportConfiguration ExportConfiguration { get; set; }
    }

    #endregion

    #region ListLabelDictionary and accessors

    [Browsable(false),
     EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never),
    ]
    public sealed class ListLabelDictionary : IQueryableLocalizationDictionary
    {
        private ListLabelLocalizationHelper _tables;
        private ListLabelLocalizationHelper _relations;
        private ListLabelLocalizationHelper _sortOrders;
        private ListLabelLocalizationHelper _staticTexts;
        private ListLabelIdentifierLocalizationHelper _identifiers;

        internal ListLabelDictionary(ListLabel parent)
        {
            _tables = new ListLabelLocalizationHelper(parent, LlDictionaryType.Table);
            _relations = new ListLabelLocalizationHelper(parent, LlDictionaryType.Relation);
            _sortOrders = new ListLabelLocalizationHelper(parent, LlDictionaryType.SortOrder);
            _staticTexts = new ListLabelLocalizationHelper(parent, LlDictionaryType.Static);
            // The identifier helper receives the tables helper, so it works from the same table
            // translations rather than a copy.
            _identifiers = new ListLabelIdentifierLocalizationHelper(parent, _tables);
        }

        IQueryableTranslationList IQueryableLocalizationDictionary.Tables 
        { 
            get
            {
                return _tables;
            }
        }

        ITranslationList ILocalizationDictionary.Tables
        {
            get
            {
                return _tables;
            }
        }

        IQueryableTranslationList IQueryableLocalizationDictionary.Relations
        {
            get
            {
                return _relations;
            }
        }

        ITranslationList ILocalizationDictionary.Relations
        {
            get
            {
                return _relations;
            }
        }

        IQueryableTranslationList IQueryableLocalizationDictionary.SortOrders
        {
            get
            {
                return _sortOrders;
            }
        }

        ITranslationList ILocalizationDictionary.SortOrders
        {
            get
            {
                return _sortOrders;
            }
        }

        IQueryableTranslationList IQueryableLocalizationDictionary.StaticTexts
        {
            get
            {
                return _staticTexts;
            }
        }

        ITranslationList ILocalizationDictionary.StaticTexts
        {
            get
            {
                return _staticTexts;
            }
        }

        IQueryableIdentifierTranslationList IQueryableLocalizationDictionary.Identifiers
        {
            get
            {
                return _identifiers;
            }
        }

        ITranslationList ILocalizationDictionary.Identifiers
        {
            get
            {
                return _identifiers;
            }
        }

        /// <summary>
        /// Clears all five lists; each helper's Clear also calls into the core for its own
        /// dictionary type.
        /// </summary>
        void IQueryableLocalizationDictionary.Clear()
        {
            _tables.Clear();
            _relations.Clear();
            _sortOrders.Clear();
            _staticTexts.Clear();
            _identifiers.Clear();
        }
    }

    [Browsable(false),
     EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never),
    ]
    public abstract class ListLabelLocalizationHelperBase : ITranslationList, IQueryableTranslationList
    {
        private Dictionary<int, UniqueValueDictionary<string, string>> _localizedIdentifiers;
        
        private ListLabel _parent;
        private LlDictionaryType _dictionaryType;
        /// <summary>
        /// Insertion-ordered list of the LCIDs that have a dictionary, kept in step with the
        /// dictionary's keys by the indexer and Clear.
        /// </summary>
        List<int> _LCIDs = new List<int>();

        protected ListLabelLocalizationHelperBase(ListLabel myParent, LlDictionaryType glossaryType)
        {
            _localizedIdentifiers = new Dictionary<int, UniqueValueDictionary<string, string>>();
            _parent = myParent;
            _dictionaryType = glossaryType;
        }

        protected ListLabel Parent
        {
            get
            {
                return _parent;
            }
        }

        /// <summary>
        /// Yields the LCIDs that currently have a dictionary, in the dictionary's key order rather
        /// than the insertion order kept by LCIDs.
        /// </summary>
        public IEnumerator<int> GetEnumerator()
        {
            foreach (int key in this._localizedIdentifiers.Keys)
            {
                yield return key;
            }
        }

        protected LlDictionaryType DictionaryType
        {
            get
            {
                return _dictionaryType;
            }
        }

        public IEnumerable<int> LCIDs
        {
            get
            {
                // Handed out as a read-only wrapper, so callers cannot add or remove LCIDs without
                // going through the indexer.
                return this._LCIDs.AsReadOnly();
            }
        }

        [Browsable(false),
         EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never),
        ]
        public UniqueValueDictionary<string, string> this[int LCID]
        {
            get
            {
                if (!_localizedIdentifiers.ContainsKey(LCID))
                {
                    _localizedIdentifiers.Add(LCID, new UniqueValueDictionary<string, string>(this.Parent.Logger));
                    _LCIDs.Add(LCID);
                }

                return _localizedIdentifiers[LCID];
            }
        }

        /// <summary>
        /// Searches every recorded LCID and stops at the first that knows the item name; with no
        /// LCIDs it returns false.
        /// </summary>
        public bool Contains(string itemName)
        {
            bool retValue = false;

            foreach (int lcid in this.LCIDs)
            {
                if (this[lcid].ContainsKey(itemName))
                {
                    retValue = true;
                    break;
                }
            }

            return retValue;
        }

        public bool Contains(string itemName, int LCID)
        {
            // Checks the key first so that asking about an unknown LCID does not create an entry
            // through the indexer.
            if (!this._localizedIdentifiers.ContainsKey(LCID)) return false;

            return this[LCID].ContainsKey(itemName);
        }

        /// <summary>
        /// True only while no LCID has been touched, even by a read through the public indexer.
        /// </summary>
        public bool Empty
        {
            get
            {
                return _localizedIdentifiers.Count == 0;
            }
        }

        /// <summary>
        /// Unlike the public indexer, this one does not create entries: an unknown LCID throws
        /// KeyNotFoundException from the dictionary.
        /// </summary>
        ICollection<KeyValuePair<string, string>> IQueryableTranslationList.this[int lcid]
        {
            get
            {
                return _localizedIdentifiers[lcid];
            }
        }

        public abstract void Add(string itemName, string itemDisplayName);

        public abstract void Add(string itemName, string itemDisplayName, int LCID);

        /// <summary>
        /// Empties both the dictionaries and the LCID list, then calls the core's
        /// LlLocAddDictionaryEntry with 0, two nulls and this helper's dictionary type.
        /// </summary>
        public virtual void Clear()
        {
            _localizedIdentifiers.Clear();
            _LCIDs.Clear();
            Parent.Core.LlLocAddDictionaryEntry(0, null, null, this.DictionaryType);
        }

        /// <summary>
        /// Returns the display name, or, when the item is unknown, the item name itself if
        /// returnItemIfNotFound is true and an empty string otherwise. Example: with no
        /// translations at all, ("Orders", true) gives "Orders". When some LCID exists, the
        /// ContainsKey check goes through the indexer and so adds an empty dictionary for a new
        /// LCID.
        /// </summary>
        public string GetItemDisplayName(string itemName, bool returnItemIfNotFound, int LCID)
        { 
            if (Empty || !this[LCID].ContainsKey(itemName))
            {
                return returnItemIfNotFound ? itemName : string.Empty;
            }
            else
            {
                return this[LCID][itemName]; 
            }
        }

        /// <summary>
        /// Uses LCID 0 for lookups that name no language.
        /// </summary>
        public string GetItemDisplayName(string itemName, bool returnItemIfNotFound)  { return this.GetItemDisplayName(itemName, returnItemIfNotFound, 0); }

        /// <summary>
        /// Defaults to an empty string, not the item name, for unknown items.
        /// </summary>
        public string GetItemDisplayName(string itemName)  { return this.GetItemDisplayName(itemName, false); }


        #region IEnumerable members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion

    }

    #endregion
}
