using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

// The scene tests' host: the server stand-in, then the game started as the player starts it (Player.Host: the
// scene table, the boot object, the first scene) on a fresh data folder; frames run.
public sealed class PartsHost : IDisposable
{
	public GameServer server;

	public PartsHost(string scene)
	{
		server = GameServer.Start(0);
		// StorageService keeps the first folders it is given (a device's never change): forget them for this one
		typeof(StorageService).GetField("_doc", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Player.Host(scene, Path.Combine(Path.GetTempPath(), "parts-tests-" + Guid.NewGuid().ToString("N")), server.url);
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

	// A round started and cleared with that score, as the Game scene sends them.
	public static void Clear(GameScore score)
	{
		NetworkService.APIPuzzleStart(false, false, false);
		Until(() => NetworkService.done);
		NetworkService.APIPuzzleResult(score);
		Until(() => NetworkService.done);
	}

	// On the Title, a player who has accepted the terms: a tap runs the content check, the download and the binding
	// of the packages.
	public static void Download()
	{
		GlobalInstance.user.terms = true;
		Assert.True(EngineHost.Send("TitleScene", "OnClickTapStart", "TitleScene"));
		Until(() => NetworkService.Hint("DOWNLOADED") == "1");
	}

	public static string PathOf(Component part)
	{
		string path = part.name;
		for (Transform t = part.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return path;
	}

	// A wired part the code reads by name (GameObject.raw), as the player's scene data holds it.
	public static T Part<T>(Component owner, string name) where T : Component
	{
		T part = owner.gameObject.raw<T>(name);
		Assert.NotNull(part);
		return part;
	}

	// A popup of the PopupController as the player's scene data wires it, by its field's name.
	public static T Popup<T>(string field) where T : PopupItem
	{
		object controller = EngineHost.Find("PopupController").GetComponent<PopupController>();
		return (T)typeof(PopupController).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller);
	}

	// Presses the popup's index-th button (its wired response, OnClickButtons), then runs two frames.
	public static void Press(PopupItem popup, int index)
	{
		var buttons = (ButtonSprite2D[])typeof(PopupItem).GetField("m_Buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(popup);
		Assert.True(EngineHost.Send(PathOf(popup), "OnClickButtons", PathOf(buttons[index])));
		EngineHost.Frames(2);
	}
}
