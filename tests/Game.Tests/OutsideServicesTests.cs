using System;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// Purchases, push, ads and audio through their services as the game calls them, after Control's boot
// (which runs every service's Ready) against the server stand-in started here.
public class OutsideServicesTests : IDisposable
{
	GameServer m_Server;

	public OutsideServicesTests()
	{
		InAppPurchase.Testing.Reset();
		PushNotify.Reset();
		Advertisement.Reset();
		NendUnityPlugin.AD.NendAdInterstitial.Reset();
		m_Server = GameServer.Start(0);
		// The game started as the player starts it, with no scene of its own beside the boot object.
		Player.Host("Boot", Path.Combine(Path.GetTempPath(), "game-tests-outside-" + Guid.NewGuid().ToString("N")), m_Server.url);
		EngineHost.Frames(2);
	}

	public void Dispose()
	{
		m_Server.Stop();
		EngineHost.Reset();
	}

	[Fact]
	public void APurchaseEndsUnpaidUnlessTheTestPaysAndAPaidOneIsReportedSavedAndConsumed()
	{
		PartsHost.Login();
		Assert.True(PurchaseService.isSupport);
		Assert.NotEmpty(PurchaseService.sku);
		var jewels = GlobalInstance.currency.jewel;

		PurchaseService.Purchase(PurchaseService.sku[0]);
		Assert.Equal(IAPStatus.CANCELED, PurchaseService.PurchaseStatus());
		Assert.Null(PurchaseService.Receipt());
		Assert.Equal(jewels, GlobalInstance.currency.jewel);

		// PopupItemJemBuy: a paid receipt goes to the server, the jewels are saved, then it is consumed.
		InAppPurchase.Testing.PayNextPurchase();
		PurchaseService.Purchase(PurchaseService.sku[0]);
		Assert.Equal(IAPStatus.SUCCESSED, PurchaseService.PurchaseStatus());
		var receipt = PurchaseService.Receipt();
		Assert.NotNull(receipt);
		bool reported = false;
		NetworkService.APIInAppPurchase(receipt, () =>
		{
			SaveService.Utility.Save(NetworkService.GetParameter<NetworkService.ParamInAppPurchase>());
			PurchaseService.Consume(receipt);
			reported = true;
		});
		PartsHost.Until(() => NetworkService.done);
		Assert.True(reported);
		Assert.Equal(IAPStatus.SUCCESSED, PurchaseService.ConsumeStatus());
		Assert.Null(PurchaseService.Receipt());
		Assert.True(GlobalInstance.currency.jewel > jewels);
		var saved = GlobalInstance.currency.jewel;
		GlobalInstance.currency.jewel = 0;
		SaveService.Load(SaveType.Currency);
		Assert.Equal(saved, GlobalInstance.currency.jewel);
	}

	[Fact]
	public void PushRegistersWithTheServerThenUnregisters()
	{
		// The boot's push start registers once the session is there.
		PartsHost.Login();
		PartsHost.Until(() => GlobalInstance.user.pushstatus == 2);
		Assert.NotEmpty(GlobalInstance.user.pushtoken);
		Assert.True(PushService.IsRegisted());
		EngineHost.Frames(5); // the start's run ends (a Regist during it is dropped)

		bool finished = false;
		PushService.Regist(false, () => finished = true);
		PartsHost.Until(() => finished);
		Assert.Equal(3, GlobalInstance.user.pushstatus);
		Assert.Empty(GlobalInstance.user.pushtoken);

		finished = false;
		PushService.Regist(true, () => finished = true);
		PartsHost.Until(() => finished);
		Assert.Equal(2, GlobalInstance.user.pushstatus);
		Assert.NotEmpty(GlobalInstance.user.pushtoken);
	}

	[Fact]
	public void AMovieGrantsItsRewardWhenFinishedAndNotWhenSkipped()
	{
		EngineHost.Frames(2);
		Assert.True(AdsService.MovieReady());
		int rewards = 0;
		AdsService.MovieShow(() => rewards++);
		Assert.Equal(1, rewards);

		Advertisement.nextResult = ShowResult.Skipped;
		AdsService.MovieShow(() => rewards++);
		Assert.Equal(1, rewards);

		// An interstitial shows nothing and hands on to finish.
		bool finished = false;
		AdsService.InterstitialShow(AdsSituation.EndOfResult, () => finished = true);
		Assert.True(finished);
	}

	[Fact]
	public void MusicVolumeFollowsTheOption()
	{
		var source = EngineHost.Find("Control/Audio/BgmTitle").GetComponent<AudioSource>();
		GlobalInstance.option.bgm = 0;
		Assert.True(AudioService.Play(AudioLabel.BgmTitle, AudioPlay.IsStopped));
		Assert.True(AudioService.IsPlaying(AudioLabel.BgmTitle));
		Assert.Equal(0f, source.volume);

		GlobalInstance.option.bgm = 1;
		AudioService.Play(AudioLabel.BgmTitle, AudioPlay.IsStopped);
		Assert.Equal(1f, source.volume);
		// Sound effects follow their own option.
		GlobalInstance.option.se = 0;
		AudioService.Play(AudioLabel.SeAgree);
		Assert.Equal(0f, EngineHost.Find("Control/Audio/SeAgree").GetComponent<AudioSource>().volume);
	}
}
