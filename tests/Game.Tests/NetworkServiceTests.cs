using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

// NetworkService as the scenes call it, against the server stand-in started here on a free loopback port.
public class NetworkServiceTests : IDisposable
{
	GameServer m_Server;

	public NetworkServiceTests()
	{
		EngineHost.Reset();
		m_Server = GameServer.Start(0);
		NetworkService.server = m_Server.url;
		NetworkService.Ready();
	}

	public void Dispose()
	{
		m_Server.Stop();
		EngineHost.Reset();
	}

	// runs frames until the condition holds (the HTTP replies arrive on their own threads).
	static void Until(Func<bool> condition)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition() && watch.Elapsed.TotalSeconds < 20)
		{
			EngineHost.Frame();
			Thread.Sleep(1);
		}
		Assert.True(condition());
	}

	static void Login()
	{
		NetworkService.APIEntry("amy");
		Until(() => NetworkService.done);
		var entry = NetworkService.GetParameter<NetworkService.ParamEntry>();
		NetworkService.APILogin(entry.userid, entry.password);
		Until(() => NetworkService.done);
	}

	[Fact]
	public void LoginKeepsTheSessionAndARefusedLoginStillFillsItsParam()
	{
		Login();
		Assert.True(NetworkService.connected);
		Assert.True(NetworkService.GetParameter<NetworkService.ParamLogin>().login);
		Assert.Equal(NetworkService.GetParameter<NetworkService.ParamEntry>().userid, NetworkService.Hint("ID"));
		Assert.NotEmpty(NetworkService.Hint("TOKEN"));

		// TitleScene reads ParamLogin.invalid in the failure callback.
		bool invalid = false;
		NetworkService.APILogin(NetworkService.Hint("ID"), "wrong", null,
			() => { invalid = NetworkService.GetParameter<NetworkService.ParamLogin>().invalid; });
		Until(() => NetworkService.done);
		Assert.False(NetworkService.connected);
		Assert.True(invalid);
	}

	[Fact]
	public void CoinBuyWithoutEnoughJewelsIsRefused()
	{
		Login();
		bool success = false, failed = false;
		NetworkService.APICoinBuy(3, () => success = true, () => failed = true);
		Until(() => NetworkService.done);
		Assert.False(success);
		Assert.True(failed);
		Assert.Equal(ServerTypes.Error.JewelEmpty, NetworkService.GetError());
		Assert.Equal(10, NetworkService.GetParameter<NetworkService.ParamCoinBuy>().jewel);
	}

	[Fact]
	public void ServerDownFailsAndRetrySendsTheRequestAgain()
	{
		int port = new Uri(m_Server.url).Port;
		m_Server.Stop();
		bool success = false, failed = false;
		NetworkService.APIRefresh(() => success = true, () => failed = true);
		Until(() => NetworkService.done);
		Assert.False(NetworkService.connected);
		Assert.True(failed);

		m_Server = GameServer.Start(port);
		NetworkService.Retry();
		Until(() => NetworkService.done);
		Assert.True(NetworkService.connected);
		Assert.True(success);
	}

	[Fact]
	public void RequestChainedInASuccessCallbackIsSent()
	{
		// PlayScene: the roulette's lot is asked for inside the roulette info's success callback.
		Login();
		NetworkService.ParamRouletteLot lot = null;
		NetworkService.APIRouletteInfo(ExtraMode.None, () =>
		{
			var info = NetworkService.GetParameter<NetworkService.ParamRouletteInfo>();
			NetworkService.APIRouletteLot(0, info.token, () => { lot = NetworkService.GetParameter<NetworkService.ParamRouletteLot>(); });
		});
		Until(() => lot != null);
		Assert.InRange(lot.stagerank, 1, 3);
		Assert.Equal(-1, lot.coinnum);
	}
}
