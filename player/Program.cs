// The start: the host's part of running the game, as Unity's player and the (unwritten) scene data would do it.
// It sets the engine stand-in's folders and screen and the server URL, names the behaviour each scene holds,
// builds the boot object (Control and the parts the code reaches by a fixed path, holding blank assets), loads
// the first scene and runs frames. Host commands come one a line on standard input:
//   send <object path> <method> [<object path>]   tap <x> <y>   drag <x1> <y1> <x2> <y2> <frames>   type <text>
//   key <key>   wait <frames>   quit
// (through a pipe or a file). With no input it runs --frames frames; after the input ends it runs on up to
// --frames frames in all. Game types are looked up by name: one not in the build is skipped.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Player
{
	static readonly Assembly Game = Assembly.Load("Game");

	// Scene name -> the behaviours its roots hold.
	static readonly string[][] Scenes =
	{
		new[] { "Title", "TitleScene" }, new[] { "Opening", "OpeningScene" }, new[] { "Myroom", "MyroomScene" },
		new[] { "Maid", "MaidScene" }, new[] { "Chara", "CharaScene" }, new[] { "Gacha", "GachaScene" },
		new[] { "Play", "PlayScene" }, new[] { "Game", "GameScene" }, new[] { "Transition", "TransisionController" },
		new[] { "UI", "UIController" }, new[] { "Popup", "PopupController" }, new[] { "Present", "PresentController" },
	};

	// A start in a scene other than Title reaches it as the game does (the scenes read the argument their
	// ChangeAsync sets and need the UI overlay loaded: UIController.mode): the boot object wakes in the blank
	// "Boot" scene, where Control brings up the overlays; the player is entered (once per --data, or anew when
	// the server does not know the saved one) and logged in as the Title's user entry and login do, and the user's
	// info is fetched as the Title's way into Myroom does; then the scene's own move starts: the ChangeAsync below (the transition's clip events then come by `send`), else
	// the scene's Change() (GameScene.Change(): room 0, a stage drawn from the stage1 table).
	static readonly System.Collections.Generic.Dictionary<string, Action> Entries = new System.Collections.Generic.Dictionary<string, Action>
	{
		{ "Myroom", () => MyroomScene.ChangeAsync(Control.instance, MyroomScene.Change, null) },
		{ "Maid", () => MaidScene.ChangeAsync(Control.instance) },
		{ "Gacha", () => GachaScene.ChangeAsync(Control.instance) },
		{ "Play", () => PlayScene.ChangeAsync(Control.instance) },
	};

	// Gives the frames run.
	static int Enter(string scene)
	{
		int run = 0;
		while (!EngineHost.quit && run < 600 && EngineHost.Find("PopupController") == null) run += Run(1);
		// a saved user that the server does not know (a restarted stand-in) is entered anew
		for (int login = 0; login < 2 && !EngineHost.quit; login++)
		{
			if (login == 1 || string.IsNullOrEmpty(GlobalInstance.user.id))
			{
				NetworkService.APIEntry("player");
				while (!NetworkService.done && !EngineHost.quit) run += Run(1);
				if (NetworkService.connected) SaveService.Utility.Save(NetworkService.GetParameter<NetworkService.ParamEntry>(), "player");
			}
			NetworkService.APILogin(GlobalInstance.user.id, GlobalInstance.user.pass);
			while (!NetworkService.done && !EngineHost.quit) run += Run(1);
			if (NetworkService.connected) break;
		}
		if (!NetworkService.connected) { Console.Error.WriteLine("login failed: is the server stand-in running at " + NetworkService.server + "?"); return run; }
		SaveService.Utility.Save(NetworkService.GetParameter<NetworkService.ParamLogin>());
		// the packages that a Title run downloaded to this --data folder's cache are bound, as the Title's reload does
		AssetBundleService.LoadMaids(); AssetBundleService.LoadStages(); AssetBundleService.LoadTexts();
		// the user's info that the Title's way in fetches, saves and hands to Myroom (MyroomScene.ChangeAsync), which the
		// way back to Myroom reads
		NetworkService.APIUserInfo();
		while (!NetworkService.done && !EngineHost.quit) run += Run(1);
		var info = NetworkService.GetParameter<NetworkService.ParamUserInfo>();
		if (NetworkService.connected) { SaveService.Utility.Save(info); MyroomScene.SetArgument(0, info); }
		Console.WriteLine("logged in as " + GlobalInstance.user.id + "; entering " + scene);
		Action change;
		if (Entries.TryGetValue(scene, out change)) change();
		else Type(scene + "Scene")?.GetMethod("Change", System.Type.EmptyTypes)?.Invoke(null, null);
		return run;
	}

	// Wired arrays the code indexes by a fixed count: owner type, field, count.
	static readonly object[][] Counts =
	{
		new object[] { "MaidScene", "m_Maids", 4 }, new object[] { "PlayScene", "m_PriItems", 3 },
		new object[] { "PlayScene", "m_EventTimers", 2 }, new object[] { "UIFooterPuzzle", "m_Buttons", 3 },
		new object[] { "UIFooterMyroom", "m_Buttons", 3 }, new object[] { "UIFooterGacha", "m_Buttons", 2 },
		new object[] { "UIFooterMaid", "m_Buttons", 2 }, new object[] { "UIFooterLady", "m_Buttons", 1 },
		new object[] { "PopupItem", "m_Buttons", 6 },
		new object[] { "PopupItemPrincessChange", "m_TitleText", 4 }, new object[] { "PopupItemPrincessChange", "m_BackgroundColor", 4 },
		new object[] { "PopupItemPrincessChange", "m_ProductsBackground", 4 }, new object[] { "PopupItemMaidRankUP", "m_Images", 4 },
		new object[] { "PopupItemSetting", "m_Toggle", 2 }, new object[] { "PopupItemUseTool", "m_LabelSprites", 2 },
		new object[] { "MyroomRanker", "m_BgColors", 5 }, new object[] { "MyroomRanker", "m_RoseColors", 5 },
		new object[] { "PuzzleCrown", "m_EffectColor", 4 }, new object[] { "PuzzleCrown", "m_Header", 3 },
		new object[] { "PuzzleCrown", "m_Tiara", 3 }, new object[] { "PuzzleCrown", "m_Effect", 3 },
		new object[] { "PaletteResource", "m_Items", 13 },
		new object[] { "PlayScene", "m_RouletteTexture1", 2 }, new object[] { "PlayScene", "m_RouletteTexture2", 2 },
		new object[] { "PlayScene", "m_RouletteTexture3", 2 }, new object[] { "PlayScene", "m_RouletteDrops", 12 },
		new object[] { "PlayScene", "m_EventIcons", 7 }, new object[] { "PopupItemResult", "m_ResultGetTiara", 3 },
	};

	// Parts the code reaches by name or path below a wired part (an empty path: the part itself): owner type, field,
	// path, the components. The board's bounds (PuzzleBounds under the puzzle), a maid's trigger that a tap picks
	// (PuzzleMaids.MaidTrigger), the Animators of the drop animations whose play the code reads or starts, the
	// ScaleDirector that shows a crown won (PuzzleCrown.Show).
	static readonly string[][] Parts =
	{
		new[] { "GameScene", "m_Puzzle", "PuzzleBounds", "PuzzleBounds" },
		new[] { "PuzzleMaids+MaidData", "trigger", "", "UnityEngine.BoxCollider" },
		new[] { "DropAnimation", "rock", "", "UnityEngine.Animator" }, new[] { "DropAnimation", "bomb01", "", "UnityEngine.Animator" },
		new[] { "DropAnimation", "light01", "", "UnityEngine.Animator" }, new[] { "DropAnimation", "light02", "", "UnityEngine.Animator" },
		new[] { "DropAnimation", "fire01", "", "UnityEngine.Animator" }, new[] { "DropAnimation", "fire02", "", "UnityEngine.Animator" },
		new[] { "DropAnimation", "bumper", "", "UnityEngine.Animator" }, new[] { "PuzzleCrown", "m_Tiara", "", "ScaleDirector" },
		new[] { "PopupController", "m_PopupItemOK", "title", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemOK", "text", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemOK", "close" },
		new[] { "PopupController", "m_PopupItemEntry", "Text (2)", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemEntry", "Input", "TextInput2D", "UnityEngine.BoxCollider" },
		new[] { "PopupController", "m_PopupItemBackupRestore", "ID/Input", "TextInput2D", "UnityEngine.BoxCollider" },
		new[] { "PopupController", "m_PopupItemBackupRestore", "Password/Input", "TextInput2D", "UnityEngine.BoxCollider" },
		new[] { "PopupController", "m_PopupItemBackupRestore", "ScrollArea", "ScrollArea" },
		new[] { "PopupController", "m_PopupItemBackupStore", "id", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemBackupStore", "pw", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemHeartBuy", "text", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemMail", "text", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemMaidRankUP", "Text_Content01", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemMadeConfirm", "title", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemMadeConfirm", "text", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemMadeBoost", "num", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemMadeBoost", "text", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemRouletteRefresh", "bonus", "UnityEngine.SpriteRenderer" },
		new[] { "PopupController", "m_PopupItemRouletteRefresh", "item", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemRouletteComplete", "bonus", "UnityEngine.SpriteRenderer" },
		new[] { "PopupController", "m_PopupItemRouletteComplete", "item", "LabelText2D" },
		new[] { "PopupController", "m_PopupItemEventClear", "text", "LabelText2D" },
		new[] { "DropAnimation", "tiaralost", "tiara/sprite", "UnityEngine.SpriteRenderer" },
		new[] { "GamePuzzle", "m_LabelGameStart", "start", "AnimationHandling" },
	};

	// Wired parts the code finds by another name than their field's: owner type, field, name. The board's walls,
	// ceiling and floor and the maids' baskets, told apart by name (DropBehaviour.PhysicsSphereCast).
	static readonly string[][] Names =
	{
		new[] { "DropBehaviour", "image", "sprite" },
		new[] { "PuzzleBounds", "m_Left", "left" }, new[] { "PuzzleBounds", "m_Right", "right" },
		new[] { "PuzzleBounds", "m_Top", "up" }, new[] { "PuzzleBounds", "m_Bottom", "down" },
		new[] { "PuzzleMaids+MaidData", "kago1", "rebound" },
	};

	// Wired prefabs: owner type, field, the components the prefab's object holds.
	static readonly string[][] Prefabs =
	{
		new[] { "GamePuzzle", "m_Drop", "DropBehaviour" }, new[] { "PuzzleLaunch", "m_Tracer", "UnityEngine.SpriteRenderer" },
		new[] { "PopupItemEventMaid", "m_JewelboxItem", "PopupItemEventGetItem" },
	};

	// One wired part's scene data, by the part's path. The item prefab of a grid: path, field, components (a
	// button's collider is made in the editor, where ButtonSprite2D runs too).
	static readonly string[][] PartPrefabs =
	{
		new[] { "GachaScene/m_Items", "m_Item", "GachaItemPanel" },
		new[] { "MyroomScene/m_ContentsItems", "m_Item", "ButtonSprite2D", "UnityEngine.BoxCollider", "MyroomRanker" },
		new[] { "PopupController/m_PopupItemMailList/m_Items", "m_Item", "BoundingBox", "PopupItemMailItem" },
		new[] { "PopupController/m_PopupItemJemBuy/m_Products", "m_Item", "ButtonSprite2D", "UnityEngine.BoxCollider", "JemBuyItem" },
		new[] { "PopupController/m_PopupItemJemTrade/m_Products", "m_Item", "ButtonSprite2D", "UnityEngine.BoxCollider", "JemTradeItem" },
		new[] { "PopupController/m_PopupItemPrincessChange/m_Products", "m_Item", "ButtonSprite2D", "UnityEngine.BoxCollider", "PriformItem" },
		new[] { "PopupController/m_PopupItemResult/m_Score", "m_Item", "PopupItemResultGain" },
		new[] { "PopupController/m_PopupItemResult/m_Result", "m_Item", "PopupItemResultGain" },
	};
	// Inspector values: path, field, value. The gacha board's column and row counts (GachaScene indexes its 16
	// panels); the code hides a grid's item prefab before it copies it, the grid shows the copies (m_ItemActivate);
	// the restore popup's rows, ID above Password (each field's tap opens its own keyboard).
	static readonly object[][] Values =
	{
		new object[] { "GachaScene/m_Items", "m_Column", 4 }, new object[] { "GachaScene/m_Items", "m_Row", 4 },
		new object[] { "GachaScene/m_Items", "m_ItemActivate", true }, new object[] { "MyroomScene/m_ContentsItems", "m_ItemActivate", true },
		new object[] { "PopupController/m_PopupItemMailList/m_Items", "m_ItemActivate", true },
		new object[] { "PopupController/m_PopupItemJemBuy/m_Products", "m_ItemActivate", true },
		new object[] { "PopupController/m_PopupItemJemTrade/m_Products", "m_ItemActivate", true },
		new object[] { "PopupController/m_PopupItemPrincessChange/m_Products", "m_ItemActivate", true },
		new object[] { "PopupController/m_PopupItemBackupRestore/ID", "localPosition", new Vector3(0, 100, 0) },
		new object[] { "PopupController/m_PopupItemBackupRestore/Password", "localPosition", new Vector3(0, -100, 0) },
		// The result's four score lines and two gains (PopupItemResult reads elements 0-3 and 0-1).
		new object[] { "PopupController/m_PopupItemResult/m_Score", "m_Column", 1 }, new object[] { "PopupController/m_PopupItemResult/m_Score", "m_Row", 4 },
		new object[] { "PopupController/m_PopupItemResult/m_Result", "m_Column", 1 }, new object[] { "PopupController/m_PopupItemResult/m_Result", "m_Row", 2 },
		// The layout of the Game and Play scenes (members of the engine's parts: layer, localPosition, size...), in
		// the units the code works in: the camera sees 1080 x 1920 about the origin (a pierce shot ends at x ±540).
		// A drop's sphere is half its width (PuzzleHexes.DROPWIDTH 88). The board and its bounds sit 200 up, so that
		// the ceiling (the top row at 538 plus half a drop) meets the launch code's ceiling line (780, 790). The side
		// walls (51 wide and 1800 high as PuzzleBounds sizes them) touch the widest row (±440 plus half a drop) and
		// reach up to the ceiling; the floor lies below the screen's bottom edge; the game-over line is 300 below the
		// board's resting bottom row (538 - 300), where GameOverSpin turns slowest.
		new object[] { "m_Drop/sphere", "radius", 44f },
		new object[] { "GameScene/m_Puzzle/m_Hexes", "localPosition", new Vector3(0, 200, 0) },
		new object[] { "GameScene/m_Puzzle/PuzzleBounds", "localPosition", new Vector3(0, 200, 0) },
		new object[] { "GameScene/m_Puzzle/PuzzleBounds/left", "localPosition", new Vector3(-509.5f, -318, 0) },
		new object[] { "GameScene/m_Puzzle/PuzzleBounds/right", "localPosition", new Vector3(509.5f, -318, 0) },
		new object[] { "GameScene/m_Puzzle/PuzzleBounds/up", "localPosition", new Vector3(0, 632, 0) },
		new object[] { "GameScene/m_Puzzle/PuzzleBounds/up", "size", new Vector3(1080, 100, 74) },
		new object[] { "GameScene/m_Puzzle/PuzzleBounds/down", "localPosition", new Vector3(0, -1210, 0) },
		new object[] { "GameScene/m_Puzzle/PuzzleBounds/down", "size", new Vector3(1080, 100, 74) },
		new object[] { "GameScene/m_Puzzle/PuzzleBounds/left", "layer", LayerMask.NameToLayer("Bounds") },
		new object[] { "GameScene/m_Puzzle/PuzzleBounds/right", "layer", LayerMask.NameToLayer("Bounds") },
		new object[] { "GameScene/m_Puzzle/PuzzleBounds/up", "layer", LayerMask.NameToLayer("Bounds") },
		new object[] { "GameScene/m_Puzzle/PuzzleBounds/down", "layer", LayerMask.NameToLayer("Bounds") },
		new object[] { "GameScene/m_Puzzle/m_GameOver", "localPosition", new Vector3(0, 138, 0) },
		// The four maids, two on each side of the launcher, in the aim band (PuzzleLaunch takes a press between -750
		// and 780 unless it picks a maid's trigger) and in front of the camera's near plane, each with her basket and
		// her trigger; drops falling between the baskets reach the floor.
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Red", "localPosition", new Vector3(-370, -600, 10) },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Blue", "localPosition", new Vector3(-130, -600, 10) },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Green", "localPosition", new Vector3(130, -600, 10) },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Yellow", "localPosition", new Vector3(370, -600, 10) },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Red/rebound", "layer", LayerMask.NameToLayer("Flips") },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Blue/rebound", "layer", LayerMask.NameToLayer("Flips") },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Green/rebound", "layer", LayerMask.NameToLayer("Flips") },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Yellow/rebound", "layer", LayerMask.NameToLayer("Flips") },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Red/rebound", "size", new Vector3(120, 40, 74) },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Blue/rebound", "size", new Vector3(120, 40, 74) },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Green/rebound", "size", new Vector3(120, 40, 74) },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Yellow/rebound", "size", new Vector3(120, 40, 74) },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Red/trigger", "size", new Vector3(200, 200, 1) },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Blue/trigger", "size", new Vector3(200, 200, 1) },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Green/trigger", "size", new Vector3(200, 200, 1) },
		new object[] { "GameScene/m_Puzzle/m_Maids/m_Yellow/trigger", "size", new Vector3(200, 200, 1) },
		// The crowns a face already holds, shown at a round's start at the end of their ScaleDirector's curve (its last
		// key's time): the crown's grow, from nothing to full size.
		new object[] { "GameScene/m_Puzzle/m_Crown/m_Tiara0", "m_Curve", new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.25f, 1, 0, 0)) },
		new object[] { "GameScene/m_Puzzle/m_Crown/m_Tiara1", "m_Curve", new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.25f, 1, 0, 0)) },
		new object[] { "GameScene/m_Puzzle/m_Crown/m_Tiara2", "m_Curve", new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(0.25f, 1, 0, 0)) },
		// The roulette: the wheel faces the camera from in front of it, its collider as wide as the wheel, which
		// turns about its centre.
		new object[] { "PlayScene/m_RouletteCollider", "localPosition", new Vector3(0, 0, 100) },
		new object[] { "PlayScene/m_RouletteCollider", "size", new Vector3(960, 960, 1) },
		new object[] { "PlayScene/m_RouletteCenter", "localPosition", new Vector3(0, 0, 100) },
	};

	// Tables the code loads from Resources by path: path, table type, the symbols it indexes (each a blank asset).
	static readonly string[][] ResourceTables =
	{
		new[] { "materials", "AssetResource", "Sprites-Default" },
		new[] { "Help/HelpResource01", "SpriteResource", "0" }, new[] { "Help/HelpResource02", "SpriteResource", "0" },
		new[] { "Help/HelpResource03", "SpriteResource", "0" }, new[] { "Help/HelpResource04", "SpriteResource", "0" },
		new[] { "Help/HelpResource05", "SpriteResource", "0" }, new[] { "Help/HelpResource06", "SpriteResource", "0" },
		new[] { "Help/TutorialResource01", "SpriteResource", "0" }, new[] { "Help/TutorialResource02", "SpriteResource", "0" },
	};

	// Content/Builtin: name -> table type and the symbols the code reads; stage1 and improper list the lines of
	// their data files (stage2 and stage3 are left out: PuzzleStage falls back to its built-in levels).
	static readonly object[][] Builtin =
	{
		new object[] { "sprite", "UnityEngine.Material" }, new object[] { "effect", "UnityEngine.Material" },
		new object[] { "texts", "AssetResource" }, new object[] { "itemicon", "SpriteResource" },
		new object[] { "lost", "PaletteResource" }, new object[] { "improper", "GlossaryResource" },
		new object[] { "stage1", "AssetResource" },
		new object[] { "princess", "SpriteResource", "form", "face", "dress" },
		new object[] { "bomb", "SpriteResource", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12", "13", "14" },
		new object[] { "tools", "SpriteResource", "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11" },
		new object[] { "drops", "SpriteResource", "red", "blue", "green", "yellow", "purple", "pink", "orange", "cyan",
			"white", "black", "item1", "item2", "item3", "item4", "item5", "item6", "item7", "item8", "maid_red",
			"maid_blue", "maid_green", "maid_yellow", "crown_red", "crown_blue", "crown_green", "crown_yellow",
			"change", "change_red", "change_blue", "change_green", "change_yellow", "change_purple", "change_pink",
			"change_orange", "change_cyan", "change_white", "rock1", "rock2", "gel1", "gel2", "gear", "gear_bright",
			"descent", "descent_weight", "clowd", "clear1", "clear2", "chain", "bumper", "bomb", "plus", "strom",
			"pri_longguide", "pri_plusstock", "pri_slowdown", "pri_longguide_sozai", "pri_plusstock_sozai",
			"pri_slowdown_sozai" },
	};

	public static int Main(string[] args)
	{
		int frames = 120, width = 1080, height = 1920;
		string scene = "Title", server = "http://127.0.0.1:8790/";
		string data = Path.Combine(Path.GetTempPath(), "game-player");
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--frames": frames = int.Parse(args[i + 1]); break;
				case "--scene": scene = args[i + 1]; break;
				case "--data": data = args[i + 1]; break;
				case "--server": server = args[i + 1]; break;
				case "--width": width = int.Parse(args[i + 1]); break;
				case "--height": height = int.Parse(args[i + 1]); break;
				case "--seed": Type("RandomService").GetMethod("Seed").Invoke(null, new object[] { int.Parse(args[i + 1]) }); break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}

		bool enter = scene != "Title" && scene != "Boot";
		Host(enter ? "Boot" : scene, data, server, width, height);

		int run = enter ? Enter(scene) : 0;
		string line = null;
		// Commands come through a pipe or a file; from a terminal the run is just --frames frames.
		TextReader input = Console.IsInputRedirected ? Console.In : TextReader.Null;
		while (!EngineHost.quit && (line = input.ReadLine()) != null)
		{
			string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			if (w[0] == "quit") break;
			if (w[0] == "wait" && w.Length == 2) { run += Run(int.Parse(w[1])); Score(); continue; }
			if (w[0] == "send" && w.Length >= 3)
			{
				Console.WriteLine("send " + w[1] + " " + w[2] + ": " + Send(w[1], w[2], w.Length > 3 ? w[3] : null));
				continue;
			}
			if (w[0] == "type" && w.Length >= 2)
			{
				bool ok = EngineHost.TypeText(line.Trim().Substring(4).Trim());
				Console.WriteLine("type" + (ok ? ": typed" : ": no keyboard open"));
				run += Run(1);
				continue;
			}
			if (w[0] == "key" && w.Length == 2)
			{
				EngineHost.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
				run += Run(1);
				continue;
			}
			if (w[0] == "tap" && w.Length == 3)
			{
				float x = float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture), y = float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture);
				EngineHost.Touch(x, y, true);
				run += Run(3);
				EngineHost.Touch(x, y, false);
				run += Run(1);
				Score();
				continue;
			}
			if (w[0] == "drag" && w.Length == 6)
			{
				float[] p = Array.ConvertAll(w[1..5], v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture));
				int steps = Math.Max(1, int.Parse(w[5]));
				EngineHost.Touch(p[0], p[1], true);
				run += Run(1);
				for (int i = 1; i <= steps; i++)
				{
					EngineHost.Touch(p[0] + (p[2] - p[0]) * i / steps, p[1] + (p[3] - p[1]) * i / steps, true);
					run += Run(1);
				}
				EngineHost.Touch(p[2], p[3], false);
				run += Run(1);
				Score();
				continue;
			}
			Console.Error.WriteLine("unknown command: " + line);
		}
		if (line == null) run += Run(frames - run);
		Console.WriteLine("ran " + run + " frames; scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name
			+ (EngineHost.quit ? "; quit" : "") + "; exceptions logged: " + EngineHost.exceptions);
		return 0;
	}

	// Delivers a button's wired response or a clip's event (EngineHost.Send) where a tap on the button would reach
	// it: not to an inactive object nor to a disabled button (the argument's Clickable). Says what happened.
	public static string Send(string path, string method, string argument)
	{
		GameObject target = EngineHost.Find(path), button = argument != null ? EngineHost.Find(argument) : null;
		if (target == null || (argument != null && button == null)) return "no such object";
		foreach (GameObject go in new[] { target, button })
		{
			if (go != null && !go.activeInHierarchy) return "refused, " + go.name + " is not active";
		}
		Clickable click = button != null ? button.GetComponent<Clickable>() : null;
		if (click != null && click.disable) return "refused, " + button.name + " is disabled";
		return EngineHost.Send(path, method, argument) ? "delivered" : "no receiver";
	}

	// The host's part up to the first scene: folders, screen, server URL, the scene table and the boot object.
	public static void Host(string scene, string data, string server, int width = 1080, int height = 1920)
	{
		EngineHost.Reset();
		EngineHost.Configure(Path.Combine(data, "data"), Path.Combine(data, "cache"), width, height);
		NetworkService.server = server;
		// A scene name not in the table starts with the boot object alone.
		EngineHost.DefineScene(scene);
		foreach (string[] s in Scenes)
		{
			Type t = Type(s[1]);
			EngineHost.DefineScene(s[0], t != null ? new[] { t } : new Type[0]);
		}
		foreach (object[] c in Counts)
		{
			Type t = Type((string)c[0]);
			if (t != null) EngineHost.SetCount(t, (string)c[1], (int)c[2]);
		}
		foreach (string[] p in Parts)
		{
			Type t = Type(p[0]);
			Type[] components = Types(p, 3);
			if (t != null && components != null) EngineHost.SetPart(t, p[1], p[2], components);
		}
		foreach (string[] p in Prefabs)
		{
			Type t = Type(p[0]);
			Type[] components = Types(p, 2);
			if (t != null && components != null) EngineHost.SetPrefab(t, p[1], components);
		}
		foreach (string[] p in PartPrefabs)
		{
			Type[] components = Types(p, 2);
			if (components != null) EngineHost.SetPrefab(p[0], p[1], components);
		}
		foreach (object[] v in Values) EngineHost.SetValue((string)v[0], (string)v[1], v[2]);
		foreach (string[] n in Names)
		{
			Type t = Type(n[0]);
			if (t != null) EngineHost.SetName(t, n[1], n[2]);
		}
		// Resources "materials": its first entry is the default sprite material (Extensions.spritesdefault).
		foreach (string[] r in ResourceTables)
		{
			object table = Table(r[0], Type(r[1]), r, r[0] == "materials" ? typeof(Material) : null);
			if (table != null) EngineHost.SetResource(r[0], (UnityEngine.Object)table);
		}
		EngineHost.Start(scene, Boot());
	}

	static string s_Score, s_Round;

	// In the Game scene, the round's score as it changes: shots fired, drops erased by matches, fallen to the floor
	// and caught by the maids; and the round's stage (the room, stage number and crowns held that the roulette's face
	// gave) with the board's drops other than colours and maid drops (obstacles, items, crowns) by kind and count.
	static void Score()
	{
		if (!GameScene.IsActive() || GameScene.instance == null) return;
		GameScore score = GameScene.instance.score;
		PuzzleMaids maids = GameScene.instance.puzzle.maids;
		string text = "game: shots " + score.shoot + ", erased " + System.Linq.Enumerable.Sum(score.erases)
			+ ", fallen " + System.Linq.Enumerable.Sum(score.falls) + ", caught " + (maids.red + maids.blue + maids.green + maids.yellow);
		if (text != s_Score) Console.WriteLine(s_Score = text);
		GameScene.Argument round = SceneService.argument["Game"] as GameScene.Argument;
		if (round == null) return;
		var kinds = System.Linq.Enumerable.GroupBy(System.Linq.Enumerable.Where(GameScene.instance.puzzle.hexes.gameObject.GetComponentsInChildren<DropBehaviour>(),
			d => d.name.Contains(":") && !d.name.StartsWith("change") && d.identity >= (int)DropBehaviour.Identity.Black), d => (DropBehaviour.Identity)d.identity);
		text = "round: room " + round.room + ", stage " + round.stage + ", tiara " + round.tiara + "; board";
		foreach (var kind in System.Linq.Enumerable.OrderBy(kinds, k => k.Key)) text += " " + kind.Key + " " + System.Linq.Enumerable.Count(kind);
		if (text != s_Round) Console.WriteLine(s_Round = text);
	}


	static readonly System.Diagnostics.Stopwatch Clock = System.Diagnostics.Stopwatch.StartNew();
	static double s_Next;

	// Frames at the device's pace (60 a second), so replies from the server arrive in game time as on a device.
	static int Run(int n)
	{
		int i = 0;
		for (; i < n && !EngineHost.quit; i++)
		{
			EngineHost.Frame();
			Report();
			s_Next = Math.Max(s_Next + 1000.0 / 60.0, Clock.Elapsed.TotalMilliseconds - 100.0);
			double wait = s_Next - Clock.Elapsed.TotalMilliseconds;
			if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(wait));
		}
		return i;
	}

	// The types named from index on, or null when one is not in the build.
	static Type[] Types(string[] names, int from)
	{
		Type[] types = new Type[names.Length - from];
		for (int i = from; i < names.Length; i++)
		{
			types[i - from] = Type(names[i]);
			if (types[i - from] == null) return null;
		}
		return types;
	}

	static string s_Shown;

	// Prints what is on screen when it changes: the active scene, the popups shown with their texts, Myroom's ranking rows,
	// the notices lit and the music playing.
	static void Report()
	{
		string shown = "scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
		GameObject popups = EngineHost.Find("PopupController");
		for (int i = 0; popups != null && i < popups.transform.childCount; i++)
		{
			GameObject popup = popups.transform.GetChild(i).gameObject;
			if (!popup.activeSelf || !popup.name.StartsWith("m_PopupItem")) continue;
			shown += ", popup " + popup.name;
			// the texts it shows (most are blank: the built-in text table is)
			foreach (TextMesh text in popup.GetComponentsInChildren<TextMesh>())
			{
				string shows = (text.text ?? "").Trim();
				if (shows != "") shown += " \"" + shows.Replace("\n", " / ") + "\"";
			}
			// its own numbers, and the lines it shows (a level-up's heart, coin and maid lines)
			foreach (Transform part in popup.transform)
			{
				NumberSprite2D number = part.GetComponent<NumberSprite2D>();
				if (part.gameObject.activeSelf && (number != null || part.name.EndsWith("Root"))) shown += " " + part.name + (number != null ? " " + number.value : "");
			}
		}
		// the header's level and coins as drawn
		GameObject header = EngineHost.Find("UIController/m_Header");
		if (header != null && header.activeInHierarchy)
		{
			shown += ", header";
			foreach (string number in new[] { "m_Rank", "m_CoinCount" })
				shown += " " + number + " " + header.transform.FindChild(number).GetComponent<NumberSprite2D>().value;
		}
		// Myroom's ranking rows as drawn (place, name, score; "own": the row in its own frame), and the notices lit (a
		// dress form's new mark by its form)
		foreach (MyroomRanker ranker in System.Linq.Enumerable.OrderBy(UnityEngine.Object.FindObjectsOfType<MyroomRanker>(), r => r.identity))
			shown += ", ranker " + ranker.transform.FindChild("m_UserRanking").GetComponent<NumberSprite2D>().value + " \""
				+ ranker.transform.FindChild("m_UserName").GetComponent<LabelText2D>().text + "\" " + ranker.transform.FindChild("m_UserScore").GetComponent<NumberSprite2D>().value
				+ (ranker.transform.FindChild("m_MyFrame").gameObject.activeSelf ? " own" : "");
		foreach (Transform notice in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			if (!notice.name.EndsWith("Notice")) continue;
			PriformItem form = notice.parent.GetComponent<PriformItem>();
			shown += ", notice " + (form != null ? "form " + form.form : notice.parent.name + "/" + notice.name);
		}
		GameObject audio = EngineHost.Find("Control/Audio");
		for (int i = 0; audio != null && i < audio.transform.childCount; i++)
		{
			AudioSource music = audio.transform.GetChild(i).GetComponent<AudioSource>();
			if (music != null && music.isPlaying && music.name.StartsWith("Bgm")) shown += ", music " + music.name;
		}
		if (shown != s_Shown) Console.WriteLine(s_Shown = shown);
	}

	static readonly System.Collections.Generic.HashSet<string> Missing = new System.Collections.Generic.HashSet<string>();

	static Type Type(string name)
	{
		Type t = Game.GetType(name) ?? typeof(GameObject).Assembly.GetType(name);
		if (t == null && Missing.Add(name)) Console.Error.WriteLine("note: " + name + " is not in the build; skipped");
		return t;
	}

	static void SetMember(Type type, object target, string name, object value)
	{
		if (type == null) return;
		const BindingFlags any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
		FieldInfo f = type.GetField(name, any);
		if (f != null) { f.SetValue(target, value); return; }
		PropertyInfo p = type.GetProperty(name, any);
		if (p != null) p.SetValue(target, value);
	}

	// Control, inactive until the first scene wakes it, with Content/Builtin (named blank assets and tables) and
	// Audio (an AudioPlayer with one item per AudioLabel, in label order).
	static GameObject Boot()
	{
		GameObject control = new GameObject("Control");
		control.SetActive(false);
		Type type = Type("Control");
		if (type != null) control.AddComponent(type);

		// The camera every scene of the game draws with, reached by its tag (Camera.main), fitted by the Viewport to
		// the 1080 x 1920 view the game's layout is made for.
		GameObject camera = Child(control, "Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographic = true;
		Type viewport = Type("Viewport");
		if (viewport != null)
		{
			Component fit = camera.AddComponent(viewport);
			SetMember(viewport, fit, "m_Width", new Range(1080, 1080));
			SetMember(viewport, fit, "m_Height", new Range(1920, 1920));
		}

		GameObject content = Child(control, "Content");
		GameObject builtin = Child(content, "Builtin");
		Type raw = Type("RawObject");
		if (raw != null)
		{
			Component holder = builtin.AddComponent(raw);
			Type rawItem = raw.GetNestedType("Items");
			Array items = Array.CreateInstance(rawItem, Builtin.Length);
			for (int i = 0; i < Builtin.Length; i++)
			{
				object[] b = Builtin[i];
				object item = Activator.CreateInstance(rawItem);
				SetMember(rawItem, item, "symbol", b[0]);
				SetMember(rawItem, item, "reference", Table((string)b[0], Type((string)b[1]), b));
				items.SetValue(item, i);
			}
			SetMember(raw, holder, "items", items);
		}

		GameObject audio = Child(control, "Audio");
		Type player = Type("AudioPlayer"), itemType = Type("AudioItem"), labels = Type("AudioLabel");
		if (player != null && itemType != null && labels != null)
		{
			Component audioPlayer = audio.AddComponent(player);
			string[] names = Array.FindAll(Enum.GetNames(labels), n => (int)Enum.Parse(labels, n) >= 0);
			Array items = Array.CreateInstance(itemType, names.Length);
			foreach (string n in names)
			{
				object item = Activator.CreateInstance(itemType);
				SetMember(itemType, item, "label", n);
				// one music at a time: the music items stop each other, and the music loops
				SetMember(itemType, item, "exclusive", n.StartsWith("Bgm"));
				AudioSource source = Child(audio, n).AddComponent<AudioSource>();
				source.clip = Resources.Load<AudioClip>("Audio/" + n);
				source.loop = n.StartsWith("Bgm");
				SetMember(itemType, item, "source", source);
				items.SetValue(item, (int)Enum.Parse(labels, n));
			}
			SetMember(player, audioPlayer, "m_Items", items);
		}
		return control;
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	// A blank asset, or a table asset (m_Items of {symbol, value}) listing the given symbols with blank values
	// (of the value field's type, or the given one). A table shipped as a data file beside the game (<name>.txt)
	// lists its lines instead, symbols "0", "1", ...: a word a line (improper), or a stage a line (stage1).
	static object Table(string name, Type type, object[] entry, Type valueType = null)
	{
		if (type == null) return null;
		if (!typeof(ScriptableObject).IsAssignableFrom(type)) return Resources.Load("Builtin/" + name, type);
		ScriptableObject table = ScriptableObject.CreateInstance(type);
		table.name = name;
		FieldInfo field = type.GetField("m_Items", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
		Type itemType = field.FieldType.GetElementType();
		string file = Path.Combine(AppContext.BaseDirectory, name + ".txt");
		string[] lines = File.Exists(file) ? File.ReadAllLines(file) : null;
		Array items = Array.CreateInstance(itemType, lines != null ? lines.Length : entry.Length - 2);
		for (int i = 0; i < items.Length; i++)
		{
			object item = Activator.CreateInstance(itemType);
			foreach (FieldInfo f in itemType.GetFields())
			{
				if (f.Name == "symbol") f.SetValue(item, lines != null ? i.ToString() : entry[i + 2]);
				else if (lines != null && f.FieldType == typeof(string)) f.SetValue(item, lines[i]);
				else if (lines != null) f.SetValue(item, Stage(name + "/" + i, lines[i]));
				else if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) f.SetValue(item, Resources.Load("Builtin/" + name + "/" + entry[i + 2], valueType ?? f.FieldType));
			}
			items.SetValue(item, i);
		}
		field.SetValue(table, items);
		return table;
	}

	// A stage as PuzzleHexes.StageLoad reads it: its codes, eleven to a line of the board, separated by spaces or commas.
	static StageDataResource Stage(string name, string codes)
	{
		StageDataResource stage = (StageDataResource)ScriptableObject.CreateInstance(typeof(StageDataResource));
		stage.name = name;
		SetMember(typeof(StageDataResource), stage, "m_Parameter", Array.ConvertAll(codes.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries), int.Parse));
		return stage;
	}
}
