using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using NendUnityPlugin.AD;
using NendUnityPlugin.Common;

public static class AdsService
{
    static UnityAction _reward;
    static UnityAction _finish;

    public static bool trace { get; set; }
    public static bool movie { get; private set; }
    public static bool interstitial { get; private set; }

    #region Public Functions

    public static void Ready()
    {
#if UNITY_ANDROID
        movie = false;
        interstitial = false;
        if (!Advertisement.isSupported)
        {
            Debug.Log("UnityAds not supported...");
        }
        else
        {
            movie = true;
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", trace);
            SingletonBehaviour<Control>.instance.StartCoroutine(_LateReady());
        }
#elif UNITY_IOS
		movie = false;
		interstitial = false;
#endif
    }

    static IEnumerator _LateReady()
    {
        yield return new WaitForEndOfFrame();
        interstitial = true;
        NendAdInterstitial.Instance.Load("YOUR_NEND_API_KEY_1", "YOUR_NEND_SPOT_ID_1");
		NendAdInterstitial.Instance.Load("YOUR_NEND_API_KEY_2", "YOUR_NEND_SPOT_ID_2");
		NendAdInterstitial.Instance.Load("YOUR_NEND_API_KEY_3", "YOUR_NEND_SPOT_ID_3");
		NendAdInterstitial.Instance.AdShown += _HandleInterstitialShown;
        NendAdInterstitial.Instance.AdClicked += _HandleInterstitialClicked;
    }

    public static bool MovieReady()
    {
        if (movie) { return Advertisement.IsReady("rewardedVideo"); }
        return false;
    }

    public static void MovieShow(UnityAction reward)
    {
        if (MovieReady())
        {
            _reward = reward;
            var ops = new ShowOptions();
            ops.resultCallback = result =>
            {
                var reply = _reward;
                _reward = null;

                switch (result)
                {
                    case ShowResult.Finished: reply.SafeInvoke(); break;
                    case ShowResult.Skipped: break;
                    case ShowResult.Failed: break;
                }
            };
            Advertisement.Show("rewardedVideo", ops);
        }
    }

    public static bool InterstitialReady()
    {
        if (interstitial) { return true; }
        return false;
    }

    public static void InterstitialShow(AdsSituation situation, UnityAction finish)
    {
        if (InterstitialReady())
        {
            _finish = finish;
            switch (situation)
            {
                case AdsSituation.EndOfResult: NendAdInterstitial.Instance.Show("YOUR_NEND_SPOT_ID_1"); break;
				case AdsSituation.BackFromMaid: NendAdInterstitial.Instance.Show("YOUR_NEND_SPOT_ID_2"); break;
				case AdsSituation.BackFromGacha: NendAdInterstitial.Instance.Show("YOUR_NEND_SPOT_ID_3"); break;
			}
        }
        else
        {
            finish.SafeInvoke();
        }
    }

    #endregion // Public Functions

    #region Private Functions

    static void _HandleInterstitialShown(object sender, NendAdInterstitialShowEventArgs args)
    {
        if (args.ShowResult != NendAdInterstitialShowResult.AD_SHOW_SUCCESS &&
            args.ShowResult != NendAdInterstitialShowResult.AD_SHOW_ALREADY)
        {
            var reply = _finish;
            _finish = null;
            reply.SafeInvoke();
        }
    }

    static void _HandleInterstitialClicked(object sender, NendAdInterstitialClickEventArgs args)
    {
        if (args.ClickType == NendAdInterstitialClickType.CLOSE ||
            args.ClickType == NendAdInterstitialClickType.DOWNLOAD ||
            args.ClickType == NendAdInterstitialClickType.INFORMATION)
        {
            var reply = _finish;
            _finish = null;
            reply.SafeInvoke();
        }
    }

    #endregion // Private Functions
}
