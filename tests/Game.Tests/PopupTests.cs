using System.Reflection;
using UnityEngine;
using Xunit;

// PopupController as the game calls it, in the "Popup" overlay that Control pushes at boot.
public class PopupTests
{
	static T Popup<T>(string field) where T : PopupItem
	{
		object controller = EngineHost.Find("PopupController").GetComponent<PopupController>();
		return (T)typeof(PopupController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
	}

	static void Button(PopupItem popup, int index)
	{
		var buttons = (ButtonSprite2D[])typeof(PopupItem).GetField("m_Buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup);
		Assert.True(EngineHost.Send(popup.gameObject.name, "OnClickButtons", popup.gameObject.name + "/" + buttons[index].gameObject.name));
		EngineHost.Frames(2);
	}

	[Fact]
	public void ASecondPopupOverTheFirstReturnsToItWhenClosed()
	{
		using (new PartsHost("Test"))
		{
			var ok = Popup<PopupItem>("m_PopupItemOK");
			var clear = Popup<PopupItem>("m_PopupItemEventClear");
			PartsHost.Part<LabelText2D>(ok, "title");
			PartsHost.Part<LabelText2D>(ok, "text");
			PartsHost.Part<Transform>(ok, "close");
			PartsHost.Part<LabelText2D>(clear, "text");

			PopupController.ShowOK("caption", "first");
			EngineHost.Frames(2);
			Assert.True(ok.gameObject.activeSelf);

			PopupController.UndoPoint();
			bool finished = false;
			PopupController.ShowEventClear("second", () => finished = true);
			EngineHost.Frames(2);
			Assert.True(clear.gameObject.activeSelf);
			Assert.False(ok.gameObject.activeSelf);

			Button(clear, 0);
			Assert.True(finished);
			Assert.False(clear.gameObject.activeSelf);
			Assert.True(ok.gameObject.activeSelf);
			Assert.True(PopupController.visible);

			Button(ok, 0);
			Assert.False(ok.gameObject.activeSelf);
			Assert.False(PopupController.visible);
		}
	}

	// GamePuzzle:641 waits for finish after the witch gauge; a cleared event goes through the clear dialog first.
	[Fact]
	public void TheWitchGaugeOfAClearedEventStillFinishes()
	{
		using (new PartsHost("Test"))
		{
			var witch = Popup<PopupItemEventWitch>("m_PopupItemEventWitch");
			var clear = Popup<PopupItem>("m_PopupItemEventClear");
			PartsHost.Part<LabelText2D>(clear, "text");
			var result = new GameResult();
			result.eventkind = 3;
			result.eventstatus = 1;
			result.eventend = 100;
			bool finished = false;

			PopupController.ShowEventWitch(ExtraMode.Witch, result, () => finished = true);
			EngineHost.Frames(2);
			Assert.True(witch.gameObject.activeSelf);

			Button(witch, 0);
			Assert.True(clear.gameObject.activeSelf);
			Assert.False(finished);

			Button(clear, 0);
			Assert.True(finished);
			Assert.False(PopupController.visible);
		}
	}
}
