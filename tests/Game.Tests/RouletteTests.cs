using UnityEngine;
using Xunit;

// The Play scene's roulette as the game enters it (PlayScene.ChangeSync: APIRouletteInfo), with the server stand-in.
public class RouletteTests
{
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

			// a flick: a finger drawn across the wheel above its centre, clockwise
			for (int i = 0; i <= 8; i++)
			{
				EngineHost.Touch(140 + 100 * i, 1160, true);
				EngineHost.Frame();
			}
			EngineHost.Touch(940, 1160, false);
			PartsHost.Until(() => !enter.disable);

			// APIRouletteLot drew the face; Enter starts that stage once the cover is shown
			var lot = NetworkService.GetParameter<NetworkService.ParamRouletteLot>();
			Assert.Equal("delivered", Player.Send("PlayScene", "OnClickButtons", "PlayScene/m_Enter"));
			EngineHost.Frames(2);
			EngineHost.Send("TransisionController", "OnAnimeShown", null);
			PartsHost.Until(() => GameScene.IsActive());
			var game = (GameScene.Argument)SceneService.argument["Game"];
			Assert.Equal(lot.stagenumber, game.stage);
			Assert.Equal((lot.stagenumber - 1) * 3 + lot.stagerank, game.room);
		}
	}
}
