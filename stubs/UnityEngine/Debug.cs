// Stand-in for the Unity engine: Debug and its logger; messages go through Debug.logger.logHandler (the console by default).
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public interface ILogHandler
	{
		void LogFormat(LogType logType, Object context, string format, params object[] args);
		void LogException(Exception exception, Object context);
	}

	public interface ILogger : ILogHandler
	{
		ILogHandler logHandler { get; set; }
		bool logEnabled { get; set; }
		void Log(LogType logType, object message);
	}

	sealed class ConsoleLogHandler : ILogHandler
	{
		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			// With no arguments the format text is printed as given, so braces inside a message
			// need no escaping.
			string text = args == null || args.Length == 0 ? format : string.Format(format, args);
			Console.WriteLine(logType == LogType.Log ? text : logType + ": " + text);
		}

		/// <summary>
		/// The context object is ignored and text goes to standard output; Unity's default handler
		/// writes to the editor console or player log and can highlight the context object.
		/// </summary>
		public void LogException(Exception exception, Object context) => Console.WriteLine("Exception: " + exception);
	}

	sealed class EngineLogger : ILogger
	{
		public ILogHandler logHandler { get; set; } = new ConsoleLogHandler();
		public bool logEnabled { get; set; } = true;
		public void Log(LogType logType, object message) => LogFormat(logType, null, "{0}", message);
		public void LogFormat(LogType logType, Object context, string format, params object[] args)
		{
			if (logEnabled) logHandler?.LogFormat(logType, context, format, args);
		}
		public void LogException(Exception exception, Object context)
		{
			if (logEnabled) logHandler?.LogException(exception, context);
		}
	}

	public static class Debug
	{
		static readonly EngineLogger theLogger = new EngineLogger();
		public static ILogger logger => theLogger;

		static string Text(object message) => message == null ? "Null" : message.ToString();
		public static void Log(object message) => theLogger.LogFormat(LogType.Log, null, "{0}", Text(message));
		public static void Log(object message, Object context) => theLogger.LogFormat(LogType.Log, context, "{0}", Text(message));
		public static void LogWarning(object message) => theLogger.LogFormat(LogType.Warning, null, "{0}", Text(message));
		public static void LogWarning(object message, Object context) => theLogger.LogFormat(LogType.Warning, context, "{0}", Text(message));
		public static void LogError(object message) => theLogger.LogFormat(LogType.Error, null, "{0}", Text(message));
		public static void LogError(object message, Object context) => theLogger.LogFormat(LogType.Error, context, "{0}", Text(message));
		public static void LogException(Exception exception) => theLogger.LogException(exception, null);
		public static void LogException(Exception exception, Object context) => theLogger.LogException(exception, context);
	}
}
