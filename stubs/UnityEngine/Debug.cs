// Stand-in of the Unity engine: Debug (one line to standard output or error, and Application.logMessageReceived).
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Assert = 1,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Write(LogType.Log, message);
		}

		/// <summary>
		/// The context object is ignored in this stub; in the Unity editor it is the object
		/// selected when the console entry is clicked.
		/// </summary>
		public static void Log(object message, Object context)
		{
			Write(LogType.Log, message);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, message);
		}

		public static void LogWarning(object message, Object context)
		{
			Write(LogType.Warning, message);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, message);
		}

		public static void LogError(object message, Object context)
		{
			Write(LogType.Error, message);
		}

		/// <summary>Pauses the editor; a player goes on.</summary>
		public static void Break()
		{
		}

		internal static void LogExceptionInternal(Exception exception, Object context)
		{
			string condition = exception.GetType().FullName + ": " + exception.Message;
			Console.Error.WriteLine("Exception: " + exception);
			Application.RaiseLog(condition, exception.StackTrace ?? string.Empty, LogType.Exception);
		}

		private static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			switch (type)
			{
				case LogType.Log:
					Console.Out.WriteLine(text);
					break;
				case LogType.Warning:
					Console.Error.WriteLine("Warning: " + text);
					break;
				default:
					Console.Error.WriteLine("Error: " + text);
					break;
			}
			Application.RaiseLog(text, string.Empty, type);
		}
	}
}
