using System.Reflection;
using UnityEngine;
using Xunit;

// PopupController as the game calls it, in the "Popup" overlay that Control pushes at boot.
public class PopupTests
{
	[Fact]
	public void ASecondPopupOverTheFirstReturnsToItWhenClosed()
	{
		using (new PartsHost("Test"))
		{
			var ok = PartsHost.Popup<PopupItem>("m_PopupItemOK");
			var clear = PartsHost.Popup<PopupItem>("m_PopupItemEventClear");

			PopupController.ShowOK("caption", "first");
			EngineHost.Frames(2);
			Assert.True(ok.gameObject.activeSelf);

			PopupController.UndoPoint();
			bool finished = false;
			PopupController.ShowEventClear("second", () => finished = true);
			EngineHost.Frames(2);
			Assert.True(clear.gameObject.activeSelf);
			Assert.False(ok.gameObject.activeSelf);

			PartsHost.Press(clear, 0);
			Assert.True(finished);
			Assert.False(clear.gameObject.activeSelf);
			Assert.True(ok.gameObject.activeSelf);
			Assert.True(PopupController.visible);

			PartsHost.Press(ok, 0);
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
			var witch = PartsHost.Popup<PopupItemEventWitch>("m_PopupItemEventWitch");
			var clear = PartsHost.Popup<PopupItem>("m_PopupItemEventClear");
			var result = new GameResult();
			result.eventkind = 3;
			result.eventstatus = 1;
			result.eventend = 100;
			bool finished = false;

			PopupController.ShowEventWitch(ExtraMode.Witch, result, () => finished = true);
			EngineHost.Frames(2);
			Assert.True(witch.gameObject.activeSelf);

			PartsHost.Press(witch, 0);
			Assert.True(clear.gameObject.activeSelf);
			Assert.False(finished);

			PartsHost.Press(clear, 0);
			Assert.True(finished);
			Assert.False(PopupController.visible);
		}
	}

	// The shop goes through PurchaseService; the billing stand-in answers unpaid, so the jewels stay.
	[Fact]
	public void AnUnpaidJewelPurchaseLeavesTheJewelsUnchanged()
	{
		using (new PartsHost("Test"))
		{
			InAppPurchase.Testing.Reset();
			PurchaseService.Ready();
			var shop = PartsHost.Popup<PopupItemJemBuy>("m_PopupItemJemBuy");
			int jewels = GlobalInstance.currency.jewel;

			PopupController.ShowJemBuy();
			EngineHost.Frames(3);
			Assert.True(shop.gameObject.activeSelf);
			JemBuyItem product = System.Array.Find(Object.FindObjectsOfType<JemBuyItem>(), it => it.gameObject.activeInHierarchy);
			Assert.NotNull(product);

			Assert.True(EngineHost.Send(PartsHost.PathOf(product), "OnClickItem", PartsHost.PathOf(product)));
			EngineHost.Frames(5);
			Assert.Equal(IAPStatus.CANCELED, PurchaseService.PurchaseStatus());
			Assert.Null(PurchaseService.Receipt());
			Assert.Equal(jewels, GlobalInstance.currency.jewel);
			Assert.True(shop.gameObject.activeSelf);
		}
	}

	// GamePuzzle:239-243 waits for the item choice; closing it without starting calls back so the round reopens it.
	[Fact]
	public void ClosingTheItemChoiceCallsBack()
	{
		using (new PartsHost("Test"))
		{
			PartsHost.Login();
			var choice = PartsHost.Popup<PopupItemUseTool>("m_PopupItemPriItem");
			bool started = false, closed = false;

			PopupController.ShowUsePriItem(false, (a, b, c) => started = true, () => closed = true);
			PartsHost.Until(() => choice.gameObject.activeSelf);
			Assert.True(EngineHost.Send(choice.name, "OnClickClose", null));
			EngineHost.Frames(2);
			Assert.True(closed);
			Assert.False(started);
			Assert.False(PopupController.visible);
		}
	}

	// User entry: the name is corrected as typed (12 characters at most, no "@", no emoji), an empty name or one
	// holding a word of the built-in improper list keeps the button off, and a good one is sent by APIEntry.
	[Fact]
	public void TheUserEntryNameRules()
	{
		using (new PartsHost("Test"))
		{
			var entry = PartsHost.Popup<PopupItem>("m_PopupItemEntry");
			var error = PartsHost.Part<LabelText2D>(entry, "Text (2)");
			var input = PartsHost.Part<TextInput2D>(entry, "Input");
			var buttons = (ButtonSprite2D[])typeof(PopupItem).GetField("m_Buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(entry);
			bool entered = false;
			PopupController.ShowUserEntry(() => entered = true, null);
			EngineHost.Frames(2);
			Assert.True(buttons[0].disable);

			input.input = "abcdefghijklmnop";
			input.formChanged(input);
			Assert.Equal("abcdefghijkl", input.input);
			input.input = "ab@cd\U0001F600ef";
			input.formChanged(input);
			Assert.Equal("ab\uFF20cdef", input.input);
			Assert.False(buttons[0].disable);

			input.input = "";
			input.formChanged(input);
			Assert.True(buttons[0].disable);

			input.input = "bigshit";
			input.formChanged(input);
			Assert.True(buttons[0].disable);
			Assert.True(error.gameObject.activeSelf);

			input.input = "amy";
			input.formChanged(input);
			Assert.False(buttons[0].disable);
			Assert.False(error.gameObject.activeSelf);
			PartsHost.Press(entry, 0);
			PartsHost.Until(() => entered);
			Assert.False(PopupController.visible);
		}
	}

	// Account restore: the code and password that the settings' backup shows, typed into the restore popup's ID and
	// Password fields (a tap on each opens its keyboard), restore that account; a wrong password is refused.
	[Fact]
	public void ABackupCodeTypedIntoTheRestorePopupRestoresTheAccount()
	{
		using (new PartsHost("Test"))
		{
			PartsHost.Login();
			string id = NetworkService.Hint("ID");
			var store = PartsHost.Popup<PopupItem>("m_PopupItemBackupStore");
			var restore = PartsHost.Popup<PopupItem>("m_PopupItemBackupRestore");
			var ok = PartsHost.Popup<PopupItem>("m_PopupItemOK");
			PopupController.ShowBackupStore();
			PartsHost.Until(() => store.gameObject.activeSelf);
			string code = PartsHost.Part<LabelText2D>(store, "id").text, pass = PartsHost.Part<LabelText2D>(store, "pw").text;
			bool restored = false;

			PopupController.ShowBackupRestore(() => restored = true);
			EngineHost.Frames(2);
			TapAndType(restore, "ID/Input", code);
			TapAndType(restore, "Password/Input", "0");
			PartsHost.Press(restore, 0);
			PartsHost.Until(() => ok.gameObject.activeSelf);
			PartsHost.Press(ok, 0);
			Assert.True(restore.gameObject.activeSelf);
			Assert.False(restored);

			TapAndType(restore, "Password/Input", pass);
			PartsHost.Press(restore, 0);
			PartsHost.Until(() => restored);
			Assert.Equal(id, GlobalInstance.user.id);
		}
	}

	// A tap on the text field where the camera shows it, then the text typed on the keyboard that opened.
	static void TapAndType(PopupItem popup, string field, string text)
	{
		Vector3 at = Camera.main.WorldToScreenPoint(PartsHost.Part<TextInput2D>(popup, field).transform.position);
		EngineHost.Touch(at.x, at.y, true);
		EngineHost.Frames(3);
		EngineHost.Touch(at.x, at.y, false);
		EngineHost.Frames(1);
		Assert.True(EngineHost.TypeText(text));
		EngineHost.Frames(1);
	}

	// A mail with an attachment: reading it receives the jewels once; delete removes it and closes.
	[Fact]
	public void AMailReadWithAnAttachmentGivesItAndIsDeleted()
	{
		using (var host = new PartsHost("Test"))
		{
			PartsHost.Login();
			UIController.Show();
			var mail = PartsHost.Popup<PopupItem>("m_PopupItemMail");
			var text = PartsHost.Part<LabelText2D>(mail, "text");
			bool deleted = false;

			PopupController.ShowMail(1, null, () => deleted = true);
			PartsHost.Until(() => mail.gameObject.activeSelf);
			Assert.Equal("Welcome! 5 jewels for you.", text.text);
			Assert.Equal(15, GlobalInstance.currency.jewel);

			PartsHost.Press(mail, 1);
			PartsHost.Until(() => deleted);
			Assert.False(PopupController.visible);
			NetworkService.APIMailInfo();
			PartsHost.Until(() => NetworkService.done);
			Assert.Equal(0, NetworkService.GetParameter<NetworkService.ParamMailInfo>().mail);
		}
	}

	// Heart buy short of jewels: the server refuses, the shortage dialog offers the jewel shop, which opens.
	[Fact]
	public void AHeartBuyShortOfJewelsOpensTheShop()
	{
		using (new PartsHost("Test"))
		{
			PartsHost.Login();
			UIController.Show();
			// a round started (one heart spent) and the jewels spent on coins
			NetworkService.APIPuzzleStart(false, false, false);
			PartsHost.Until(() => NetworkService.done);
			SaveService.Utility.Save(NetworkService.GetParameter<NetworkService.ParamPuzzleStart>());
			for (int i = 0; i < 2; i++)
			{
				NetworkService.APICoinBuy(1);
				PartsHost.Until(() => NetworkService.done);
			}
			Assert.True(GlobalInstance.currency.heart < (int)ConstValue.HeartMax);
			InAppPurchase.Testing.Reset();
			PurchaseService.Ready();
			var heart = PartsHost.Popup<PopupItem>("m_PopupItemHeartBuy");
			var ok = PartsHost.Popup<PopupItem>("m_PopupItemOK");
			var shop = PartsHost.Popup<PopupItemJemBuy>("m_PopupItemJemBuy");

			PopupController.ShowHeartBuy();
			EngineHost.Frames(2);
			Assert.True(heart.gameObject.activeSelf);
			PartsHost.Press(heart, 0);
			PartsHost.Until(() => ok.gameObject.activeSelf);
			Assert.Equal(ServerTypes.Error.None, NetworkService.GetError());
			Assert.Equal(3, NetworkService.GetParameter<NetworkService.ParamHeartBuy>().status);

			PartsHost.Press(ok, 0);
			PartsHost.Until(() => shop.gameObject.activeSelf);
			Assert.False(heart.gameObject.activeSelf);
		}
	}
}
