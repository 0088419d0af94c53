using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The Play scene's roulette as the game enters it (PlayScene.ChangeSync: APIRouletteInfo), with the server stand-in.
public class RouletteTests
{
	// A flick (a finger drawn across the wheel above its centre, clockwise) spins it (APIRouletteLot); once it stops,
	// Enter starts the stage of the face it stopped on when the cover is shown.
	static GameScene.Argument SpinAndEnter(ButtonSprite2D enter)
	{
		for (int i = 0; i <= 8; i++)
		{
			EngineHost.Touch(140 + 100 * i, 1160, true);
			EngineHost.Frame();
		}
		EngineHost.Touch(940, 1160, false);
		PartsHost.Until(() => !enter.disable);
		Assert.Equal("delivered", Player.Send("PlayScene", "OnClickButtons", "PlayScene/m_Enter"));
		EngineHost.Frames(2);
		EngineHost.Send("TransisionController", "OnAnimeShown", null);
		PartsHost.Until(() => GameScene.IsActive());
		return (GameScene.Argument)SceneService.argument["Game"];
	}

	// The roulette's info, then a spin's draw (as the Play scene sends them): the face the wheel stops on.
	static NetworkService.ParamRouletteLot Lot()
	{
		NetworkService.APIRouletteInfo(ExtraMode.None);
		PartsHost.Until(() => NetworkService.done);
		NetworkService.APIRouletteLot(0, NetworkService.GetParameter<NetworkService.ParamRouletteInfo>().token);
		PartsHost.Until(() => NetworkService.done);
		return NetworkService.GetParameter<NetworkService.ParamRouletteLot>();
	}

	[Fact]
	public void TheRoulettePicksTheStageTheServerDrew()
	{
		using (new PartsHost("Test"))
		{
			PartsHost.Login();
			bool entered = false;
			PlayScene.ChangeSync(ExtraMode.None, () => { entered = true; PlayScene.Change(); }, null);
			PartsHost.Until(() => entered);
			// the info's prize first, closed
			PartsHost.Until(() => PopupController.visible);
			Assert.True(EngineHost.Send("PopupController/m_PopupItemRouletteRefresh", "OnClickClose", null));
			ButtonSprite2D enter = EngineHost.Find("PlayScene/m_Enter").GetComponent<ButtonSprite2D>();
			PartsHost.Until(() => enter.disable);

			// Enter is refused before the wheel has turned
			Assert.Equal("refused, m_Enter is disabled", Player.Send("PlayScene", "OnClickButtons", "PlayScene/m_Enter"));

			// APIRouletteLot drew the face the wheel stops on
			var game = SpinAndEnter(enter);
			var lot = NetworkService.GetParameter<NetworkService.ParamRouletteLot>();
			var info = NetworkService.GetParameter<NetworkService.ParamRouletteInfo>();
			Assert.Equal(lot.stagenumber, game.stage);
			Assert.Equal(lot.stagerank, info.stagerank[game.room - 1]);
			Assert.Equal(lot.stagenumber, info.stagenumber[game.room - 1]);
		}
	}

	// A round lost on a face of a stage1 room (rank 3) after its crowns were taken, the other faces cleared: the wheel
	// stops on that face again and its stage places the crowns taken as plain drops.
	[Fact]
	public void TheCrownsTakenOnAFaceComeBackAsPlainDrops()
	{
		using (new PartsHost("Test"))
		{
			PartsHost.Login();
			GameScore score = new GameScore();
			score.Clear();
			GameScore crowns = new GameScore();
			crowns.Clear();
			for (int i = 0; i < crowns.crowns.Length; i++) crowns.crowns[i] = 1;
			int kept = -1, cleared = 0;
			for (int i = 0; i < 100 && cleared < 11; i++)
			{
				var lot = Lot();
				if (kept < 0 && lot.stagerank == 3) kept = lot.stagenumber;
				bool lost = lot.stagerank == 3 && lot.stagenumber == kept;
				if (lost) NetworkService.APIPuzzleGameover(crowns); else { NetworkService.APIPuzzleResult(score); cleared++; }
				PartsHost.Until(() => NetworkService.done);
			}
			bool entered = false;
			PlayScene.ChangeSync(ExtraMode.None, () => { entered = true; PlayScene.Change(); }, null);
			PartsHost.Until(() => entered);
			EngineHost.Frames(60);
			var game = SpinAndEnter(EngineHost.Find("PlayScene/m_Enter").GetComponent<ButtonSprite2D>());
			Assert.Equal(kept, game.stage);
			Assert.Equal(0x3ffu, game.tiara);
			EngineHost.Frames(60);
			EngineHost.Send("TransisionController", "OnAnimeHidden", null);
			PartsHost.Until(() => PopupController.visible);
			Assert.True(EngineHost.Send("PopupController/m_PopupItemPriItem", "OnClickButtons", "PopupController/m_PopupItemPriItem/m_Buttons0"));
			PartsHost.Until(() => !GameScene.instance.puzzle.launcher.disable);
			var drops = GameScene.instance.puzzle.hexes.gameObject.GetComponentsInChildren<DropBehaviour>().Select(d => d.identity).ToList();
			Assert.Contains((int)DropBehaviour.Identity.Item1, drops);
			Assert.DoesNotContain(drops, d => d >= (int)DropBehaviour.Identity.Crown && d <= (int)DropBehaviour.Identity.Crowns);
		}
	}

	// A new day (the server's day here lasts a second): the roulette's info brings the date popup, its button logs in
	// again (MyroomScene.ChangeAsyncRelogin) and Myroom shows the day's first login with the news.
	[Fact]
	public void ANewDayBringsTheDatePopupThenMyroomsLoginPopups()
	{
		using (PartsHost host = new PartsHost("Test"))
		{
			host.server.day = 1;
			PartsHost.Login();
			// the entry saved, as the title's entry saves it
			var entry = NetworkService.GetParameter<NetworkService.ParamEntry>();
			GlobalInstance.user.id = entry.userid;
			GlobalInstance.user.pass = entry.password;
			Thread.Sleep(1000);
			PlayScene.ChangeSync(ExtraMode.None, () => PlayScene.Change(), null);
			PopupItem date = PartsHost.Popup<PopupItem>("m_PopupItemDate");
			PartsHost.Until(() => date.gameObject.activeSelf);
			PartsHost.Press(date, 0);
			PartsHost.Until(() => TransisionController.visible);
			EngineHost.Send("TransisionController", "OnAnimeShown", null);
			PartsHost.Until(() => MyroomScene.IsActive() && PartsHost.Popup<PopupItem>("m_PopupItemInfomation").gameObject.activeSelf);
		}
	}

	// Every face cleared: after the last round the roulette's info says complete, and Play, entered as after a round,
	// shows the completion's popup with its bonus.
	[Fact]
	public void ClearingEveryFaceCompletesTheRoulette()
	{
		using (new PartsHost("Test"))
		{
			PartsHost.Login();
			// twelve rounds cleared, each on the face the roulette drew, as the Play and Game scenes send them
			GameScore score = new GameScore();
			score.Clear();
			for (int i = 0; i < 12; i++)
			{
				Lot();
				NetworkService.APIPuzzleResult(score);
				PartsHost.Until(() => NetworkService.done);
			}
			GameResult result = new GameResult();
			result.Set(0, NetworkService.GetParameter<NetworkService.ParamPuzzleResult>());
			PlayScene.ChangeSync(ExtraMode.None, () => PlayScene.Change(1, ExtraMode.None, result), null);
			PartsHost.Until(() => PartsHost.Popup<PopupItem>("m_PopupItemRouletteComplete").gameObject.activeSelf);
			var info = NetworkService.GetParameter<NetworkService.ParamRouletteInfo>();
			Assert.True(info.complete);
			Assert.Equal(info.compbonushave[0], GlobalInstance.currency.jewel);
		}
	}
}
