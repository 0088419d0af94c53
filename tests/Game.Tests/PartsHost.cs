using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The host's part for the scene tests, as the player does it: the scene table, the boot object (Control with
// Content/Builtin and Audio) and the server stand-in; then the first scene loads and frames run.
public sealed class PartsHost : IDisposable
{
	public GameServer server;

	public PartsHost(string scene)
	{
		EngineHost.Reset();
		string data = Path.Combine(Path.GetTempPath(), "parts-tests-" + Guid.NewGuid().ToString("N"));
		EngineHost.Configure(Path.Combine(data, "data"), Path.Combine(data, "cache"), 1080, 1920);
		server = GameServer.Start(0);
		NetworkService.server = server.url;
		EngineHost.DefineScene("Test");
		EngineHost.DefineScene("Title", typeof(TitleScene));
		EngineHost.DefineScene("Opening", typeof(OpeningScene));
		EngineHost.DefineScene("Myroom", typeof(MyroomScene));
		EngineHost.DefineScene("Maid", typeof(MaidScene));
		EngineHost.DefineScene("Chara", typeof(CharaScene));
		EngineHost.DefineScene("Gacha", typeof(GachaScene));
		EngineHost.DefineScene("Play", typeof(PlayScene));
		EngineHost.DefineScene("Game", typeof(GameScene));
		EngineHost.DefineScene("Transition", typeof(TransisionController));
		EngineHost.DefineScene("UI", typeof(UIController));
		EngineHost.DefineScene("Popup", typeof(PopupController));
		EngineHost.DefineScene("Present", typeof(PresentController));
		EngineHost.SetCount(typeof(MaidScene), "m_Maids", 4);
		EngineHost.SetCount(typeof(PlayScene), "m_PriItems", 3);
		EngineHost.SetCount(typeof(PlayScene), "m_EventTimers", 2);
		EngineHost.SetCount(typeof(UIFooterPuzzle), "m_Buttons", 3);
		EngineHost.SetCount(typeof(UIFooterMyroom), "m_Buttons", 3);
		EngineHost.SetCount(typeof(UIFooterGacha), "m_Buttons", 2);
		EngineHost.SetCount(typeof(UIFooterMaid), "m_Buttons", 2);
		EngineHost.SetCount(typeof(UIFooterLady), "m_Buttons", 1);
		EngineHost.SetCount(typeof(PopupItem), "m_Buttons", 6);
		// Resources the code loads by path: the default sprite material, the help pages of each help category
		Fill(Resources.Load<AssetResource>("materials"), new AssetResource.Items { symbol = "Sprites-Default", asset = Resources.Load<Material>("Sprites-Default") });
		for (int i = 1; i <= 7; i++)
		{
			string path = string.Format("Help/HelpResource{0:D2}", i);
			Fill(Resources.Load<SpriteResource>(path), new SpriteResource.Items { symbol = "0", sprite = Resources.Load<Sprite>(path + "/0") });
		}
		EngineHost.Start(scene, Boot());
		EngineHost.Frames(5);
	}

	public void Dispose()
	{
		server.Stop();
		EngineHost.Reset();
	}

	// Runs frames until the condition holds (HTTP replies arrive on their own threads).
	public static void Until(Func<bool> condition)
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (!condition() && watch.Elapsed.TotalSeconds < 20)
		{
			EngineHost.Frame();
			Thread.Sleep(1);
		}
		Assert.True(condition());
	}

	public static void Login()
	{
		NetworkService.APIEntry("amy");
		Until(() => NetworkService.done);
		var entry = NetworkService.GetParameter<NetworkService.ParamEntry>();
		NetworkService.APILogin(entry.userid, entry.password);
		Until(() => NetworkService.done);
		Assert.True(NetworkService.connected);
	}

	// A prefab as the scene data holds it: a root with the behaviour and its wired parts (made by a scene load).
	public static T Prefab<T>() where T : Component
	{
		EngineHost.DefineScene(typeof(T).Name + "Prefab", typeof(T));
		UnityEngine.SceneManagement.SceneManager.LoadScene(typeof(T).Name + "Prefab", UnityEngine.SceneManagement.LoadSceneMode.Additive);
		EngineHost.Frame();
		return EngineHost.Find(typeof(T).Name).GetComponent<T>();
	}

	public static string PathOf(Component part)
	{
		string path = part.name;
		for (Transform t = part.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	// A wired part the code reads by name (GameObject.raw), as the popup's scene data holds it.
	public static T Part<T>(Component owner, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.parent = owner.transform;
		return go.AddComponent<T>();
	}

	static readonly string[] Drops = { "red", "blue", "green", "yellow", "purple", "pink", "orange", "cyan",
		"white", "black", "item1", "item2", "item3", "item4", "item5", "item6", "item7", "item8", "maid_red",
		"maid_blue", "maid_green", "maid_yellow", "crown_red", "crown_blue", "crown_green", "crown_yellow",
		"change", "change_red", "change_blue", "change_green", "change_yellow", "change_purple", "change_pink",
		"change_orange", "change_cyan", "change_white", "rock1", "rock2", "gel1", "gel2", "gear", "gear_bright",
		"descent", "descent_weight", "clowd", "clear1", "clear2", "chain", "bumper", "bomb", "plus", "strom",
		"pri_longguide", "pri_plusstock", "pri_slowdown", "pri_longguide_sozai", "pri_plusstock_sozai",
		"pri_slowdown_sozai" };

	static GameObject Boot()
	{
		GameObject control = new GameObject("Control");
		control.SetActive(false);
		control.AddComponent<Control>();
		GameObject builtin = Child(Child(control, "Content"), "Builtin");
		RawObject raw = builtin.AddComponent<RawObject>();
		raw.items = new[] {
			Item("sprite", Resources.Load<Material>("sprite")), Item("effect", Resources.Load<Material>("effect")),
			Item("texts", Table<AssetResource>("texts")), Item("itemicon", Table<SpriteResource>("itemicon")),
			Item("lost", Table<PaletteResource>("lost")), Item("improper", Table<GlossaryResource>("improper")),
			Item("princess", Table<SpriteResource>("princess", "form", "face", "dress")),
			Item("bomb", Table<SpriteResource>("bomb", Numbers(15))), Item("tools", Table<SpriteResource>("tools", Numbers(12))),
			Item("drops", Table<SpriteResource>("drops", Drops)),
		};
		GameObject audio = Child(control, "Audio");
		AudioPlayer player = audio.AddComponent<AudioPlayer>();
		// one item per label, in label order
		var items = new System.Collections.Generic.List<AudioItem>();
		for (int i = 0; Enum.IsDefined(typeof(AudioLabel), i); i++)
		{
			var item = new AudioItem();
			item.label = ((AudioLabel)i).ToString();
			item.source = Child(audio, item.label).AddComponent<AudioSource>();
			items.Add(item);
		}
		Set(player, "m_Items", items.ToArray());
		return control;
	}

	static string[] Numbers(int n)
	{
		string[] s = new string[n];
		for (int i = 0; i < n; i++) s[i] = i.ToString();
		return s;
	}

	static void Fill<T>(ScriptableObject table, params T[] items)
	{
		table.GetType().GetField("m_Items", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(table, items);
	}

	static RawObject.Items Item(string symbol, UnityEngine.Object reference)
	{
		return new RawObject.Items { symbol = symbol, reference = reference };
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	static void Set(object target, string name, object value)
	{
		const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
		FieldInfo f = target.GetType().GetField(name, any);
		if (f != null) { f.SetValue(target, value); return; }
		target.GetType().GetProperty(name, any).SetValue(target, value);
	}

	// A table asset (m_Items of {symbol, value}) with a blank value per symbol.
	static T Table<T>(string name, params string[] symbols) where T : ScriptableObject
	{
		T table = (T)ScriptableObject.CreateInstance(typeof(T));
		table.name = name;
		FieldInfo field = typeof(T).GetField("m_Items", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
		Type itemType = field.FieldType.GetElementType();
		Array items = Array.CreateInstance(itemType, symbols.Length);
		for (int i = 0; i < symbols.Length; i++)
		{
			object item = Activator.CreateInstance(itemType);
			foreach (FieldInfo f in itemType.GetFields())
			{
				if (f.Name == "symbol") f.SetValue(item, symbols[i]);
				else if (f.FieldType == typeof(Sprite)) f.SetValue(item, Resources.Load<Sprite>(name + "/" + symbols[i]));
			}
			items.SetValue(item, i);
		}
		field.SetValue(table, items);
		return table;
	}
}
