using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;

using evrilix.ListLabel24.DesignerExtensions;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Custom List &amp; Label function that can be used through the List &amp; Label formula editor
	/// </summary>
	[CLSCompliant(true), ComVisible(true)]
	[DefaultProperty("FunctionName")]
	[DefaultEvent("EvaluateFunction")]
	[ToolboxItem(false)]
	[ToolboxBitmap(typeof(resfinder), "evrilix.ListLabel24.ListLabel.bmp")]
	[DesignTimeVisible(true)]
	[DebuggerDisplay("Custom List & Label Function ( {FunctionName} )")]
	public class DesignerFunction : Component, IDesignerFunction
	{
		/// <summary>
		/// Option ids exchanged with the designer through SetOption and GetOption; only these three
		/// are acted on, and every other id is ignored or answered with 0.
		/// </summary>
		private const int LLDESIGN_GLOBALSET_COUNTRY = 1;
		private const int LLDESIGN_GLOBALGET_CONSTDATAEVAL = 4;
		private const int LLDESIGN_GLOBALGET_NATIVESOURCE = 5;

		private int _minimalParameters;
		private int _maximumParameters;
		private LlLanguage Language;
		/// <summary>
		/// Keyed by the four argument strings joined with '_'. Each entry holds the path of a temp
		/// image file that CleanUp deletes.
		/// </summary>
		private Dictionary<string, FunctionBitmapResultCache> _funcBitmapResultCache;
		/// <summary>
		/// Job handle received through SetLLJob. GetParameterTypeText uses it to load the type
		/// names, and it stays 0 until SetLLJob is called.
		/// </summary>
		private int _hJob;

		/// <summary>
		/// Constructor of the <see cref="DesignerFunction"/> class
		/// </summary>
		public DesignerFunction()
		{
			// Every parameter starts as type All with a placeholder description, so GetDescr and
			// GetParaValueHint have an object to read on a fresh instance.
			Parameter1 = new DesignerFunctionParameter("Parameter 1");
			Parameter2 = new DesignerFunctionParameter("Parameter 2");
			Parameter3 = new DesignerFunctionParameter("Parameter 3");
			Parameter4 = new DesignerFunctionParameter("Parameter 4");
			ResultType = LlParamType.All;
			// Empty instead of null, so the formatting in GetDescr and the StartsWith check in
			// GetOption work before anything is set.
			FunctionName = Description = GroupName = string.Empty;
			Visible = true;

			_funcBitmapResultCache = new Dictionary<string, FunctionBitmapResultCache>();
		}

		/// <summary>
		/// Clean up the temparary files that were used.
		/// </summary>
		public void CleanUp()
		{
			// A failing delete is only logged, and the next file is tried. Entries are not removed,
			// so a second call tries the same paths again.
			foreach (KeyValuePair<string, FunctionBitmapResultCache> pair in _funcBitmapResultCache)
			{
				try
				{
					// pVarRes of a cache entry is always the temp file path string.
					System.IO.File.Delete(pair.Value.pVarRes.ToString());
				}
				catch (Exception e)
				{
					LoggingHelper.LogExceptionDetails(e, null);
				}
			}
		}

		#region IDesignerFunction Members
		int IDesignerFunction.SetLLJob(int hLLJob, int pLLBase)
		{
			// Only the job handle is kept; the base pointer is not used.
			_hJob = hLLJob;
			return 0;
		}

		int IDesignerFunction.SetOption(int nOption, int nValue)
		{
			if (nOption == LLDESIGN_GLOBALSET_COUNTRY)
				this.Language = (LlLanguage)nValue;

			return 0;
		}

		int IDesignerFunction.GetOption(int nOption, out int pnValue)
		{
			switch (nOption)
			{
				case LLDESIGN_GLOBALGET_CONSTDATAEVAL:
					pnValue = this.IsConstantForConstantData ? 1 : 0;
					break;

				case LLDESIGN_GLOBALGET_NATIVESOURCE:
					// Answers 1 only when the name starts with "Native" and the object behind the
					// evaluation handler is a ListLabel; no handler, or a static one, answers 0.
					pnValue = this.FunctionName.StartsWith("Native") && typeof(ListLabel).IsAssignableFrom(this.EvaluateFunction?.Target?.GetType()) ? 1 : 0;
					break;

				default:
					pnValue = 0;
					break;
			}

			return 0;
		}

		int IDesignerFunction.GetName(out string pbsName)
		{
			pbsName = this.FunctionName;
			return 0;
		}

		int IDesignerFunction.GetDescr(out string pbsDescr)
		{
			// Builds "Name(params)\t{result}\tdescription". Each optional parameter opens a '['
			// that is closed at the end, so the brackets nest. For example, Min 1 and Max 3 with
			// type texts A, B and C give "{A}[,{B}[,{C}]]".
			string returnType = string.Format("{{{0}}}", this.GetParameterTypeText(this.ResultType));
			string parameters = string.Empty;
			int closingParaCount = 0;

			if (this.MaximumParameters >= 1)
			{
				if (this.MinimalParameters < 1)
				{
					parameters += string.Format("[{{{0}}}", this.GetParameterTypeText(this.Parameter1.Type));
					closingParaCount++;
				}
				else
					parameters += string.Format("{{{0}}}", this.GetParameterTypeText(this.Parameter1.Type));
			}

			if (this.MaximumParameters >= 2)
			{
				if (this.MinimalParameters < 2)
				{
					parameters += string.Format("[,{{{0}}}", this.GetParameterTypeText(this.Parameter2.Type));
					closingParaCount++;
				}
				else
					parameters += string.Format(",{{{0}}}", this.GetParameterTypeText(this.Parameter2.Type));
			}

			if (this.MaximumParameters >= 3)
			{
				if (this.MinimalParameters < 3)
				{
					parameters += string.Format("[,{{{0}}}", this.GetParameterTypeText(this.Parameter3.Type));
					closingParaCount++;
				}
				else
					parameters += string.Format(",{{{0}}}", this.GetParameterTypeText(this.Parameter3.Type));
			}

			if (this.MaximumParameters >= 4)
			{
				if (this.MinimalParameters < 4)
				{
					parameters += string.Format("[,{{{0}}}", this.GetParameterTypeText(this.Parameter4.Type));
					closingParaCount++;
				}
				else
					parameters += string.Format(",{{{0}}}", this.GetParameterTypeText(this.Parameter4.Type));
			}

			// Closes every bracket opened above. With MaximumParameters 0 the list is empty and
			// the result is "Name()".
			parameters += new string(']', closingParaCount);

			pbsDescr = string.Format("{0}({1})\t{2}\t{3}", this.FunctionName, parameters, returnType, this.Description);
			return 0;
		}

		private string GetParameterTypeText(LlParamType type)
		{
			// The table is rebuilt and the texts are reloaded from the job on every call.
			var typeTexts = new DictionaryBuilder<LlParamType, string>()
				.Add(LlParamType.All, LlCore.LoadString(_hJob, 33031))
				.Add(LlParamType.Double, LlCore.LoadString(_hJob, 10100))
				.Add(LlParamType.Date, LlCore.LoadString(_hJob, 10101))
				.Add(LlParamType.String, LlCore.LoadString(_hJob, 10102))
				.Add(LlParamType.Bool, LlCore.LoadString(_hJob, 10103))
				.Add(LlParamType.Drawing, LlCore.LoadString(_hJob, 10104))
				.Add(LlParamType.Barcode, LlCore.LoadString(_hJob, 10105))
				.Build();

			// A type that has every bit of All is shown as the single All text instead of a list
			// of the individual types.
			if ((type & LlParamType.All) == LlParamType.All)
				return typeTexts[LlParamType.All];

			var ret = new List<string>();

			// Every flag contained in the type adds its text, in enum order. For example,
			// Double|String gives the Double text, then "|", then the String text.
			foreach (LlParamType paramType in Enum.GetValues(typeof(LlParamType)))
			{
				if ((type & paramType) == paramType)
					ret.Add(typeTexts[paramType]);
			}

			if (ret.Count == 0)
				return string.Empty;

			return string.Join("|", ret.ToArray());
		}

		int IDesignerFunction.GetGroups(out string pbsGroups)
		{
			pbsGroups = this.GroupName;
			return 0;
		}

		int IDesignerFunction.GetGroupDescr(string bsGroup, out string pbsDescr)
		{
			// The requested group is not looked at; the answer is always this function's own group
			// name.
			pbsDescr = this.GroupName;
			return 0;
		}

		int IDesignerFunction.GetParaCount(out int pnMinParas, out int pnMaxParas)
		{
			pnMinParas = this.MinimalParameters;
			pnMaxParas = this.MaximumParameters;
			return 0;
		}

		int IDesignerFunction.GetParaTypes(out int pnTypeRes, out int pnTypeArg1, out int pnTypeArg2, out int pnTypeArg3, out int pnTypeArg4)
		{
			pnTypeRes = (int)this.ResultType;
			pnTypeArg1 = (int)this.Parameter1.Type;
			pnTypeArg2 = (int)this.Parameter2.Type;
			pnTypeArg3 = (int)this.Parameter3.Type;
			pnTypeArg4 = (int)this.Parameter4.Type;
			return 0;
		}

		int IDesignerFunction.CheckSyntax(ref string pbsError, out int pnTypeRes, out int pnTypeResLL, ref int pnDecs, int nArgs,
			Object VarArg1, Object VarArg2, Object VarArg3, Object VarArg4)
		{
			// The args start as valid, with an empty error and the configured result type and
			// decimals. With no handler attached, every call is accepted unchanged.
			var e = new CheckFunctionSyntaxEventArgs(this.ResultType, pnDecs, nArgs, VarArg1, VarArg2, VarArg3, VarArg4, this.FunctionName);
			this.OnCheckFunctionSyntax(e);
			pbsError = e.IsValid ? null : e.ErrorText;
			// -1 marks a rejected call. The native field type is still derived from the handler's
			// result type.
			pnTypeRes = e.IsValid ? (int)e.ResultType : -1;
			pnTypeResLL = (int)GetLlFieldTypeFromParamType(e.ResultType);
			pnDecs = e.DecimalPositions;
			return 0;
		}

		int IDesignerFunction.Execute(out Object pVarRes, out int pnTypeRes, out int pnTypeResLL, ref int pnDecs, int nArgs,
			Object VarArg1, Object VarArg2, Object VarArg3, Object VarArg4)
		{
			// The handler may change ResultType, DecimalPositions and ResultValue. Everything
			// passed back below follows the values as the handler left them.
			var e = new EvaluateFunctionEventArgs(this.ResultType, pnDecs, nArgs, VarArg1, VarArg2, VarArg3, VarArg4, this.FunctionName);
			this.OnEvaluateFunction(e);

			switch (e.ResultType)
			{
				case LlParamType.Double:
				case LlParamType.Date:
				case LlParamType.Bool:
					// Numbers, dates and booleans pass the handler's object through unchanged;
					// only null becomes an empty string. Mono marshals a DateTime as an object,
					// not as VT_DATE, so a date goes as its OLE Automation date number.
					pVarRes = e.ResultValue == null ? string.Empty : e.ResultValue is DateTime date ? date.ToOADate() : e.ResultValue;
					break;

				case LlParamType.Drawing:
					{
						// A Bitmap result is written to a temp file and its path is returned
						// instead of the image. Any other drawing value is returned as its string.
						if (e.ResultValue is Bitmap)
						{
							// Null arguments become empty strings. For example, arguments 5, null,
							// "a" and null give the key "5\0\0a\0".
							string funcArgs = string.Format("{0}\0{1}\0{2}\0{3}",
								VarArg1 != null ? VarArg1.ToString() : string.Empty,
								VarArg2 != null ? VarArg2.ToString() : string.Empty,
								VarArg3 != null ? VarArg3.ToString() : string.Empty,
								VarArg4 != null ? VarArg4.ToString() : string.Empty);

							// A repeated key reuses the file saved on the first call, and this
							// call's bitmap is not written.
							if (_funcBitmapResultCache.ContainsKey(funcArgs))
							{
								pVarRes = _funcBitmapResultCache[funcArgs].pVarRes;
								pnTypeRes = (int)_funcBitmapResultCache[funcArgs].e.ResultType;
								pnTypeResLL = (int)GetLlFieldTypeFromParamType(_funcBitmapResultCache[funcArgs].e.ResultType);
								pnDecs = _funcBitmapResultCache[funcArgs].e.DecimalPositions;
							}
							else
							{
								// save the image temporarily and return the path of the image
								string tempFile = LlCore.LlGetTempFileName("DF_", ".tmp", 0);
								(e.ResultValue as Bitmap).Save(tempFile);
								pVarRes = tempFile;
								// The file stays on disk until CleanUp deletes it.
								_funcBitmapResultCache.Add(funcArgs, new FunctionBitmapResultCache() { e = e, pVarRes = pVarRes });
							}
						}
						else
						{
							pVarRes = e.ResultValue == null ? string.Empty : e.ResultValue.ToString();
						}

						break;
					}

				default:
					// String, Barcode, All and any combined type end here and are returned as the
					// ToString of the value.
					pVarRes = e.ResultValue == null ? string.Empty : e.ResultValue.ToString();
					break;
			}

			// Type and decimals always come from the current args, also when the file came from
			// the cache.
			pnTypeRes = (int)e.ResultType;
			pnTypeResLL = (int)GetLlFieldTypeFromParamType(e.ResultType);
			pnDecs = e.DecimalPositions;
			return 0;
		}

		/// <summary>
		/// Only exact single flags are mapped. String, All and any combination map to Text; for
		/// example, Double|String gives Text.
		/// </summary>
		private static LlFieldType GetLlFieldTypeFromParamType(LlParamType type)
		{
			if (type == LlParamType.Barcode)
				return LlFieldType.Barcode;
			else if (type == LlParamType.Drawing)
				return LlFieldType.Drawing;
			else if (type == LlParamType.Bool)
				return LlFieldType.Boolean;
			else if (type == LlParamType.Date)
				return LlFieldType.Date;
			else if (type == LlParamType.Double)
				return LlFieldType.Numeric;
			else
				return LlFieldType.Text;
		}

		int IDesignerFunction.GetVisibleFlag(out bool pbVisible)
		{
			pbVisible = this.Visible;
			return 0;
		}

		int IDesignerFunction.GetParaValueHint(int nPara, out string pbsHint, out string pbsTabbedList)
		{
			pbsHint = string.Empty;

			// nPara is zero-based. Outside 0..3 the hint stays empty, but the autocomplete event
			// still fires.
			if (nPara >= 0 && nPara <= 3)
			{
				string[] descriptions = {this.Parameter1.Description, this.Parameter2.Description,
					this.Parameter3.Description, this.Parameter4.Description};
				pbsHint = descriptions[nPara];
			}

			ParameterAutoCompleteEventArgs e = new ParameterAutoCompleteEventArgs(nPara);
			this.OnParameterAutoComplete(e);
			// Suggestions are joined with tabs, so "A" and "B" give "A\tB". With no suggestions
			// the list is an empty string.
			pbsTabbedList = string.Join("\t", (string[])ArrayList.Adapter(e.Values).ToArray(typeof(string)));
			return 0;
		}
		#endregion

		/// <summary>
		/// Name of the designer function
		/// </summary>
		[DefaultValue("")]
		[Description("Name of the designer function")]
		[Category("Designer")]
		public string FunctionName { get; set; }
		/// <summary>
		/// Description of the designer function
		/// </summary>
		[DefaultValue("")]
		[Description("Description of the designer function")]
		[Category("Designer")]
		public string Description { get; set; }
		/// <summary>
		/// Name of the designer function group
		/// </summary>
		[DefaultValue("")]
		[Description("Name of the designer function group")]
		[Category("Designer")]
		public string GroupName { get; set; }
		/// <summary>
		/// Determines whether the function is visible or hidden
		/// </summary>
		[DefaultValue(true)]
		[Description("Determines whether the function is visible or hidden")]
		[Category("Designer")]
		public bool Visible { get; set; }
		/// <summary>
		/// Determines whether the function is constant for constant data. Important if it is used in a filter.
		/// </summary>
		[DefaultValue(false)]
		[Description("Determines whether the function is constant for constant data. Important if it is used in a filter.")]
		[Category("Designer")]
		public bool IsConstantForConstantData { get; set; }
		/// <summary>
		/// Minimal count of parameters
		/// </summary>
		[DefaultValue(0)]
		[Description("Minimal count of parameters")]
		[Category("Parameters")]
		public int MinimalParameters
		{
			get { return _minimalParameters; }
			set
			{
				// The valid range is 0 through 4 inclusive, one count per Parameter property.
				if (value < 0 || value > 4)
					throw new LL_Parameter_Exception("MinimalParameters must be greater or equal than 0 and smaller than 4");

				_minimalParameters = value;
			}
		}
		/// <summary>
		/// Maximum count of parameters
		/// </summary>
		[DefaultValue(0)]
		[Description("Maximum count of parameters")]
		[Category("Parameters")]
		public int MaximumParameters
		{
			get { return _maximumParameters; }
			set
			{
				// The valid range is 0 through 4 inclusive, one count per Parameter property.
				if (value < 0 || value > 4)
					throw new LL_Parameter_Exception("MaximumParameters must be greater or equal than 0 and smaller than 4");

				_maximumParameters = value;
			}
		}
		/// <summary>
		/// First function parameter
		/// </summary>
		[Description("First function parameter")]
		[Category("Parameters")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DesignerFunctionParameter Parameter1 { get; set; }
		/// <summary>
		/// Second function parameter
		/// </summary>
		[Description("Second function parameter")]
		[Category("Parameters")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DesignerFunctionParameter Parameter2 { get; set; }
		/// <summary>
		/// Third function parameter
		/// </summary>
		[Description("Third function parameter")]
		[Category("Parameters")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DesignerFunctionParameter Parameter3 { get; set; }
		/// <summary>
		/// Fourth function parameter
		/// </summary>
		[Description("Fourth function parameter")]
		[Category("Parameters")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DesignerFunctionParameter Parameter4 { get; set; }
		/// <summary>
		/// Type of the result value
		/// </summary>
		[DefaultValue(LlParamType.All)]
		[Description("Type of the result value")]
		[Category("Parameters")]
		public LlParamType ResultType { get; set; }
		/// <summary>
		/// Event to evaluate the custom designer functions
		/// </summary>
		[Description("Event to evaluate the custom designer functions")]
		[Browsable(true)]
		public event EvaluateFunctionHandler EvaluateFunction;

		private void OnEvaluateFunction(EvaluateFunctionEventArgs e)
		{
			// With no subscriber the args keep their constructor values, so Execute returns the
			// configured type and an empty value.
			if (EvaluateFunction != null)
				EvaluateFunction(this, e);
		}
		/// <summary>
		/// Syntax check before evaluating the custom designer functions
		/// </summary>
		[Description("Syntax check before evaluating the custom designer functions")]
		[Browsable(true)]
		public event CheckFunctionSyntaxHandler CheckFunctionSyntax;

		private void OnCheckFunctionSyntax(CheckFunctionSyntaxEventArgs e)
		{
			// With no subscriber every call counts as valid.
			if (CheckFunctionSyntax != null)
				CheckFunctionSyntax(this, e);
		}
		/// <summary>
		/// Provide auto complete values for function parameters
		/// </summary>
		[Description("Provide auto complete values for function parameters")]
		[Browsable(true)]
		public event ParameterAutoCompleteHandler ParameterAutoComplete;

		private void OnParameterAutoComplete(ParameterAutoCompleteEventArgs e)
		{
			// With no subscriber only the hint is returned, and the suggestion list is empty.
			if (ParameterAutoComplete != null)
				ParameterAutoComplete(this, e);
		}

		/// <summary>
		/// Pairs the args of the first evaluation with the temp file path returned for it.
		/// </summary>
		private struct FunctionBitmapResultCache
		{
			public EvaluateFunctionEventArgs e;
			public object pVarRes;
		}
	}


	/// <summary>
	/// Parameters of the <see cref="DesignerFunction"/> class
	/// </summary>
	public class DesignerFunctionParameter
	{
		/// <summary>
		/// Constructor of the <see cref="DesignerFunctionParameter"/> class
		/// </summary>
		public DesignerFunctionParameter()
		{
			Type = LlParamType.All;
			Description = string.Empty;
		}

		/// <summary>
		/// Constructor of the <see cref="DesignerFunctionParameter"/> class
		/// </summary>
		/// <param name="description">The description of the parameter</param>
		public DesignerFunctionParameter(string description)
		{
			Type = LlParamType.All;
			Description = description;
		}

		/// <summary>
		/// Type of the parameter
		/// </summary>
		[DefaultValue(LlParamType.All)]
		[Description("Type of the parameter")]
		public LlParamType Type { get; set; }
		/// <summary>
		/// Description of the parameter
		/// </summary>
		[DefaultValue("")]
		[Description("Description of the parameter")]
		public string Description { get; set; }
	}

	/// <summary>
	/// Custom List &amp; Label event arguments. It contains the function parameters and the function name.
	/// </summary>
	[DebuggerDisplay("{ResultType} {FunctionName}({Parameter1}, {Parameter2}, {Parameter3}, {Parameter4})")]
	public class EvaluateFunctionEventArgs : EventArgs
	{
		/// <summary>
		/// Type of the result value
		/// </summary>
		public LlParamType ResultType { get; set; }
		/// <summary>
		/// Decimal positions of result
		/// </summary>
		public int DecimalPositions { get; set; }
		/// <summary>
		/// Count of parameters
		/// </summary>
		public int Parameters { get; private set; }
		/// <summary>
		/// First argument of the function
		/// </summary>
		public object Parameter1 { get; private set; }
		/// <summary>
		/// Second argument of the function
		/// </summary>
		public object Parameter2 { get; private set; }
		/// <summary>
		/// Third argument of the function
		/// </summary>
		public object Parameter3 { get; private set; }
		/// <summary>
		/// Fourth argument of the function
		/// </summary>
		public object Parameter4 { get; private set; }
		/// <summary>
		/// The result value
		/// </summary>
		public object ResultValue { get; set; }
		/// <summary>
		/// Name of the function
		/// </summary>
		public string FunctionName { get; private set; }

		/// <summary>
		/// The arguments are read-only for handlers; ResultType, DecimalPositions and ResultValue
		/// are settable.
		/// </summary>
		public EvaluateFunctionEventArgs(LlParamType resultType, int decimalPositions, int parameters, Object parameter1, Object parameter2, Object parameter3, Object parameter4, string functionName)
		{
			this.ResultType = resultType;
			this.DecimalPositions = decimalPositions;
			this.Parameters = parameters;
			this.Parameter1 = parameter1;
			this.Parameter2 = parameter2;
			this.Parameter3 = parameter3;
			this.Parameter4 = parameter4;
			this.FunctionName = functionName;
		}
	}

	/// <summary>
	/// Custom List &amp; Label event arguments. It contains the function parameters and the function name.
	/// </summary>
	public class CheckFunctionSyntaxEventArgs : EvaluateFunctionEventArgs
	{
		/// <summary>
		/// Flag for syntax evaluation (true=correct, false=wrong syntax)
		/// </summary>
		public bool IsValid { get; set; }
		/// <summary>
		/// Error message for syntax evaluation
		/// </summary>
		public string ErrorText { get; set; }

		public CheckFunctionSyntaxEventArgs(LlParamType resultType, int decimalPositions, int parameters, Object parameter1, Object parameter2, Object parameter3, Object parameter4, string functionName)
			: base(resultType, decimalPositions, parameters, parameter1, parameter2, parameter3, parameter4, functionName)
		{
			// Valid by default, so a handler only has to set IsValid to false and an ErrorText to
			// reject a call.
			this.IsValid = true;
			this.ErrorText = string.Empty;
		}
	}

	/// <summary>
	/// Custom List &amp; Label event arguments for <see cref="DesignerFunction.ParameterAutoComplete"/> event.
	/// </summary>
	public class ParameterAutoCompleteEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor of the <see cref="ParameterAutoCompleteEventArgs"/> class
		/// </summary>
		/// <param name="parameterIndex">The index of the parameter</param>
		public ParameterAutoCompleteEventArgs(int parameterIndex)
		{
			this.ParameterIndex = parameterIndex;
			// Values is backed by a StringCollection, so a non-string entry is refused when it is
			// added.
			this.Values = new StringCollection();
		}
		/// <summary>
		/// Index of the parameter
		/// </summary>
		public int ParameterIndex { get; set; }
		/// <summary>
		/// Collection of parameter values that are returned for the <see cref="DesignerFunction.ParameterAutoComplete"/> event
		/// </summary>
		public IList Values { get; private set; }
	}
}
