/*
 * Parses strings containing "{{Name=Default|Option=Value...}}" expressions into datasource
 * parameters and a template that rebuilds the string from parameter values.
 * GetParametersAndBuildTemplate finds each expression, parses it with ParseParameter and chains
 * ConstantValue and SimpleParameterValue parts in a CompositeStringTemplate; a string with no
 * expression becomes a single ConstantValue. ParseParameter reads options with a second regex, has
 * ValidateBasicSyntax check that they cover the expression without gaps, applies known options and
 * lets ValidateParsedParameter check the result. Parameters and template are returned together in
 * a ParameterParserResult.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using evrilix.ListLabel24.DataProviders;

namespace evrilix.ListLabel24.DataProviders
{
	/// <summary>
	/// Parses the parameter definition syntax
	/// </summary>
	/// <remarks>
	/// OK: {{Param=Val}}
	/// OK: {{Param=}}
	/// N/A: {{PARAM=Val}}
	/// OK: {{Param=Val|MultiSelect=true|Choices=Val|Choices=}}
	///
	/// NEITHER_NOR: {{{Param=Val}}}
	/// </remarks>
	internal class ParameterParser
	{
		// Matches '{{...}}' (non-greedy)
		const string ParameterExpressionRegex = @"{{.+?}}";
		// Matches '{{Param1=Val1|' or 'Param=Val|' or 'Param=Val}}'
		// Values may contain the '|' character if it is escaped with a backslash.
		const string ParameterOptionRegex = @"(?<=^{{|\|)(\w+?)=(([^\|]|(?<=\\)\|)+)(\||}}$)";
		const string ChoicesSourceFieldRegex = @"^(\w+\.\w+)((@\w+\.\w+)+:\w+)?$";

		public char ChoicesSeparatorChar { get; set; } = ',';

		/// <summary>
		/// '.' does not match a newline, so an expression cannot span lines; being non-greedy,
		/// "{{A=1}}x{{B=2}}" yields two matches.
		/// </summary>
		readonly Regex _parameterExpressionMatcher = new Regex(ParameterExpressionRegex);
		readonly Regex _parameterOptionMatcher = new Regex(ParameterOptionRegex, RegexOptions.IgnoreCase); // Mainly for 'MultiSelect' spelling.

		public ParameterParserResult GetParametersAndBuildTemplate(string rawParametrizedString)
		{
			var resultParameters = new List<DatasourceParameter>();

			var matchesCollection = _parameterExpressionMatcher.Matches(rawParametrizedString);
			if (matchesCollection.Count == 0)
			{
				// No expression: the whole string is constant and the parameter list is empty,
				// which the binder treats as nothing to bind.
				var constantTemplate = new ConstantValue(rawParametrizedString);
				return new ParameterParserResult(constantTemplate, resultParameters);
			}

			// For smarter & faster string composition
			int processedUpto = 0;
			CompositeStringTemplate template = new CompositeStringTemplate()
			{
				RawStringTemplate = rawParametrizedString
			};
			foreach (Match match in matchesCollection)
			{
				// Add constant value?
				if (match.Index != processedUpto)
				{
					var constantTemplate = new ConstantValue(rawParametrizedString.Substring(processedUpto, match.Index - processedUpto));
					template.AddComponent(constantTemplate);
				}

				// Parse parameter definition
				DatasourceParameter param = ParseParameter(match.Value);
				// Parameters are listed in order of occurrence; a name used twice appears twice.
				resultParameters.Add(param);

				var paramTemplate = new SimpleParameterValue(param);
				template.AddComponent(paramTemplate);

				processedUpto = match.Index + match.Length;
			}

			// Add constant value?
			if (processedUpto < rawParametrizedString.Length)
			{
				var constantTemplate = new ConstantValue(rawParametrizedString.Substring(processedUpto));
				template.AddComponent(constantTemplate);
			}

			return new ParameterParserResult(template, resultParameters);
		}

		private DatasourceParameter ParseParameter(string paramExpression)
		{
			var param = new DatasourceParameter();

			var parameterOptions = _parameterOptionMatcher.Matches(paramExpression);
			if (parameterOptions == null || parameterOptions.Count == 0)
			{
				throw new LL_BadDatabaseStructure_Exception("The syntax of the data source parameter definition '" + paramExpression + "' is invalid. A name and a default value are required, e.g. {MyParameter=DefaultValue}.");
			}

			// Must run before options are read, so stray text between options is rejected instead
			// of skipped.
			ValidateBasicSyntax(paramExpression, parameterOptions);

			// The first option is always name and default; its name keeps the case written, while
			// later option names are compared in upper case.
			param.Name = parameterOptions[0].Groups[1].Value;
			param.DefaultValue = parameterOptions[0].Groups[2].Value;
			param.Format = DatasourceParameterType.Text;

			// Unknown option names are ignored, and a repeated option overwrites the earlier one.
			for (int i = 1; i < parameterOptions.Count; i++)
			{
				var parameterOption = parameterOptions[i];
				string optionName = parameterOption.Groups[1].Value;
				// An escaped pipe keeps its backslash here: "a\|b" stays "a\|b".
				string optionValue = parameterOption.Groups[2].Value;

				switch (optionName.ToUpperInvariant())
				{
					case "MULTISELECT":
					{
						bool multiSelect;
						if (bool.TryParse(optionValue, out multiSelect))
						{
							param.MultiSelect = multiSelect;
						}
						else
						{
							throw new LL_BadDatabaseStructure_Exception("The value '" + optionValue + "' for the 'MultiSelect' option of the data source parameter '" + param.Name + "' is invalid. Expected: true/false.");
						}
						break;
					}
					case "CHOICES":
					{
						// Empty and blank entries are dropped after trimming: "A, B,,C " gives A,
						// B, C. Only separators and spaces give an empty non-null list, which the
						// default-value check later rejects.
						var choices = optionValue.Split(new[] { ChoicesSeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
						param.Choices = choices.Select(c => c.Trim()).Where(c => !string.IsNullOrEmpty(c)).ToList();
						break;
					}
					case "FORMAT":
					{
						// Only "Number", in any case, changes the format; any other value leaves
						// Text.
						switch (optionValue.ToUpperInvariant())
						{
							case "NUMBER":
								param.Format = DatasourceParameterType.Number;
								break;
						}
						break;
					}
					case "CHOICESFIELD":
					{
						if (Regex.IsMatch(optionValue, ChoicesSourceFieldRegex, RegexOptions.ExplicitCapture | RegexOptions.CultureInvariant))
							param.ChoicesField = optionValue;
						else
							throw new LL_BadDatabaseStructure_Exception("The value '" + optionValue + "' for the ChoicesField option of the data source parameter '" + param.Name + "' is invalid. A valid [1:1] identifier was expected.");

						break;
					}
					case "HIDDEN":
					{
						bool hidden;
						if (bool.TryParse(optionValue, out hidden))
							param.Hidden = hidden;
						else
							throw new LL_BadDatabaseStructure_Exception("The value '" + optionValue + "' for the 'Hidden' option of the data source parameter '" + param.Name + "' is invalid. Expected: true/false.");
						break;
					}
				}
			}

			ValidateParsedParameter(param, paramExpression);

			return param;
		}
	
		private static void ValidateBasicSyntax(string paramExpression, MatchCollection parameterOptions)
		{
			// Each option match must start where the previous one ended, beginning right after
			// "{{". In "{{P=1|x|F=2}}" the first option ends at 6 but the next starts at 8, so
			// "x|" is reported.
			int processedUpTo = "{{".Length;
			string unexpected = null;
			int unexpectedPos = -1;

			for (int i = 0; i < parameterOptions.Count; i++)
			{
				var parameterOption = parameterOptions[i];

				if (parameterOption.Index != processedUpTo)
				{
					// unexpected old syntax
					unexpectedPos = processedUpTo;
					unexpected = paramExpression.Substring(unexpectedPos, parameterOption.Index - unexpectedPos);
					break;
				}

				processedUpTo = parameterOption.Index + parameterOption.Length;
			}

			if (unexpectedPos == -1)
			{
				// check ending '}}'
				if (processedUpTo != paramExpression.Length)
				{
					unexpectedPos = processedUpTo - 1;
					unexpected = paramExpression.Substring(unexpectedPos, paramExpression.Length - unexpectedPos - "}}".Length);
				}
			}

			if (unexpectedPos != -1)
			{
				throw new LL_BadDatabaseStructure_Exception($"The data source parameter contains the unexpected option '{unexpected}' at position {processedUpTo} of '{paramExpression}'.");
			}
		}

		private void ValidateParsedParameter(DatasourceParameter param, string paramExpression)
		{
			if (string.IsNullOrEmpty(param.Name))
			{
				throw new LL_BadDatabaseStructure_Exception("A name for the data source parameter is missing in '" + paramExpression + "'.");
			}

			if (string.IsNullOrEmpty(param.DefaultValue))
			{
				throw new LL_BadDatabaseStructure_Exception("A default value for the data source parameter is missing in '" + paramExpression + "'.");
			}

			if (param.MultiSelect && (param.Choices == null || param.Choices.Count == 0))
			{
				throw new LL_BadDatabaseStructure_Exception("The MultiSelect=True option of the data source parameter '" + param.Name + "' is invalid because no values have been specified for the 'Choices' option.");
			}

			// The default must equal one of the trimmed choices exactly, case included.
			if ((param.Choices != null) && !param.Choices.Contains(param.DefaultValue))
			{
				throw new LL_BadDatabaseStructure_Exception("The data source parameter '" + param.Name + "' has a default value which is not part of its choices list.");
			}

			if (param.Format == DatasourceParameterType.Number)
			{
				// The lambda always throws, so validation stops at the first non-numeric value.
				Action<string> throwException = memberName =>
					{
						throw new LL_BadDatabaseStructure_Exception(memberName + " of the data source parameter '" + param.Name + "' is not numeric, but the format of that parameter is set to 'Number'.");
					};

				double numbercheck;
				if (!double.TryParse(param.DefaultValue, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out numbercheck))
				{
					throwException("The default value '" + param.DefaultValue + "'");
				}

				if (param.Choices != null)
				{
					foreach (string choice in param.Choices)
					{
						if (!double.TryParse(choice, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out numbercheck))
						{
							throwException("The value '" + choice + "' in the choices");
						}
					}
				}
			}

			// Choices and ChoicesField are mutually exclusive because the DOM builder supports
			// only one source per parameter.
			if (param.Choices != null && !string.IsNullOrEmpty(param.ChoicesField))
			{
				throw new LL_BadDatabaseStructure_Exception("The data source parameter '" + param.Name + "' is invalid because the options 'Choices' and 'ChoicesField' must not be used at the same time.");
			}
		}

		/// <summary>
		/// Simple template whose 'Evaluate' method inserts the current value of the parameter
		/// </summary>
		private class SimpleParameterValue : IStringTemplate
		{
			public SimpleParameterValue(DatasourceParameter parameter)
			{
				ParameterName = parameter.Name;
				DefaultValue = parameter.DefaultValue;
			}

			public string ParameterName { get; }

			public string DefaultValue { get; set; }

			public bool IsOptional { get; set; }

			/// <summary>
			/// A missing, null or empty value falls back to DefaultValue; IsOptional only matters
			/// when there is no default. {"P": ""} gives the default, {"P": 0} gives "0".
			/// </summary>
			public string Evaluate(IDictionary<string, object> paramValues)
			{
				object value = null;
				if (paramValues != null)
					paramValues.TryGetValue(ParameterName, out value);

				if (string.IsNullOrEmpty((value == null ? null : value.ToString())))
				{
					if (DefaultValue != null)
						return DefaultValue;

					if (IsOptional == true)
						return string.Empty;

					throw new ListLabelException("Could not resolve non-optional parameter '" + ParameterName + "'.");
				}
				else
					return (value == null ? string.Empty : value.ToString());
			}
		}

		private class ConstantValue : IStringTemplate
		{
			public ConstantValue(string value)
			{
				Value = value;
			}

			public string Value { get; }

			public string Evaluate(IDictionary<string, object> paramValues)
			{
				return Value;
			}
		}

		// Composites simpler templates to allow 'result' formats such as 'xxx{{Parameter1=Default1}}yyy{{Parameter2=Default2}}zzz'
		private class CompositeStringTemplate : IStringTemplate
		{
			readonly List<IStringTemplate> _components = new List<IStringTemplate>();

			public string RawStringTemplate { get; set; }

			public void AddComponent(IStringTemplate component)
			{
				_components.Add(component);
			}

			/// <summary>
			/// Concatenates the parts in the order added, which is their order in the raw string.
			/// </summary>
			public string Evaluate(IDictionary<string, object> paramValues)
			{
				var stringBuilder = new StringBuilder();
				for (int i = 0; i < _components.Count; i++)
				{
					stringBuilder.Append(_components[i].Evaluate(paramValues));
				}
				return stringBuilder.ToString();
			}

			public override string ToString()
			{
				// The binder's debugger display shows this template, so it reads as the original
				// raw string.
				return RawStringTemplate ?? base.ToString();
			}
		}
	}

	internal class ParameterParserResult
	{
		public IStringTemplate StringTemplate { get; }

		public List<DatasourceParameter> Parameters { get; }

		/// <summary>
		/// The list is passed on as is, so callers get the same mutable list the parser filled.
		/// </summary>
		public ParameterParserResult(IStringTemplate stringTemplate, List<DatasourceParameter> parameters)
		{
			StringTemplate = stringTemplate;
			Parameters = parameters;
		}
	}
}
