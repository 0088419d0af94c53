// Stand-in for UnityEngine.Debug: log lines on standard output (Log) and standard error (warnings, errors).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }

		public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }

		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }

		public static void LogException(Exception exception)
		{
			EngineHost.exceptions++;
			Console.Error.WriteLine("Exception: " + exception);
		}
	}
}
