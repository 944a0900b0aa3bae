// Stand-in for Unity's UnityEngine.Debug and LogType (engine not available here).
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		public static void Log(object message) => Write(Text(message), LogType.Log, "");
		public static void LogWarning(object message) => Write(Text(message), LogType.Warning, "Warning: ");
		public static void LogError(object message) => Write(Text(message), LogType.Error, "Error: ");

		public static void LogException(Exception exception)
		{
			string condition = exception.GetType().Name + ": " + exception.Message;
			Console.Out.WriteLine("Exception: " + condition + Environment.NewLine + exception.StackTrace);
			Application.RaiseLog(condition, exception.StackTrace ?? "", LogType.Exception);
		}

		private static string Text(object message) => message == null ? "Null" : message.ToString();

		/// <summary>
		/// Unity logs to its own console; here messages go to standard output, with warnings and
		/// errors prefixed.
		/// </summary>
		private static void Write(string condition, LogType type, string prefix)
		{
			Console.Out.WriteLine(prefix + condition);
			Application.RaiseLog(condition, new System.Diagnostics.StackTrace(2, false).ToString(), type);
		}
	}
}
