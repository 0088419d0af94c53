// Stand-in for UnityEngine.Application: the running player on Android. The data and cache folders are set by
// the host (EngineHost.Configure); Quit ends the run (EngineHost.quit); OpenURL prints the URL.
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum SystemLanguage
	{
		English = 10,
		Japanese = 22,
	}

	public static class Application
	{
		internal static string s_DataPath = "";
		internal static string s_CachePath = "";

		public static bool isPlaying { get { return true; } }

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		// The game is written for a Japanese device.
		public static SystemLanguage systemLanguage { get { return SystemLanguage.Japanese; } }

		public static string persistentDataPath { get { return s_DataPath; } }

		public static string temporaryCachePath { get { return s_CachePath; } }

		public static int targetFrameRate { get; set; }

		public static void Quit()
		{
			EngineHost.quit = true;
		}

		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("OpenURL: " + url);
		}
	}
}
