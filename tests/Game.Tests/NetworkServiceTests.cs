/*
 * Each test runs NetworkService against its own GameServer, reached through the url the
 * constructor hands to NetworkService before Ready. Requests are answered on other threads, so
 * every test pumps frames with PartsHost.Until until NetworkService.done or its own flag holds.
 * Dispose stops the server and resets the engine for the next test.
 */
using System;
using UnityEngine;
using Xunit;

// NetworkService as the scenes call it, against the server stand-in started here on a free loopback port.
public class NetworkServiceTests : IDisposable
{
	GameServer m_Server;

	public NetworkServiceTests()
	{
		EngineHost.Reset();
		// Port 0 lets the system pick a free port; the chosen one is carried in m_Server.url.
		m_Server = GameServer.Start(0);
		NetworkService.server = m_Server.url;
		NetworkService.Ready();
	}

	public void Dispose()
	{
		m_Server.Stop();
		EngineHost.Reset();
	}

	[Fact]
	public void LoginKeepsTheSessionAndARefusedLoginStillFillsItsParam()
	{
		PartsHost.Login();
		Assert.True(NetworkService.GetParameter<NetworkService.ParamLogin>().login);
		Assert.Equal(NetworkService.GetParameter<NetworkService.ParamEntry>().userid, NetworkService.Hint("ID"));
		Assert.NotEmpty(NetworkService.Hint("TOKEN"));

		// TitleScene reads ParamLogin.invalid in the failure callback.
		bool invalid = false;
		// A wrong password makes the server refuse the login, so only the failure callback runs.
		NetworkService.APILogin(NetworkService.Hint("ID"), "wrong", null,
			() => { invalid = NetworkService.GetParameter<NetworkService.ParamLogin>().invalid; });
		PartsHost.Until(() => NetworkService.done);
		Assert.False(NetworkService.connected);
		Assert.True(invalid);
	}

	[Fact]
	public void CoinBuyWithoutEnoughJewelsIsRefused()
	{
		PartsHost.Login();
		bool success = false, failed = false;
		NetworkService.APICoinBuy(3, () => success = true, () => failed = true);
		PartsHost.Until(() => NetworkService.done);
		Assert.False(success);
		Assert.True(failed);
		Assert.Equal(ServerTypes.Error.JewelEmpty, NetworkService.GetError());
		// The refused buy still fills ParamCoinBuy; 10 is the jewel count this test expects for a
		// fresh account.
		Assert.Equal(10, NetworkService.GetParameter<NetworkService.ParamCoinBuy>().jewel);
	}

	[Fact]
	public void ServerDownFailsAndRetrySendsTheRequestAgain()
	{
		// The port is kept so the restarted server answers at the same url that NetworkService
		// still holds.
		int port = new Uri(m_Server.url).Port;
		m_Server.Stop();
		bool success = false, failed = false;
		NetworkService.APIRefresh(() => success = true, () => failed = true);
		PartsHost.Until(() => NetworkService.done);
		Assert.False(NetworkService.connected);
		Assert.True(failed);

		m_Server = GameServer.Start(port);
		// Retry sends the failed request again, so APIRefresh's own success callback sets success.
		NetworkService.Retry();
		PartsHost.Until(() => NetworkService.done);
		Assert.True(NetworkService.connected);
		Assert.True(success);
	}

	[Fact]
	public void RequestChainedInASuccessCallbackIsSent()
	{
		// PlayScene: the roulette's lot is asked for inside the roulette info's success callback.
		PartsHost.Login();
		NetworkService.ParamRouletteLot lot = null;
		NetworkService.APIRouletteInfo(ExtraMode.None, () =>
		{
			var info = NetworkService.GetParameter<NetworkService.ParamRouletteInfo>();
			NetworkService.APIRouletteLot(0, info.token, () => { lot = NetworkService.GetParameter<NetworkService.ParamRouletteLot>(); });
		});
		// This waits on lot rather than done, because the second request starts only inside the
		// first one's callback.
		PartsHost.Until(() => lot != null);
		Assert.InRange(lot.stagerank, 1, 3);
		Assert.Equal(-1, lot.coinnum);
	}
}
