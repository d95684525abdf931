using System;
using System.IO;

namespace evrilix.ListLabel24
{
	/// <summary>Copies project and result streams to files for the engine, which works on files, and back.</summary>
	internal static class StreamSerializationHelper
	{
		/// <summary>
		/// Writes the whole stream to a file. With <paramref name="newTempFile"/> the file is a new temp
		/// file named prefix + unique part + extension; otherwise it is <paramref name="prefixOrFile"/>
		/// with its extension replaced.
		/// </summary>
		internal static string StreamToFile(Stream stream, string prefixOrFile, string extension, bool newTempFile)
		{
			string file = newTempFile ? LlCore.LlGetTempFileName(prefixOrFile, extension, 0) : Path.ChangeExtension(prefixOrFile, extension);
			if (stream.CanSeek)
				stream.Position = 0;
			using (FileStream fileStream = File.Create(file))
				stream.CopyTo(fileStream);
			return file;
		}

		/// <summary>
		/// Replaces the stream's contents with the file's. With <paramref name="rewind"/> the stream is
		/// positioned at its start afterwards, ready to be read.
		/// </summary>
		internal static void FileToStream(string file, Stream stream, bool rewind)
		{
			if (stream.CanSeek)
			{
				stream.Position = 0;
				stream.SetLength(0);
			}
			using (FileStream fileStream = File.OpenRead(file))
				fileStream.CopyTo(stream);
			if (rewind && stream.CanSeek)
				stream.Position = 0;
		}
	}

	/// <summary>Kinds of files that belong to a project.</summary>
	public enum LlFileType
	{
		Project,
		PrinterSettings
	}

	/// <summary>The file extensions of the project types (without dot).</summary>
	public class FileExtensions
	{
		internal FileExtensions(LlCore core) { }

		public string GetFileExtension(LlProject projectType, LlFileType fileType)
		{
			switch (projectType & LlProject.ListProjectTypeMask)
			{
				case LlProject.Label:
					return fileType == LlFileType.Project ? "lbl" : "lbp";
				case LlProject.Card:
					return fileType == LlFileType.Project ? "crd" : "crp";
				default:
					return fileType == LlFileType.Project ? "lst" : "lsp";
			}
		}
	}

	/// <summary>How much of the data structure is passed to the engine before it asks for it.</summary>
	public enum DataBindingMode
	{
		Bound,
		DelayLoad,
		Complete
	}

	/// <summary>What DefineData passes for a row.</summary>
	[Flags]
	internal enum DataDefinitionModes
	{
		BaseIdentifiers = 1,
		ParentIdentifiers = 2,
		RowModeField = 4
	}

	/// <summary>Whether the rows of the DataMember table are passed as fields or as variables.</summary>
	public enum LlAutoMasterMode
	{
		AsFields,
		AsVariables
	}
}
