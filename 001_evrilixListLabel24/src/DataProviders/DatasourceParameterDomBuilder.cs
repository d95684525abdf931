/*
 * Turns datasource parameters into report parameters in a List & Label project DOM. The project
 * overload first rejects duplicate parameter names. With reuseExisting it keeps every report
 * parameter already in the project; otherwise it removes those whose name matches a datasource
 * parameter. It then adds a report parameter for each name not kept, through
 * CreateReportParameterForDatasourceParameter, which uses ValueToFormula to turn raw values into
 * formula text. The job overload opens the job's project, delegates and disposes the project
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace evrilix.ListLabel24.DataProviders
{
	/// <remarks/>
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DatasourceParameterDomBuilder
	{
		public void CreateReportParametersForDatasourceParameters(IEnumerable<DatasourceParameter> parameters, Dom.ProjectBase project, bool reuseExisting)
		{
			// Names are compared case-sensitively with List.Contains, so "Id" and "ID" count as
			// two distinct parameters.
			var uniqueParamNames = new List<string>();
			foreach (var p in parameters)
			{
				if (uniqueParamNames.Contains(p.Name))
				{
					throw new LL_BadDatabaseStructure_Exception("The data source parameter '" + p.Name + "' is not unique.");
				}
				uniqueParamNames.Add(p.Name);
			}

			var existingReportParams = new List<string>(project.ReportParameters.Count);
			var reportParametersToRemove = new List<Dom.ReportParameter>();
			foreach (Dom.ReportParameter rp in project.ReportParameters)
			{
				// we no longer need the variable's '@' prefix
				string paramName = rp.Identifier.Substring(1);

				if (uniqueParamNames.Contains(paramName))
				{
					// Can happen when called multiple times
					reportParametersToRemove.Add(rp);
				}

				// Only in reuse mode are existing names recorded, so the creation loop skips them;
				// otherwise the list stays empty and every datasource parameter gets a fresh
				// report parameter.
				if (reuseExisting)
				{
					existingReportParams.Add(paramName);
				}
			}

			if (!reuseExisting)
			{
				// Removal happens after the enumeration above, because removing inside the foreach
				// would change the collection being iterated.
				foreach (var rpToRemove in reportParametersToRemove)
				{
					project.ReportParameters.Remove(rpToRemove);
				}
			}

			foreach (var p in parameters)
			{
				if (!existingReportParams.Contains(p.Name))
				{
					CreateReportParameterForDatasourceParameter(project.ReportParameters, p);
					// Recording the name keeps the loop idempotent within one call, although
					// duplicates were already rejected.
					existingReportParams.Add(p.Name);
				}
			}
		}

		public void CreateReportParametersForDatasourceParameters(IEnumerable<DatasourceParameter> parameters, evrilix.ListLabel24.ListLabel llJob, bool reuseExisting)
		{
			// The project is disposed when the call returns, even if creating a parameter throws.
			using (var project = evrilix.ListLabel24.Dom.ProjectBase.GetProjectFromJob(llJob))
			{
				CreateReportParametersForDatasourceParameters(parameters, project, reuseExisting);
			}
		}

		/// <summary>
		/// Builds one report parameter: quoted name as prompt, default value as formula, text input
		/// control, and a value source chosen as fixed choices, then a database field, then free
		/// text.
		/// </summary>
		void CreateReportParameterForDatasourceParameter(Dom.CollectionReportParameters reportParameters, DatasourceParameter datasourceParameter)
		{
			string name = LlCore.LlUtilsIDFromOrgIDStatic(datasourceParameter.Name, 0);
			var reportParam = reportParameters.AddNew();
			reportParam.Identifier = "@" + name;
			// Prompt and AllowNull/AllowBlank are DOM formula strings, so the prompt is wrapped in
			// quotes and booleans are written as "True"/"False".
			reportParam.Prompt = "\"" + datasourceParameter.Name + "\"";
			reportParam.AllowNull = "False";
			reportParam.AllowBlank = "False";
			reportParam.DefaultValues.Data = ValueToFormula(datasourceParameter.DefaultValue, datasourceParameter.Format);
			reportParam.ControlType = Dom.LlDomControlType.Text;
			// bool.ToString yields "True" or "False", the same form as the literal flags above.
			reportParam.Visible = (!datasourceParameter.Hidden).ToString();

			switch (datasourceParameter.Format)
			{
				case DatasourceParameterType.Number:
					reportParam.Source.ContentsType = Dom.LlDomSourceContentsType.Numeric;
					break;
				default:
					reportParam.Source.ContentsType = Dom.LlDomSourceContentsType.Text;
					break;
			}

			// A non-empty Choices list wins over ChoicesField; the parser rejects both being set
			// at once.
			if (datasourceParameter.Choices != null && datasourceParameter.Choices.Count > 0)
			{
				reportParam.Source.SourceType = Dom.LlDomSourceType.Choice;
				reportParam.AllowMultipleValues = datasourceParameter.MultiSelect ? "True" : "False";
				foreach (string choice in datasourceParameter.Choices)
				{
					reportParam.Source.ManualItems.Add(ValueToFormula(choice, datasourceParameter.Format));
				}
			}
			else if (!string.IsNullOrEmpty(datasourceParameter.ChoicesField))
			{
				reportParam.Source.SourceType = Dom.LlDomSourceType.Database;
				reportParam.AllowMultipleValues = datasourceParameter.MultiSelect ? "True" : "False";
				// ChoicesField is "Table.Field" optionally with relation suffixes; the table id is
				// everything before the first dot (none for a field without a dot).
				reportParam.Source.TableId = datasourceParameter.ChoicesField.Substring(0, Math.Max(0, datasourceParameter.ChoicesField.IndexOf('.')));
				reportParam.Source.Field = datasourceParameter.ChoicesField;
			}
			else
			{
				reportParam.Source.SourceType = Dom.LlDomSourceType.Text;
			}
		}

		string ValueToFormula(string input, DatasourceParameterType type)
		{
			switch (type)
			{
				case DatasourceParameterType.Text:
					// Each quote closes the literal, appends a quote character and reopens it: a"b
					// becomes "a" + '"' + "b"; null gives "".
					return "\"" + (input ?? string.Empty).Replace("\"", "\" + '\"' + \"") + "\"";
				case DatasourceParameterType.Number:
					{
						// A missing value gives an empty formula, as a missing text gives an empty text.
						if (input == null)
							return string.Empty;
						double numbercheck;
						// Only invariant-culture numbers pass, so "1.5" is accepted and "1,5"
						// throws; the input is returned unchanged, not reformatted.
						if (!double.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out numbercheck))
							throw new ListLabelException("The value '" + input + "' for a data source parameter is not a number, but a numeric value is required by the parameter.");
						return input;
					}
			}

			// Reached for any format other than Text and Number.
			throw new NotImplementedException(string.Format("{0}() is not implemented for paramter format type '{1}'.", nameof(ValueToFormula), type));
		}
	}
}
