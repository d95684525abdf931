using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Text;

namespace evrilix.ListLabel24
{
	/// <summary>What the engine does after the report parameters were collected.</summary>
	public enum ReportParametersCollectedReturnType
	{
		/// <summary>Go on with the values as they are.</summary>
		Default = 0,
		/// <summary>The handler changed parameters through the DOM; the engine reads them again.</summary>
		CheckConsistency = 1
	}

	/// <summary>One report parameter and the values selected for it.</summary>
	public class ReportParameterSelection
	{
		internal ReportParameterSelection(string name, IList<string> selection)
		{
			Name = name;
			Selection = new ReadOnlyCollection<string>(selection);
		}

		/// <summary>The parameter's name, starting with '&amp;'.</summary>
		public string Name { get; }

		/// <summary>The selected values in their text form (see LlCore.GetVariantFromProfContents).</summary>
		public ReadOnlyCollection<string> Selection { get; }
	}

	/// <summary>
	/// The report parameters of a print job, read from the engine's parameter stream: UTF-8 text, one
	/// parameter per line, the name and its selected values separated by tabs (a tab, line break or
	/// backslash inside a value is written as \t, \n or \\).
	/// </summary>
	public class ReportParametersCollectedEventArgs : EventArgs
	{
		internal ReportParametersCollectedEventArgs(LlNtfyReportparametersCollected data, ListLabel parent)
		{
			var parameters = new List<ReportParameterSelection>();
			foreach (string line in ReadStream(data.streamRPContents).Split('\n'))
			{
				if (line.Length == 0)
					continue;
				string[] parts = line.Split('\t');
				var values = new List<string>();
				for (int i = 1; i < parts.Length; i++)
					values.Add(Unescape(parts[i]));
				parameters.Add(new ReportParameterSelection(Unescape(parts[0]), values));
			}
			ReportParameters = parameters.AsReadOnly();
		}

		public ReadOnlyCollection<ReportParameterSelection> ReportParameters { get; }

		public ReportParametersCollectedReturnType ReturnType { get; set; }

		private static string ReadStream(IntPtr stream)
		{
			int length = 0;
			while (Marshal.ReadByte(stream, length) != 0)
				length++;
			byte[] bytes = new byte[length];
			Marshal.Copy(stream, bytes, 0, length);
			return Encoding.UTF8.GetString(bytes);
		}

		private static string Unescape(string text)
		{
			var result = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '\\' && i + 1 < text.Length)
				{
					char next = text[++i];
					result.Append(next == 't' ? '\t' : next == 'n' ? '\n' : next);
				}
				else
				{
					result.Append(text[i]);
				}
			}
			return result.ToString();
		}
	}
}
