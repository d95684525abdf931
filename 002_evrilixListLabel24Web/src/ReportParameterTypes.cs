using System.Globalization;

namespace evrilix.ListLabel24.Web
{
	/// <summary>The value type of a report parameter.</summary>
	public enum ReportParameterSourceType
	{
		String,
		Number,
		DateTime,
		Boolean
	}

	/// <summary>The input control the viewer shows for a report parameter.</summary>
	public enum ReportParameterControlType
	{
		Default,
		DateTimePicker
	}

	/// <summary>A report parameter of the shown report, with the rules for its input.</summary>
	public class ReportParameterWithData
	{
		public string Guid { get; set; }
		/// <summary>The parameter this one depends on, or null.</summary>
		public string ParentGuid { get; set; }
		public string Name { get; set; }
		public string Label { get; set; }
		public ReportParameterSourceType SourceType { get; set; }
		public ReportParameterControlType ControlType { get; set; }
		public bool MultipleChoice { get; set; }
		public bool MayBeEmpty { get; set; }
		public bool MayBeNull { get; set; }
		/// <summary>The value stored for a null input.</summary>
		public string NullKey { get; set; }
	}

	/// <summary>The messages and formats the page uses for report parameter input.</summary>
	public interface IReportParameterRenderer
	{
		string StringMayNotBeNull { get; }
		string StringMayNotBeEmpty { get; }
		string StringFormatError { get; }
		CultureInfo Culture { get; }
		string DatePattern { get; }
		string TimePattern { get; }
	}
}
