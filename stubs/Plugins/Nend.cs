// Stand-in for the Nend ad plug-in's interstitial (NendUnityPlugin.AD / NendUnityPlugin.Common). No ad is
// shown: Show of a loaded spot raises AdShown (AD_SHOW_SUCCESS) and then AdClicked (CLOSE), as if the
// viewer closed it at once; a spot never loaded raises AdShown with AD_LOAD_INCOMPLETE.
using System;
using System.Collections.Generic;

namespace NendUnityPlugin.Common
{
	public enum NendAdInterstitialShowResult
	{
		AD_SHOW_SUCCESS,
		AD_LOAD_INCOMPLETE,
		AD_SHOW_ALREADY,
	}

	public enum NendAdInterstitialClickType
	{
		DOWNLOAD,
		CLOSE,
		INFORMATION,
	}

	public class NendAdInterstitialShowEventArgs : EventArgs
	{
		public NendAdInterstitialShowResult ShowResult { get; set; }
	}

	public class NendAdInterstitialClickEventArgs : EventArgs
	{
		public NendAdInterstitialClickType ClickType { get; set; }
	}
}

namespace NendUnityPlugin.AD
{
	using NendUnityPlugin.Common;

	public class NendAdInterstitial
	{
		private static NendAdInterstitial s_Instance;
		public static NendAdInterstitial Instance
		{
			get { return s_Instance ?? (s_Instance = new NendAdInterstitial()); }
		}

		private readonly HashSet<string> m_Spots = new HashSet<string>();

		public event EventHandler<NendAdInterstitialShowEventArgs> AdShown;
		public event EventHandler<NendAdInterstitialClickEventArgs> AdClicked;

		public void Load(string apiKey, string spotId)
		{
			m_Spots.Add(spotId);
		}

		public void Show(string spotId)
		{
			bool loaded = m_Spots.Contains(spotId);
			AdShown?.Invoke(this, new NendAdInterstitialShowEventArgs {
				ShowResult = loaded ? NendAdInterstitialShowResult.AD_SHOW_SUCCESS : NendAdInterstitialShowResult.AD_LOAD_INCOMPLETE });
			if (loaded)
			{
				AdClicked?.Invoke(this, new NendAdInterstitialClickEventArgs {
					ClickType = NendAdInterstitialClickType.CLOSE });
			}
		}

		/// <summary>For tests: a new instance with no spots and no handlers.</summary>
		public static void Reset()
		{
			s_Instance = null;
		}
	}
}
