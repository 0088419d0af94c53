using System.Reflection;
using UnityEngine;
using Xunit;

// The scenes as the scene loader creates them, against the server stand-in.
public class SceneTests
{
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	static void Login()
	{
		NetworkService.APIEntry("amy");
		PartsHost.Until(() => NetworkService.done);
		var entry = NetworkService.GetParameter<NetworkService.ParamEntry>();
		NetworkService.APILogin(entry.userid, entry.password);
		PartsHost.Until(() => NetworkService.done);
		Assert.True(NetworkService.connected);
	}

	static T Field<T>(object owner, string name)
	{
		return (T)owner.GetType().GetField(name, Any).GetValue(owner);
	}

	static string PathOf(Component part)
	{
		string path = part.name;
		for (Transform t = part.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	static PopupItem Popup(string field)
	{
		return Field<PopupItem>(EngineHost.Find("PopupController").GetComponent<PopupController>(), field);
	}

	// Maid: the first maid's drop panel makes a maidrop: its make button, the confirmation, APIMaidropMake; the
	// panel then shows the production time with the boost button.
	[Fact]
	public void AMaidDropMakeStartsItsTimer()
	{
		using (new PartsHost("Test"))
		{
			Login();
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

			PopupItem confirm = Popup("m_PopupItemMadeConfirm");
			PartsHost.Part<LabelText2D>(confirm, "title");
			PartsHost.Part<LabelText2D>(confirm, "text");
			Assert.True(EngineHost.Send(PathOf(tool), "OnClickMake", PathOf(make)));
			EngineHost.Frames(2);
			Assert.True(confirm.gameObject.activeSelf);

			var buttons = Field<ButtonSprite2D[]>(confirm, "m_Buttons");
			Assert.True(EngineHost.Send(PathOf(confirm), "OnClickButtons", PathOf(buttons[0])));
			PartsHost.Until(() => Field<ButtonSprite2D>(tool, "m_Boost").gameObject.activeSelf);
			Assert.False(make.gameObject.activeSelf);
			Assert.True(Field<GameObject>(tool, "m_Time").activeSelf);
			Assert.True(GlobalInstance.factory.maidroptime[0] > UnixEpoch.nowSeconds);
			Assert.False(PopupController.visible);
		}
	}
}
