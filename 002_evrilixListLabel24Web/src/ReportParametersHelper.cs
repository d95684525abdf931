/*
 * Validates and converts report parameter input that arrives as one delimited string, and supplies
 * per-language date patterns. SetReportParameters splits the string into guid and value pairs,
 * finds each guid among the known parameters, applies the empty and null rules, converts the value
 * with ConvertInputToObject and stores it in the user's parameter dictionary; each failure becomes
 * a ReportParameterError with a full and a short text. GetSingleErrorsString joins those errors
 * into one string. GetDatePattern gives .NET format strings and GetLanguagei18n the matching
 * client pattern with a language code.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace evrilix.ListLabel24.Web
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[Browsable(false)]
	public static class ReportParametersHelper
	{
		/// <summary>
		/// Returns the comma-joined guids of parameters whose ParentGuid equals guid, e.g. children
		/// B and C of A give "B,C"; no children give an empty string.
		/// </summary>
		internal static string GetReportParameterDependencies(string guid, List<ReportParameterWithData> reportParameters)
		{
			var result = reportParameters.Where(p => p.ParentGuid == guid).Select(p => p.Guid).ToArray();
			return String.Join(",", result);
		}


		public class ReportParameterError
		{
			public string ReportParamGuid { get; set; }

			public string ShortErrorText { get; set; }

			public string FullErrorText { get; set; }
		}

		/// <summary>
		/// Pairs are separated by "{-}" and guid from value by "{:}", e.g. "g1{:}5{-}g2{:}abc".
		/// </summary>
		public static List<ReportParameterError> SetReportParameters(string reportParamsToSet, ConcurrentDictionary<string, string> userReportParameters, List<ReportParameterWithData> reportParameters, IReportParameterRenderer renderer)
		{
			var errors = new List<ReportParameterError>();
			if (!string.IsNullOrWhiteSpace(reportParamsToSet))
			{
				string[] reportParamsToSetArr = reportParamsToSet.Split(new string[] { "{-}" }, StringSplitOptions.None);

				// Cleared only when input is non-blank, so a blank call keeps earlier values;
				// otherwise the dictionary holds only what this call submits.
				userReportParameters.Clear();

				foreach (string rp in reportParamsToSetArr)
				{
					string[] rpInfo = rp.Split(new string[] { "{:}" }, StringSplitOptions.None);
					string currentRPID = rpInfo[0];
					var currentRPValue = rpInfo[1];

					var p = reportParameters.Where(r => r.Guid == currentRPID).First();

					string errorString = null;
					if (p.MultipleChoice)
					{
						// Multiple choice values are not converted; an empty one fails unless the
						// parameter allows empty or null (as in ConvertInputToObject).
						if (string.IsNullOrEmpty(currentRPValue) && (!p.MayBeEmpty && !p.MayBeNull))
						{
							errorString = renderer.StringMayNotBeNull;
						}
					}
					else if (!currentRPValue.StartsWith("var://"))
					{
						try
						{
							// Non-string types treat "" as null and fail unless MayBeNull; strings
							// fail on "" unless MayBeEmpty. A null conversion result is stored as
							// the parameter's NullKey, any other result in the form
							// LlCore.GetProfContentsFromVariant returns.
							if (p.SourceType != ReportParameterSourceType.String && !p.MayBeNull && currentRPValue == String.Empty)
							{
								errorString = renderer.StringMayNotBeNull;
							}
							else if (p.SourceType == ReportParameterSourceType.String && currentRPValue == String.Empty && !p.MayBeEmpty)
							{
								errorString = renderer.StringMayNotBeEmpty;
							}
							else
							{
								var r = ConvertInputToObject(currentRPValue, p, renderer);

								if (r == null)
									currentRPValue = p.NullKey;
								else
									currentRPValue = LlCore.GetProfContentsFromVariant(r);
							}
						}
						catch (FormatException)
						{
							// Parse failures for numbers, dates or booleans become a format error;
							// the value is still stored as typed.
							errorString = renderer.StringFormatError;
						}
					}

					if (errorString != null)
					{
						// A literal backslash-t becomes a tab separating full from short text.
						// With one part, e.g. "Value for '%s' is empty", the full text puts Label
						// (or Name when Label is blank) in place of %s and the short text drops
						// "'%s'", giving "Value for  is empty"; with two parts the first gives the
						// full text and the second the short text.
						errorString = errorString.Replace(@"\t", "\t");
						var errorStringBoth = errorString.Split('\t');
						string fullErrorString;
						string shortErrorString;
						if (errorStringBoth.Length == 1)
						{
							fullErrorString = errorString.Replace("%s", string.IsNullOrWhiteSpace(p.Label) ? p.Name : p.Label);
							shortErrorString = errorString.Replace("'%s'", string.Empty);
						}
						else
						{
							fullErrorString = errorStringBoth[0].Replace("%s", string.IsNullOrWhiteSpace(p.Label) ? p.Name : p.Label);
							shortErrorString = errorStringBoth[1];
						}

						var error = new ReportParameterError
						{
							ReportParamGuid = p.Guid,
							FullErrorText = fullErrorString,
							ShortErrorText = shortErrorString
						};
						errors.Add(error);
					}

					// Stored even when an error was recorded, so every submitted guid ends up in
					// the dictionary.
					userReportParameters[currentRPID] = currentRPValue;
				}
			}

			return errors;
		}

		/// <summary>
		/// Empty input yields null if MayBeNull, else "" if MayBeEmpty, checked in that order.
		/// Otherwise numbers parse with renderer.Culture, dates exactly under the invariant culture
		/// with DatePattern, or DatePattern directly followed by TimePattern for a DateTimePicker,
		/// and booleans as "true" or "false" in any case; other types return the input.
		/// </summary>
		public static object ConvertInputToObject(string input, ReportParameterWithData targetParameter, IReportParameterRenderer renderer)
		{
			if (input == String.Empty && targetParameter.MayBeNull)
			{
				return null;
			}
			else if (input == String.Empty && targetParameter.MayBeEmpty)
			{
				return String.Empty;
			}

			switch (targetParameter.SourceType)
			{
				case ReportParameterSourceType.Number:
					return Convert.ToDouble(input, renderer.Culture);
				case ReportParameterSourceType.DateTime:
					if (targetParameter.ControlType == ReportParameterControlType.DateTimePicker)
						return DateTime.ParseExact(input, renderer.DatePattern + renderer.TimePattern, CultureInfo.InvariantCulture);
					else
						return DateTime.ParseExact(input, renderer.DatePattern, CultureInfo.InvariantCulture);
				case ReportParameterSourceType.Boolean:
					return Convert.ToBoolean(input);
				default:
					return input;
			}
		}

		/// <summary>
		/// Any language not listed falls back to M/d/yyyy; GetLanguagei18n gives the same layouts
		/// in uppercase tokens, e.g. dd.MM.yyyy here and DD.MM.YYYY there.
		/// </summary>
		public static string GetDatePattern(LlLanguage language)
		{
			switch (language)
			{
				case LlLanguage.GERMAN:
					return "dd.MM.yyyy";
				case LlLanguage.SWISS_GERMAN:
					return "yyyy/M/d";
				case LlLanguage.DUTCH:
					return "d-M-yyyy";
				case LlLanguage.FRENCH:
					return "dd/MM/yyyy";
				case LlLanguage.ITALIAN:
					return "dd/MM/yyyy";
				case LlLanguage.JAPANESE:
					return "yyyy/MM/dd";
				case LlLanguage.POLISH:
					return "yyyy-MM-dd";
				case LlLanguage.PORTUGUESE:
					return "dd-MM-yyyy";
				case LlLanguage.RUSSIAN:
					return "dd.MM.yyyy";
				case LlLanguage.SPANISH:
					return "dd/MM/yyyy";
				default:
					return "M/d/yyyy";
			}
		}

		public static KeyValuePair<string, string> GetLanguagei18n(LlLanguage language)
		{
			switch (language)
			{
				case LlLanguage.GERMAN:
					return new KeyValuePair<string, string>("de", "DD.MM.YYYY");
				case LlLanguage.SWISS_GERMAN:
					return new KeyValuePair<string, string>("ch", "YYYY/M/D");
				case LlLanguage.DUTCH:
					return new KeyValuePair<string, string>("nl", "D-M-YYYY");
				case LlLanguage.FRENCH:
					return new KeyValuePair<string, string>("fr", "DD/MM/YYYY");
				case LlLanguage.ITALIAN:
					return new KeyValuePair<string, string>("it", "DD/MM/YYYY");
				case LlLanguage.JAPANESE:
					return new KeyValuePair<string, string>("ja", "YYYY/MM/DD");
				case LlLanguage.POLISH:
					return new KeyValuePair<string, string>("pl", "YYYY-MM-DD");
				case LlLanguage.PORTUGUESE:
					return new KeyValuePair<string, string>("pt", "DD-MM-YYYY");
				case LlLanguage.RUSSIAN:
					return new KeyValuePair<string, string>("ru", "DD.MM.YYYY");
				case LlLanguage.SPANISH:
					return new KeyValuePair<string, string>("es", "DD/MM/YYYY");
				default:
					return new KeyValuePair<string, string>("en", "M/D/YYYY");
			}
		}

		/// <summary>
		/// Joins guid=shortText pairs with "%0a", a percent-encoded line feed, e.g.
		/// "g1=Empty%0ag2=Invalid"; an empty list gives an empty string.
		/// </summary>
		public static string GetSingleErrorsString(List<ReportParameterError> errors)
		{
			var result = errors.Select(d => string.Format(@"{0}={1}", d.ReportParamGuid, d.ShortErrorText));
			return String.Join("%0a", result);
		}
	}
}
