using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The Game scene as GameScene.Change loads it, and its board (PuzzleHexes) as GamePuzzle joins it.
public class PuzzleTests
{
	// Loads "Game" for the room as the roulette's Enter does, with the player's scene data.
	static GamePuzzle LoadGame(int room, int stage, ExtraMode extra = ExtraMode.None, bool declined = false)
	{
		GameScene.Change(room, 1, stage, 0, extra, extra != ExtraMode.None && !declined);
		EngineHost.Frame();
		return GameScene.instance.puzzle;
	}

	// A logged-in round played up to the first shot: the item popup's start button, then the start label.
	static GamePuzzle Play(int room, int stage, ExtraMode extra = ExtraMode.None, bool declined = false)
	{
		PartsHost.Login();
		GamePuzzle puzzle = LoadGame(room, stage, extra, declined);
		PartsHost.Until(() => PopupController.visible);
		Assert.True(EngineHost.Send("PopupController/m_PopupItemPriItem", "OnClickButtons", "PopupController/m_PopupItemPriItem/m_Buttons0"));
		PartsHost.Until(() => !puzzle.launcher.disable);
		return puzzle;
	}

	// After a round: each popup in turn shown and closed, then the transition's clip shown into the Play scene.
	static void BackToPlay(params string[] popups)
	{
		foreach (string popup in popups)
		{
			PartsHost.Until(() => PartsHost.Popup<PopupItem>(popup).gameObject.activeSelf);
			Assert.True(EngineHost.Send("PopupController/" + popup, "OnClickClose", null));
		}
		PartsHost.Until(() => TransisionController.visible);
		EngineHost.Send("TransisionController", "OnAnimeShown", null);
		PartsHost.Until(() => PlayScene.IsActive());
	}

	// The board's cells: the drops shown and the empty cells next to them.
	static List<DropBehaviour> Cells(PuzzleHexes hexes)
	{
		var shown = hexes.gameObject.GetComponentsInChildren<DropBehaviour>().Where(d => d.name.Contains(":") && !d.name.StartsWith("change")).ToList();
		return shown.Concat(shown.SelectMany(d => d.hex.node)).Where(d => d != null).Distinct().ToList();
	}

	// The empty cells touching two drops of one colour that touch each other.
	static List<DropBehaviour> Targets(List<DropBehaviour> cells)
	{
		return cells.Where(c => c.identity == 0 && Colour(c) != 0).ToList();
	}

	static int Colour(DropBehaviour cell)
	{
		DropBehaviour neighbour = cell.hex.node.FirstOrDefault(n => n != null && n.identity >= (int)DropBehaviour.Identity.Blue && n.identity <= (int)DropBehaviour.Identity.Color
			&& n.hex.node.Any(m => m != null && m != cell && m.identity == n.identity));
		return neighbour == null ? 0 : neighbour.identity;
	}

	// A shot of that colour at the empty cell's place.
	static DropBehaviour Shot(GamePuzzle puzzle, DropBehaviour cell, int identity)
	{
		DropBehaviour shot = Object.Instantiate(puzzle.drop).GetComponent<DropBehaviour>();
		shot.SetIdentity(identity);
		shot.transform.position = cell.transform.position;
		return shot;
	}

	[Fact]
	public void TheRoomGivesTheKeyColourAndTheDifficulty()
	{
		using (new PartsHost("Test"))
		{
			LoadGame(5, 1);
			Assert.Equal(2, GameScene.instance.keycolor);
			Assert.Equal(2, GameScene.instance.difficulty);
			LoadGame(3, 1);
			Assert.Equal(1, GameScene.instance.keycolor);
			Assert.Equal(0, GameScene.instance.difficulty);
		}
	}

	[Fact]
	public void AShotMatchingThreeErasesThemAndAShotThatDoesNotMatchStays()
	{
		using (new PartsHost("Test"))
		{
			GamePuzzle puzzle = LoadGame(5, 2);
			PuzzleHexes hexes = puzzle.hexes;
			hexes.Load();
			List<DropBehaviour> cells = Cells(hexes);
			Assert.Contains(cells, c => c.identity != 0);

			DropBehaviour target = Targets(cells).First();
			int colour = Colour(target);
			int before = cells.Count(c => c.identity != 0);

			DropCast[] matched, falled;
			Assert.True(hexes.Launched(Shot(puzzle, target, colour), out matched, out falled));
			Assert.NotNull(matched);
			Assert.True(matched.Length >= 3);
			Assert.Equal(0, target.identity);
			int erased = matched.Length + (falled == null ? 0 : falled.Length);
			Assert.Equal(before + 1 - erased, Cells(hexes).Count(c => c.identity != 0));

			// a colour none of its neighbours has stays where it lands
			DropBehaviour lone = Cells(hexes).First(c => c.identity == 0 && c.hex.node.Any(n => n != null && n.identity != 0)
				&& c.hex.node.All(n => n == null || n.identity != (int)DropBehaviour.Identity.White));
			Assert.True(hexes.Launched(Shot(puzzle, lone, (int)DropBehaviour.Identity.White), out matched, out falled));
			Assert.Null(matched);
			Assert.Equal((int)DropBehaviour.Identity.White, lone.identity);

			// a match that cuts drops off from the rest drops them too: the board is reloaded until a target does
			for (int i = 0; falled == null && i < 20; i++)
			{
				hexes.Load();
				List<DropBehaviour> targets = Targets(Cells(hexes));
				if (i >= targets.Count) break;
				before = Cells(hexes).Count(c => c.identity != 0);
				hexes.Launched(Shot(puzzle, targets[i], Colour(targets[i])), out matched, out falled);
			}
			Assert.NotNull(falled);
			Assert.True(falled.Length < before - matched.Length, falled.Length + " of " + before);
			Assert.Equal(before + 1 - matched.Length - falled.Length, Cells(hexes).Count(c => c.identity != 0));
		}
	}

	// A room whose table is not shipped plays the built-in level by number: level 15 (LevelO) holds rocks. A shot that
	// lands by a rock cracks it, a second breaks it.
	[Fact]
	public void TwoShotsLandingByARockBreakIt()
	{
		using (new PartsHost("Test"))
		{
			GamePuzzle puzzle = Play(1, 15);
			PuzzleHexes hexes = puzzle.hexes;
			DropBehaviour rock = Cells(hexes).First(c => c.identity == (int)DropBehaviour.Identity.Rock && c.hex.node.Count(n => n != null && n.identity == 0) >= 2);
			DropCast[] matched, falled;
			for (int hit = 1; hit <= 2; hit++)
			{
				Assert.Equal((int)DropBehaviour.Identity.Rock, rock.identity);
				DropBehaviour by = rock.hex.node.First(n => n != null && n.identity == 0);
				Assert.True(hexes.Launched(Shot(puzzle, by, (int)DropBehaviour.Identity.White), out matched, out falled));
				Assert.Equal(hit, rock.option);
			}
			Assert.Equal(0, rock.identity);
		}
	}

	[Fact]
	public void AClearSendsTheScoreAndBuildsTheResultFromTheServersAnswer()
	{
		using (new PartsHost("Test"))
		{
			GamePuzzle puzzle = Play(5, 2);
			// three blue drops erased in the round so far
			for (int i = 0; i < 3; i++) GameScene.instance.score.Erased(1);
			// only obstacles left: the stage clears and the score goes to the server
			foreach (DropBehaviour d in Cells(puzzle.hexes)) d.SetIdentity(0);
			// the local result first, then the server's (the stand-in's level 1 needs 100 to the next)
			PartsHost.Until(() => GameScene.instance.result.expnext == 100);
			Assert.Equal(3, GameScene.instance.result.pddelete);
			Assert.Equal(3, GameScene.instance.result.getexp);
			Assert.Equal(30, GameScene.instance.result.getcoin);
			Assert.Equal(GameScene.instance.keycolor, GameScene.instance.result.keycolor);
		}
	}

	[Fact]
	public void AnAngledShotBouncesOffTheSideWallAndLandsOnTheBoard()
	{
		using (new PartsHost("Test"))
		{
			GamePuzzle puzzle = Play(3, 1);
			// fired from the launcher as PuzzleLaunch fires it, 60 degrees to the left
			DropBehaviour shot = Object.Instantiate(puzzle.drop).GetComponent<DropBehaviour>();
			shot.transform.position = puzzle.launcher.transform.position;
			shot.SetIdentity(1);
			shot.SetLaunch(60, shot.radius * 0.5f);
			float left = 0, top = 0;
			for (int i = 0; i < 120 && shot != null; i++)
			{
				left = Mathf.Min(left, shot.transform.position.x);
				top = shot.transform.position.y;
				EngineHost.Frame();
			}
			// it turned at the left wall (the shot's radius off its face, by the widest row of drops) and stuck to
			// the board's bottom row
			Assert.True(shot == null);
			Assert.Equal(-440 - 44 + 22, left, 1);
			Assert.InRange(top, puzzle.hexes.under - 88, puzzle.hexes.under + 88);
		}
	}

	[Fact]
	public void AFallingDropLandsInAMaidsBasketOrOnTheFloor()
	{
		using (new PartsHost("Test"))
		{
			GamePuzzle puzzle = Play(3, 1);
			// one thrown up above the first maid's basket, one above the launcher between the baskets
			float basket = EngineHost.Find("GameScene/m_Puzzle/m_Maids/m_Red/rebound").transform.position.x;
			puzzle.fall.Entry(new DropCast { identity = 1, position = new Vector3(basket, 0, 0) }, new Vector3(basket, -100, 0));
			puzzle.fall.Entry(new DropCast { identity = 1, position = Vector3.zero }, new Vector3(0, -100, 0));
			PartsHost.Until(() => puzzle.fall.count == 0);
			Assert.Equal(1, puzzle.maids.red);
			Assert.Equal(1, GameScene.instance.score.falls[1]);
		}
	}

	// Five catches charge a maid; her skill (her trigger's response) takes as many drops off the board as the maid
	// package that the Title downloads gives her rank, and ends the charge.
	[Fact]
	public void AChargedMaidsSkillTakesDropsOffTheBoard()
	{
		using (new PartsHost("Title"))
		{
			PartsHost.Download();
			GamePuzzle puzzle = Play(3, 1);
			GameObject trigger = EngineHost.Find("GameScene/m_Puzzle/m_Maids/m_Red/trigger");
			for (int i = 0; i < 5; i++) puzzle.maids.Gain((int)MaidType.MAID_FIRE, 1);
			PartsHost.Until(() => trigger.activeSelf);
			int before = Cells(puzzle.hexes).Count(c => c.identity != 0);
			Assert.True(EngineHost.Send("GameScene/m_Puzzle/m_Maids", "OnMaidAttack", "GameScene/m_Puzzle/m_Maids/m_Red/root"));
			EngineHost.Frames(2);
			Assert.Equal(before - 5, Cells(puzzle.hexes).Count(c => c.identity != 0));
			Assert.False(trigger.activeSelf);
		}
	}

	// A clear that leaves the account behind another by total score: its place is 2, and the result's second popup is
	// the one for a place below the top (HighScoreNot).
	[Fact]
	public void AClearBehindAnotherAccountShowsTheSecondPlacePopup()
	{
		using (new PartsHost("Test"))
		{
			// another account's cleared round: 50 drops erased
			PartsHost.Login();
			GameScore ahead = new GameScore();
			ahead.Clear();
			for (int i = 0; i < 50; i++) ahead.Erased(1);
			PartsHost.Clear(ahead);

			GamePuzzle puzzle = Play(5, 2);
			for (int i = 0; i < 3; i++) GameScene.instance.score.Erased(1);
			foreach (DropBehaviour d in Cells(puzzle.hexes)) d.SetIdentity(0);
			PartsHost.Until(() => GameScene.instance.result.pointrank == 2);
			PartsHost.Until(() => PartsHost.Popup<PopupItem>("m_PopupItemResult").gameObject.activeSelf);
			Assert.True(EngineHost.Send("PopupController/m_PopupItemResult", "OnClickClose", null));
			Assert.True(PartsHost.Popup<PopupItem>("m_PopupItemHighScoreNot").gameObject.activeSelf);
			Assert.False(PartsHost.Popup<PopupItem>("m_PopupItemHighScore").gameObject.activeSelf);
		}
	}

	[Fact]
	public void ALossSendsTheScoreAndOffersTheContinue()
	{
		using (new PartsHost("Test"))
		{
			GamePuzzle puzzle = Play(3, 1);
			// missed shots lower the board a row every five, until its bottom row passes the line below it
			for (int i = 0; i < 50 && !puzzle.gameover; i++)
			{
				DropCast[] matched, falled;
				puzzle.hexes.Launched(null, out matched, out falled);
				EngineHost.Frames(65);
			}
			Assert.True(puzzle.gameover);
			Assert.True(puzzle.launcher.disable);
			// the server's answer sets the continue price, offered after the round's 4 s
			PartsHost.Until(() => PopupController.visible);
			Assert.True(EngineHost.Find("PopupController/m_PopupItemContinue").activeSelf);
		}
	}

	// A round cleared while a maid's event runs (the server's option): the result carries the round's points, the
	// maid's gauge shows them after the result and its first chest opens with the prize, and the roulette comes back
	// with the event's button and timer.
	[Fact]
	public void ARoundInAMaidsEventFillsItsGaugeAndOpensAChest()
	{
		using (PartsHost host = new PartsHost("Test"))
		{
			host.server.eventmode = (int)ExtraMode.MaidBlue;
			host.server.eventend = 600;
			GamePuzzle puzzle = Play(1, 1, ExtraMode.MaidBlue);
			for (int i = 0; i < 30; i++) GameScene.instance.score.Erased(1);
			foreach (DropBehaviour d in Cells(puzzle.hexes)) d.SetIdentity(0);
			PartsHost.Until(() => GameScene.instance.result.eventkind == 1);
			Assert.Equal(30, GameScene.instance.result.eventafter - GameScene.instance.result.eventbefore);

			// the result, then the high score, closed; the maid's gauge, then the chest its 30 points reach
			BackToPlay("m_PopupItemResult", "m_PopupItemHighScore", "m_PopupItemEventGet", "m_PopupItemEventMaid");
			EngineHost.Frames(2);
			Assert.True(EngineHost.Find("PlayScene/m_Event").activeSelf);
			var timers = (PlayScene.RouletteTimer[])typeof(PlayScene).GetField("m_EventTimers", BindingFlags.NonPublic | BindingFlags.Instance)
				.GetValue(Object.FindObjectsOfType<PlayScene>()[0]);
			Assert.True(timers[0].root.activeSelf);
		}
	}

	// The maid's event declined in the Play scene: its mode comes along, the round is a plain one, and no event popup
	// follows the result.
	[Fact]
	public void ARoundWithTheMaidsEventDeclinedShowsNoEventPopup()
	{
		using (PartsHost host = new PartsHost("Test"))
		{
			host.server.eventmode = (int)ExtraMode.MaidBlue;
			host.server.eventend = 600;
			GamePuzzle puzzle = Play(1, 1, ExtraMode.MaidBlue, true);
			for (int i = 0; i < 30; i++) GameScene.instance.score.Erased(1);
			foreach (DropBehaviour d in Cells(puzzle.hexes)) d.SetIdentity(0);
			BackToPlay("m_PopupItemResult", "m_PopupItemHighScore");
			Assert.False(PartsHost.Popup<PopupItem>("m_PopupItemEventMaid").gameObject.activeSelf);
		}
	}

	// A gear on the board's top row has no neighbours above it: a landing shot turns the rest of its ring.
	[Fact]
	public void AGearOnTheTopRowTurnsTheNeighboursItHas()
	{
		using (new PartsHost("Test"))
		{
			GamePuzzle puzzle = LoadGame(5, 2);
			PuzzleHexes hexes = puzzle.hexes;
			hexes.Load();
			DropBehaviour gear = Cells(hexes).First(c => c.hex.node[0] == null && c.hex.node[1] == null
				&& c.hex.node.Skip(2).All(n => n != null));
			gear.SetIdentity((int)DropBehaviour.Identity.Gear);
			gear.hex.node[3].SetIdentity((int)DropBehaviour.Identity.White);
			gear.hex.node[5].SetIdentity(0);
			DropBehaviour lone = Cells(hexes).First(c => c.identity == 0 && c.hex.node.All(n => n == null || n.identity != (int)DropBehaviour.Identity.Cyan)
				&& !gear.hex.node.Contains(c) && c != gear);
			DropCast[] matched, falled;
			Assert.True(hexes.Launched(Shot(puzzle, lone, (int)DropBehaviour.Identity.Cyan), out matched, out falled));
			Assert.Equal(60f, gear.hex.gearspin);
			Assert.Equal((int)DropBehaviour.Identity.White, gear.hex.node[5].identity);
		}
	}

	// A clear whose exp passes the stand-in's 100 of level 1: back in the Play scene the level-up popup shows the level
	// reached with its coin line, and the header then shows that level and the coins the server paid.
	[Fact]
	public void AClearThatRaisesTheLevelShowsItsLevelUpInThePlayScene()
	{
		using (new PartsHost("Test"))
		{
			GamePuzzle puzzle = Play(2, 1);
			for (int i = 0; i < 120; i++) GameScene.instance.score.Erased(1);
			foreach (DropBehaviour d in Cells(puzzle.hexes)) d.SetIdentity(0);
			PartsHost.Until(() => GameScene.instance.result.expnext == 200);
			BackToPlay("m_PopupItemResult", "m_PopupItemHighScore");
			EngineHost.Send("TransisionController", "OnAnimeHidden", null);
			PopupItemLevelUP levelup = PartsHost.Popup<PopupItemLevelUP>("m_PopupItemLevelUP");
			PartsHost.Until(() => levelup.gameObject.activeSelf);
			Assert.Equal(2, PartsHost.Part<NumberSprite2D>(levelup, "m_Level").value);
			Assert.True(PartsHost.Part<Transform>(levelup, "m_CoinRoot").gameObject.activeSelf);
			Assert.True(EngineHost.Send("PopupController/m_PopupItemLevelUP", "OnClickClose", null));
			EngineHost.Frames(120);
			Assert.Equal(2, EngineHost.Find("UIController/m_Header/m_Rank").GetComponent<NumberSprite2D>().value);
			// the server's coins in its latest answer (the roulette's info)
			Assert.Equal(NetworkService.GetParameter<NetworkService.ParamRouletteInfo>().coin, EngineHost.Find("UIController/m_Header/m_CoinCount").GetComponent<NumberSprite2D>().value);
		}
	}
}
