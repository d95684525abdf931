using System;
using System.Globalization;

namespace evrilix.ListLabel24
{
	/// <summary>Areas a log message belongs to.</summary>
	public enum LogCategory
	{
		Net,
		DataProvider,
		Http,
		RepositoryDesigner,
		WebDesignerAccess,
		Webdesigner
	}

	/// <summary>Severity of a log message.</summary>
	public enum LogLevels
	{
		Debug,
		Info,
		Warn,
		Error
	}

	/// <summary>
	/// Receives the component's log messages. The format and arguments follow string.Format.
	/// </summary>
	public interface ILlLogger
	{
		void Debug(LogCategory category, string format, params object[] args);
		void Info(LogCategory category, string format, params object[] args);
		void Warn(LogCategory category, string format, params object[] args);
		void Error(LogCategory category, string format, params object[] args);
		bool WantOutput(LogLevels level, LogCategory category);
	}

	/// <summary>
	/// Loggers the component uses when the application supplies none.
	/// </summary>
	public static class LoggingHelper
	{
		/// <summary>Discards every message.</summary>
		public static ILlLogger DummyLogger { get; } = new NullLogger();

		/// <summary>Writes every message to the engine's debug output.</summary>
		public static ILlLogger LlCoreDebugOutputLogger { get; } = new DebugOutputLogger();

		/// <summary>
		/// Logs an exception with its inner exceptions; without a logger it goes to the engine's debug output.
		/// </summary>
		public static void LogExceptionDetails(Exception exception, ILlLogger logger)
		{
			logger = logger ?? LlCoreDebugOutputLogger;
			for (Exception e = exception; e != null; e = e.InnerException)
				logger.Error(LogCategory.Net, "{0}: {1}\n{2}", e.GetType().FullName, e.Message, e.StackTrace);
		}

		private sealed class NullLogger : ILlLogger
		{
			public void Debug(LogCategory category, string format, params object[] args) { }
			public void Info(LogCategory category, string format, params object[] args) { }
			public void Warn(LogCategory category, string format, params object[] args) { }
			public void Error(LogCategory category, string format, params object[] args) { }
			public bool WantOutput(LogLevels level, LogCategory category) { return false; }
		}

		/// <summary>
		/// Passes messages to the engine's debug output, which reaches the debug sinks and the log file.
		/// </summary>
		internal class DebugOutputLogger : ILlLogger
		{
			public void Debug(LogCategory category, string format, params object[] args) { Write(LogLevels.Debug, category, format, args); }
			public void Info(LogCategory category, string format, params object[] args) { Write(LogLevels.Info, category, format, args); }
			public void Warn(LogCategory category, string format, params object[] args) { Write(LogLevels.Warn, category, format, args); }
			public void Error(LogCategory category, string format, params object[] args) { Write(LogLevels.Error, category, format, args); }
			public virtual bool WantOutput(LogLevels level, LogCategory category) { return true; }

			private void Write(LogLevels level, LogCategory category, string format, object[] args)
			{
				if (!WantOutput(level, category))
					return;
				string text = args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
				NativeMethods.LlDebugOutput((int)level, string.Format("[{0}] {1}: {2}", category, level, text));
			}
		}

		/// <summary>
		/// The logger of a ListLabel instance without an application logger: it writes to the engine's debug
		/// output while the instance's debug output is enabled.
		/// </summary>
		internal sealed class LlCoreDebugSink2LoggerAdapter : DebugOutputLogger
		{
			private readonly ListLabel _parent;

			public LlCoreDebugSink2LoggerAdapter(ListLabel parent)
			{
				_parent = parent;
			}

			public override bool WantOutput(LogLevels level, LogCategory category)
			{
				return (_parent.Debug & LlDebug.Enabled) != 0;
			}
		}
	}
}
