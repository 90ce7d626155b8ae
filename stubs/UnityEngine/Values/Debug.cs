// Stand-in for UnityEngine.Debug: log messages go to the console (errors to standard error).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		static readonly object sLock = new object();

		public static void Log(object message) { Write(Console.Out, null, message); }
		/// <summary>
		/// The context object is ignored here; Unity uses it to link the message to that object in
		/// the Editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(Console.Out, null, message); }
		public static void LogWarning(object message) { Write(Console.Out, "Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write(Console.Out, "Warning: ", message); }
		public static void LogError(object message) { Write(Console.Error, "Error: ", message); }
		public static void LogError(object message, Object context) { Write(Console.Error, "Error: ", message); }
		public static void LogException(Exception exception) { Write(Console.Error, "Exception: ", exception); }

		static void Write(System.IO.TextWriter writer, string prefix, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			lock (sLock)
			{
				writer.WriteLine(prefix == null ? text : prefix + text);
			}
		}
	}
}
