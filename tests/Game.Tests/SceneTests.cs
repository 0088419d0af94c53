using System.Reflection;
using UnityEngine;
using Xunit;

// The scenes as the scene loader creates them, against the server stand-in.
public class SceneTests
{
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, Any).GetValue(owner);
	}

	// Maid: the first maid's drop panel makes a maidrop: its make button, the confirmation, APIMaidropMake; the
	// panel then shows the production time with the boost button.
	[Fact]
	public void AMaidDropMakeStartsItsTimer()
	{
		using (new PartsHost("Test"))
		{
			PartsHost.Login();
			MaidScene.ChangeAsync(Control.instance);
			// the transition clip's events, as the host delivers them
			Assert.True(EngineHost.Send("TransisionController", "OnAnimeShown", null));
			PartsHost.Until(() => SceneService.activate == "Maid" && Object.FindObjectsOfType<MaidSelect>().Length == 4);
			EngineHost.Send("TransisionController", "OnAnimeHidden", null);
			EngineHost.Frames(3);
			MaidSelect red = System.Array.Find(Object.FindObjectsOfType<MaidSelect>(), m => m.maid == MaidType.Red);
			ToolItem tool = Field<ToolItem>(red, "m_Drop");
			ButtonSprite2D make = Field<ButtonSprite2D>(tool, "m_Make");
			Assert.True(make.gameObject.activeSelf);
			Assert.False(make.disable);

			PopupItem confirm = PartsHost.Popup<PopupItem>("m_PopupItemMadeConfirm");
			Assert.True(EngineHost.Send(PartsHost.PathOf(tool), "OnClickMake", PartsHost.PathOf(make)));
			EngineHost.Frames(2);
			Assert.True(confirm.gameObject.activeSelf);

			PartsHost.Press(confirm, 0);
			PartsHost.Until(() => Field<ButtonSprite2D>(tool, "m_Boost").gameObject.activeSelf);
			Assert.False(make.gameObject.activeSelf);
			Assert.True(Field<GameObject>(tool, "m_Time").activeSelf);
			Assert.True(GlobalInstance.factory.maidroptime[0] > UnixEpoch.nowSeconds);
			Assert.False(PopupController.visible);
		}
	}

	// Maid: the drops the blue maid took in a cleared round are her exp; with her rank's worth, her rank-up button, the
	// confirmation and APIMaidRankUP raise her rank.
	[Fact]
	public void TheDropsAMaidTookInARoundRankHerUp()
	{
		using (new PartsHost("Test"))
		{
			PartsHost.Login();
			GameScore score = new GameScore();
			score.Clear();
			score.maid2drop = 100;
			PartsHost.Clear(score);

			MaidScene.ChangeAsync(Control.instance);
			Assert.True(EngineHost.Send("TransisionController", "OnAnimeShown", null));
			PartsHost.Until(() => SceneService.activate == "Maid" && Object.FindObjectsOfType<MaidSelect>().Length == 4);
			EngineHost.Send("TransisionController", "OnAnimeHidden", null);
			EngineHost.Frames(3);
			MaidSelect blue = System.Array.Find(Object.FindObjectsOfType<MaidSelect>(), m => m.maid == MaidType.Blue);
			ButtonSprite2D rank = Field<ButtonSprite2D>(blue, "m_RankButton");
			Assert.False(rank.disable);
			Assert.True(EngineHost.Send(PartsHost.PathOf(blue), "OnClickRank", PartsHost.PathOf(rank)));
			EngineHost.Frames(2);
			PartsHost.Press(PartsHost.Popup<PopupItem>("m_PopupItemMaidRankUP"), 0);
			PartsHost.Until(() => GlobalInstance.maid.rank[1] == 2);
			Assert.True(rank.disable);
		}
	}

	// Transition: covering calls back once the cover is shown, uncovering once it is hidden (the clip's events).
	[Fact]
	public void TheTransitionCallsBackWhenShownAndHidden()
	{
		using (new PartsHost("Test"))
		{
			bool shown = false, hidden = false;
			TransisionController.Show(() => shown = true);
			EngineHost.Frame();
			Assert.True(TransisionController.visible);
			Assert.False(shown);
			Assert.True(EngineHost.Send("TransisionController", "OnAnimeShown", null));
			Assert.True(shown);
			Assert.True(TransisionController.shown);

			TransisionController.Hide(() => hidden = true);
			EngineHost.Frame();
			Assert.False(hidden);
			Assert.True(EngineHost.Send("TransisionController", "OnAnimeHidden", null));
			Assert.True(hidden);
			Assert.True(TransisionController.hidden);
			Assert.False(TransisionController.visible);
		}
	}

	// UI header: the heart refill time counts down the current heart's slot, and hearts come back as slots pass.
	[Fact]
	public void TheHeaderHeartTimerRegainsHearts()
	{
		using (new PartsHost("Test"))
		{
			UIHeader header = Field<UIHeader>(EngineHost.Find("UIController").GetComponent<UIController>(), "m_Header");
			LabelText2D time = Field<LabelText2D>(header, "m_HeartTime");
			UIController.Show();
			GlobalInstance.currency.heart = 0;
			// full in 3 slots and 10 s: four hearts are missing, the next comes in 10 s
			GlobalInstance.currency.hearttime = UnixEpoch.nowSeconds + 3 * (int)ConstTime.HeartTime + 10;
			EngineHost.Frames(2);
			Assert.Equal(1, GlobalInstance.currency.heart);
			Assert.Equal("00:10", time.text);
			Assert.True(time.gameObject.activeSelf);

			GlobalInstance.currency.hearttime = UnixEpoch.nowSeconds + (int)ConstTime.HeartTime + 600;
			EngineHost.Frames(2);
			Assert.Equal(3, GlobalInstance.currency.heart);
			Assert.Equal("10:00", time.text);
		}
	}

	// Gacha: the footer's start, the price confirmation, APIGachaLot, the roll, then the prize popup.
	[Fact]
	public void AGachaDrawShowsThePrize()
	{
		using (new PartsHost("Test"))
		{
			PartsHost.Login();
			GachaScene.ChangeAsync(Control.instance);
			Assert.True(EngineHost.Send("TransisionController", "OnAnimeShown", null));
			PartsHost.Until(() => SceneService.activate == "Gacha");
			// the board as the player's scene data holds it: 16 panels, a prize the server lists on each
			GachaScene gacha = Object.FindObjectsOfType<GachaScene>()[0];
			GridAnchor board = Field<GridAnchor>(gacha, "m_Items");
			EngineHost.Send("TransisionController", "OnAnimeHidden", null);
			EngineHost.Frames(3);
			PopupItem ok = PartsHost.Popup<PopupItem>("m_PopupItemOK");
			PopupItem prize = PartsHost.Popup<PopupItem>("m_PopupItemGacha");

			UIFooterGacha footer = Object.FindObjectsOfType<UIFooterGacha>()[0];
			ButtonSprite2D start = Field<ButtonSprite2D[]>(footer, "m_Buttons")[0];
			Assert.True(EngineHost.Send(PartsHost.PathOf(footer), "OnClickButtons", PartsHost.PathOf(start)));
			EngineHost.Frames(2);
			Assert.True(ok.gameObject.activeSelf);
			PartsHost.Press(ok, 0);

			PartsHost.Until(() => prize.gameObject.activeSelf);
			var lot = NetworkService.GetParameter<NetworkService.ParamGachaLot>();
			GachaItemPanel stop = board.element<GachaItemPanel>(Field<int>(gacha, "m_Stop"));
			Assert.Equal(lot.gachaid, stop.id);
			Assert.Equal(lot.gachanum, stop.count);
			Assert.Equal(5, GlobalInstance.currency.jewel);
		}
	}

	// Title on a first start: tap, the terms, the content check, the user entry, login, the news, then the route:
	// a player who has not seen the opening goes to the Opening scene.
	[Fact]
	public void TheTitleRoutesANewPlayerToTheOpening()
	{
		using (new PartsHost("Title"))
		{
			PopupItem eula = PartsHost.Popup<PopupItem>("m_PopupItemEULA");
			PopupItem entry = PartsHost.Popup<PopupItem>("m_PopupItemEntry");
			PopupItem news = PartsHost.Popup<PopupItem>("m_PopupItemInfomation");
			TextInput2D input = PartsHost.Part<TextInput2D>(entry, "Input");

			Assert.True(EngineHost.Send("TitleScene", "OnClickTapStart", "TitleScene"));
			PartsHost.Until(() => eula.gameObject.activeSelf);
			PartsHost.Press(eula, 1);
			// the content check and download run; login waits for a tap
			PartsHost.Until(() => EngineHost.Send("TitleScene", "OnClickTapStart", "TitleScene") && entry.gameObject.activeSelf);
			Assert.True(GlobalInstance.user.terms);

			input.input = "amy";
			input.formChanged(input);
			PartsHost.Press(entry, 0);
			PartsHost.Until(() => news.gameObject.activeSelf);
			Assert.False(string.IsNullOrEmpty(GlobalInstance.user.id));
			Assert.True(EngineHost.Send(PartsHost.PathOf(news), "OnClickClose", null));

			PartsHost.Until(() => TransisionController.visible);
			EngineHost.Send("TransisionController", "OnAnimeShown", null);
			PartsHost.Until(() => SceneService.activate == "Opening");
		}
	}

	// Chara: a packaged form (an id of 100 and up) that the Title downloaded swaps in the body from its package,
	// with the face on the body's head.
	[Fact]
	public void CharaShowsAPackagedForm()
	{
		using (new PartsHost("Title"))
		{
			PartsHost.Download();

			CharaScene.Change(MaidType.Red, 100, true);
			PartsHost.Until(() => Object.FindObjectsOfType<CharaScene>().Length == 1 && Field<GameObject>(Object.FindObjectsOfType<CharaScene>()[0], "m_PrincessModel").name == "100(Clone)");
			CharaScene chara = Object.FindObjectsOfType<CharaScene>()[0];
			Transform model = Field<GameObject>(chara, "m_PrincessModel").transform;
			Assert.Same(Field<GameObject>(chara, "m_Princess").transform, model.parent);
			Assert.NotNull(model.FindChild("00head/100(Clone)"));
		}
	}
}
