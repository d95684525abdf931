using System;
using System.Collections.Generic;
using System.IO;

namespace evrilix.ListLabel24
{
	/// <summary>Export formats.</summary>
	public enum LlExportTarget
	{
		ExportPrinter,
		ExportMeta,
		ExportPdf14,
		ExportPdfExtended,
		ExportPdfExtended2,
		ExportFpdf,
		ExportHtml4,
		ExportXml,
		ExportRtf,
		ExportRtfTextOnly,
		ExportTxt,
		ExportTxtCsv,
		ExportCsv,
		ExportWmf,
		ExportTiff,
		ExportGrid,
		ExportGdi,
		ExportWordMl,
		ExportDocx,
		ExportExcelXml,
		ExportXlsx,
		ExportPost,
		ExportPclWithMetaOutput,
		Xls,
		Xlsx
	}

	/// <summary>Keys of <see cref="ListLabelExportOptions"/> that have a name of their own.</summary>
	public enum LlExportOption
	{
		ExportTarget,
		ExportPath,
		ExportFile
	}

	/// <summary>Converts export formats to the engine's target names and file extensions.</summary>
	public static class ExportEnumHelper
	{
		private static readonly Dictionary<LlExportTarget, string[]> _targets = new Dictionary<LlExportTarget, string[]>
		{
			// target name, file extension
			{ LlExportTarget.ExportPrinter, new[] { "PRN", "prn" } },
			{ LlExportTarget.ExportMeta, new[] { "PRV", "ll" } },
			{ LlExportTarget.ExportPdf14, new[] { "PDF", "pdf" } },
			{ LlExportTarget.ExportPdfExtended, new[] { "PDF_EXT", "pdf" } },
			{ LlExportTarget.ExportPdfExtended2, new[] { "PDF_EXT2", "pdf" } },
			{ LlExportTarget.ExportFpdf, new[] { "FPDF", "pdf" } },
			{ LlExportTarget.ExportHtml4, new[] { "HTML", "htm" } },
			{ LlExportTarget.ExportXml, new[] { "XML", "xml" } },
			{ LlExportTarget.ExportRtf, new[] { "RTF", "rtf" } },
			{ LlExportTarget.ExportRtfTextOnly, new[] { "RTF_TEXT", "rtf" } },
			{ LlExportTarget.ExportTxt, new[] { "TXT", "txt" } },
			{ LlExportTarget.ExportTxtCsv, new[] { "TXT_CSV", "csv" } },
			{ LlExportTarget.ExportCsv, new[] { "CSV", "csv" } },
			{ LlExportTarget.ExportWmf, new[] { "WMF", "wmf" } },
			{ LlExportTarget.ExportTiff, new[] { "TIFF", "tif" } },
			{ LlExportTarget.ExportGrid, new[] { "GRID", "grid" } },
			{ LlExportTarget.ExportGdi, new[] { "GDI", "emf" } },
			{ LlExportTarget.ExportWordMl, new[] { "WORDML", "xml" } },
			{ LlExportTarget.ExportDocx, new[] { "DOCX", "docx" } },
			{ LlExportTarget.ExportExcelXml, new[] { "XML_EXCEL", "xml" } },
			{ LlExportTarget.ExportXlsx, new[] { "XLSX", "xlsx" } },
			{ LlExportTarget.ExportPost, new[] { "POST", "ps" } },
			{ LlExportTarget.ExportPclWithMetaOutput, new[] { "PCL", "pcl" } },
			{ LlExportTarget.Xls, new[] { "XLS", "xls" } },
			{ LlExportTarget.Xlsx, new[] { "XLSX", "xlsx" } },
		};

		/// <summary>The engine's name of the export format, e.g. "PDF".</summary>
		public static string GetString(LlExportTarget target) => _targets[target][0];

		/// <summary>The file extension with its dot, e.g. ".pdf".</summary>
		public static string GetExtensionFromExportTarget(LlExportTarget target) => "." + _targets[target][1];

		/// <summary>The format for a target name or a file extension (with or without dot, any case).</summary>
		public static LlExportTarget GetTargetFromString(string nameOrExtension)
		{
			string key = (nameOrExtension ?? string.Empty).TrimStart('.');
			foreach (var pair in _targets)
			{
				if (string.Equals(pair.Value[0], key, StringComparison.OrdinalIgnoreCase))
					return pair.Key;
			}
			foreach (var pair in _targets)
			{
				if (string.Equals(pair.Value[1], key, StringComparison.OrdinalIgnoreCase))
					return pair.Key;
			}
			throw new ArgumentException("Unknown export format: " + nameOrExtension, "nameOrExtension");
		}

		internal static string GetString(LlExportOption option)
		{
			switch (option)
			{
				case LlExportOption.ExportTarget: return "Export.Target";
				case LlExportOption.ExportPath: return "Export.Path";
				default: return "Export.File";
			}
		}
	}

	/// <summary>
	/// The export parameters ("Export.Target", "Export.Path", "Export.File", ...) passed to the engine when
	/// a print job exports.
	/// </summary>
	public class ListLabelExportOptions
	{
		private readonly Dictionary<string, string> _options = new Dictionary<string, string>();

		public ListLabelExportOptions() { }

		internal ListLabelExportOptions(ListLabel parent) { }

		public int Count => _options.Count;

		public ICollection<string> Keys => _options.Keys;

		public string this[string key]
		{
			get => _options.TryGetValue(key, out string value) ? value : null;
			set => _options[key] = value;
		}

		public string this[LlExportOption option]
		{
			get => this[ExportEnumHelper.GetString(option)];
			set => this[ExportEnumHelper.GetString(option)] = value;
		}

		public void Add(LlExportOption option, string value) => this[option] = value;

		public bool Contains(string key) => _options.ContainsKey(key);

		public bool Contains(LlExportOption option) => Contains(ExportEnumHelper.GetString(option));
	}

	/// <summary>
	/// Describes an export job for <see cref="ListLabel.Export"/>: the format, the result file (or
	/// stream) and the project to print.
	/// </summary>
	public class ExportConfiguration
	{
		public ExportConfiguration(LlExportTarget exportTarget, string path, string projectFile)
		{
			ExportTarget = exportTarget;
			Path = path;
			ProjectFile = projectFile;
		}

		public ExportConfiguration(LlExportTarget exportTarget, Stream exportStream, Stream projectFileStream)
		{
			ExportTarget = exportTarget;
			ExportStream = exportStream;
			ProjectFileStream = projectFileStream;
		}

		public LlExportTarget ExportTarget { get; set; }

		/// <summary>The result file; null lets <see cref="ListLabel.Export"/> pick a temp file.</summary>
		public string Path { get; set; }

		/// <summary>When set, the result is copied into this stream and the file at Path is deleted.</summary>
		public Stream ExportStream { get; set; }

		public string ProjectFile { get; set; }

		public Stream ProjectFileStream { get; set; }

		public Stream PrinterSettingsStream { get; set; }

		public LlProject ProjectType { get; set; } = LlProject.Unknown;

		public LlBoxType BoxType { get; set; } = LlBoxType.None;

		public bool ShowResult { get; set; }

		public ListLabelExportOptions ExportOptions { get; } = new ListLabelExportOptions();
	}
}
