using System;
using evrilix.ListLabel24.DataProviders;

namespace evrilix.ListLabel24
{
	/// <summary>
	/// Event arguments of <see cref="ListLabel.AutoDefineField"/> and <see cref="ListLabel.AutoDefineVariable"/>:
	/// a field or variable of the data source is about to be defined. The handler may change it or
	/// suppress it.
	/// </summary>
	public class AutoDefineElementEventArgs : EventArgs
	{
		public AutoDefineElementEventArgs(string name, object value, LlFieldType fieldType)
		{
			Name = name;
			Value = value;
			FieldType = fieldType;
		}

		/// <summary>Name of the element, "Table.Column"</summary>
		public string Name { get; set; }

		/// <summary>Value of the element</summary>
		public object Value { get; set; }

		/// <summary>Type the element is defined with</summary>
		public LlFieldType FieldType { get; set; }

		/// <summary>True to leave the element undefined</summary>
		public bool Suppress { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.AutoDefineTable"/>, <see cref="ListLabel.AutoDefineTableRelation"/>
	/// and <see cref="ListLabel.AutoDefineTableSortOrder"/>: a table, relation or sort order is about to be
	/// passed to the engine.
	/// </summary>
	public class AutoDefineDataItemEventArgs : EventArgs
	{
		public AutoDefineDataItemEventArgs(string tableName, string name)
		{
			TableName = tableName;
			Name = name;
		}

		/// <summary>The table the item belongs to; empty for a relation</summary>
		public string TableName { get; private set; }

		/// <summary>Name of the table, relation or sort order</summary>
		public string Name { get; private set; }

		/// <summary>True to leave the item out</summary>
		public bool Suppress { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.AutoDefineNewLine"/>: a table line is about to be printed.
	/// </summary>
	public class AutoDefineNewLineEventArgs : EventArgs
	{
		public AutoDefineNewLineEventArgs(bool isDesignMode)
		{
			IsDesignMode = isDesignMode;
		}

		/// <summary>True while the data structure is defined, before any record is printed</summary>
		public bool IsDesignMode { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.AutoDefineNewPage"/>: a page is about to be printed.
	/// </summary>
	public class AutoDefineNewPageEventArgs : EventArgs
	{
		public AutoDefineNewPageEventArgs(bool isDesignMode)
		{
			IsDesignMode = isDesignMode;
		}

		/// <summary>True while the data structure is defined, before any page is printed</summary>
		public bool IsDesignMode { get; private set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.DefineDatastructure"/>: the handler may define the whole
	/// data structure itself and set <see cref="Handled"/>.
	/// </summary>
	public class DefineDatastructureEventArgs : EventArgs
	{
		public DefineDatastructureEventArgs(LlCore core, IDataProvider dataSource, bool forDesigner)
		{
			Core = core;
			DataSource = dataSource;
			ForDesigner = forDesigner;
		}

		/// <summary>The job to define the structure on</summary>
		public LlCore Core { get; private set; }

		/// <summary>The data provider of the job</summary>
		public IDataProvider DataSource { get; private set; }

		/// <summary>True when the structure is for the designer, false when it is for printing</summary>
		public bool ForDesigner { get; private set; }

		/// <summary>True when the handler has defined the structure; nothing is defined automatically then</summary>
		public bool Handled { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.DefineVariables"/> and <see cref="ListLabel.DefineFields"/>
	/// when printing or designing without a data source.
	/// </summary>
	public class DefineElementsEventArgs : EventArgs
	{
		public DefineElementsEventArgs(object userData, bool isDesignMode, int progressPercent, bool isLastRecord, bool resetProjectState)
		{
			UserData = userData;
			IsDesignMode = isDesignMode;
			ProgressPercent = progressPercent;
			IsLastRecord = isLastRecord;
			ResetProjectState = resetProjectState;
		}

		/// <summary>The object passed to Print or Design</summary>
		public object UserData { get; private set; }

		/// <summary>True when the elements are defined for the designer or the structure, not for a record</summary>
		public bool IsDesignMode { get; private set; }

		/// <summary>Progress in percent, shown in the progress box; set by the handler</summary>
		public int ProgressPercent { get; set; }

		/// <summary>Set by the handler with the last record</summary>
		public bool IsLastRecord { get; set; }

		/// <summary>Set by the handler to reset the project (new page, counters) before the next record</summary>
		public bool ResetProjectState { get; set; }
	}

	/// <summary>
	/// Event arguments of <see cref="ListLabel.NotifyProgress"/>.
	/// </summary>
	public class NotifyProgressEventArgs : EventArgs
	{
		/// <param name="text">Text of the progress box.</param>
		/// <param name="percentage">Progress in percent.</param>
		/// <param name="eventType">What the progress is about.</param>
		public NotifyProgressEventArgs(ref string text, int percentage, NotifyProgressEventType eventType)
		{
			Text = text;
			Percentage = percentage;
			EventType = eventType;
		}

		/// <summary>Text of the progress box</summary>
		public string Text { get; private set; }

		/// <summary>Progress in percent</summary>
		public int Percentage { get; private set; }

		/// <summary>What the progress is about</summary>
		public NotifyProgressEventType EventType { get; private set; }
	}
}
