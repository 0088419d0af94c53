// Stand-in for the Unity Ads plug-in (UnityEngine.Advertisements). No ad is shown: Show reports its
// result at once through the ShowOptions callback, Finished unless a test set Advertisement.nextResult
// (used once, then back to Finished).
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult
	{
		Failed,
		Skipped,
		Finished,
	}

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported { get { return true; } }
		private static bool s_Initialized;

		/// <summary>The result the next Show reports (tests set it).</summary>
		public static ShowResult nextResult = ShowResult.Finished;

		public static void Initialize(string gameId, bool testMode)
		{
			s_Initialized = true;
		}

		public static bool IsReady(string placementId)
		{
			return s_Initialized;
		}

		public static void Show(string placementId, ShowOptions showOptions)
		{
			var result = s_Initialized ? nextResult : ShowResult.Failed;
			nextResult = ShowResult.Finished;
			if (showOptions != null && showOptions.resultCallback != null)
			{
				showOptions.resultCallback(result);
			}
		}

		/// <summary>For tests: not initialized, next result Finished.</summary>
		public static void Reset()
		{
			s_Initialized = false;
			nextResult = ShowResult.Finished;
		}
	}
}
