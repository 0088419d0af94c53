using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The debug prompt and inspector as a caller uses them, the scene components across a scene change, and the
// launcher's trace path on Line3.
public class DebugTests
{
	// A caller's handler: "speed [rate <float>] [times <int>] [mode <word>]" answers the values read, other lines nothing.
	class SpeedPrompt : IDebugPrompt
	{
		public object Command(string command)
		{
			DebugPrompt.Parser parser = new DebugPrompt.Parser(command);
			if (!parser.Find("speed", 0)) return null;
			float rate = 1f;
			int times = 1;
			string mode = "none";
			parser.GetFloat("rate", ref rate);
			parser.GetInt("times", ref times);
			parser.GetString("mode", ref mode);
			return rate + "/" + times + "/" + mode;
		}
	}

	class AnyPrompt : IDebugPrompt
	{
		public object Command(string command) { return "any"; }
	}

	[Fact]
	public void ThePromptParsesArgumentsAndTheFirstRegisteredAnswerWins()
	{
		EngineHost.Reset();
		// nothing registered yet (no Clear either): no answer
		Assert.Null(DebugPrompt.Enter("speed rate 2"));

		DebugPrompt.Regist(new SpeedPrompt());
		DebugPrompt.Regist(new AnyPrompt());
		// words split on runs of spaces and tabs, lowercased; a bad number leaves the default
		Assert.Equal("1.5/1/fast", DebugPrompt.Enter("Speed  RATE\t1.5 times x mode Fast"));
		Assert.Equal("any", DebugPrompt.Enter("fps 30"));

		DebugPrompt.Clear();
		Assert.Null(DebugPrompt.Enter("speed"));
	}

	[Fact]
	public void TheInspectorOpensShowsMonitoredValuesAndMetersAndCloses()
	{
		EngineHost.Reset();
		DebugInspector.Clear();
		GameObject camera = new GameObject("Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<Viewport>();
		EngineHost.Frame();

		// a value sent before the window opens is drawn when it opens
		DebugInspector.Monitor("hp", 3);
		DebugInspector.OpenWindow();
		Assert.True(DebugInspector.IsOpened());
		DebugInspector.Meter("power", 3);
		DebugInspector.Monitor("list", new List<int> { 1, 2 });
		DebugInspector.Monitor("hp", null);

		GameObject window = EngineHost.Find("Camera/~DebugInspector");
		string[] lines = window.GetComponentsInChildren<TextMesh>().Select(t => t.text).ToArray();
		Assert.Equal(new[] { "hp : null", "power : |||", "list : 1,2" }, lines);

		DebugInspector.CloseWindow();
		Assert.False(DebugInspector.IsOpened());
		DebugInspector.Clear();
		EngineHost.Frame();
		Assert.Null(EngineHost.Find("Camera/~DebugInspector"));
	}

	[Fact]
	public void PrefabProviderAndDontDestroyObjectAcrossASceneChange()
	{
		EngineHost.Reset();
		EngineHost.DefineScene("Myroom", typeof(PrefabProvider));
		EngineHost.DefineScene("Maid", typeof(Tweener));
		GameObject keeper = new GameObject("Keeper");
		keeper.AddComponent<DontDestroyObject>();
		GameObject loose = new GameObject("Loose");

		// the scene's provider makes a copy of its wired prefab while active, and drops it when made inactive
		SceneManager.LoadScene("Myroom");
		EngineHost.Frame();
		PrefabProvider provider = EngineHost.Find("PrefabProvider").GetComponent<PrefabProvider>();
		GameObject copy = provider.provide;
		Assert.NotNull(copy);
		Assert.NotSame(provider.prefab, copy);
		Assert.Equal(provider.prefab.name, copy.name);
		Assert.Same(provider.transform, copy.transform.parent);
		provider.gameObject.SetActive(false);
		EngineHost.Frame();
		Assert.True(copy == null);
		provider.gameObject.SetActive(true);
		copy = provider.provide;
		Assert.True(copy != null);

		SceneManager.LoadScene("Maid");
		EngineHost.Frames(2);
		Assert.True(provider == null);
		Assert.True(copy == null);
		Assert.NotNull(EngineHost.Find("Tweener"));
		Assert.True(loose == null);
		Assert.True(keeper != null);
		Assert.NotNull(keeper.GetComponent<DontDestroyObject>());
	}

	[Fact]
	public void Line3FollowsTheLaunchersReflectedTracePath()
	{
		EngineHost.Reset();
		// as PuzzleLaunch fills its 16 points: the start, a bounce off the right wall, the end, then the end repeated
		Line3 line = new Line3(16);
		line.points[0] = new Vector3(0, 0, 0);
		line.points[1] = new Vector3(30, 40, 0);
		for (int i = 2; i < 16; i++) line.points[i] = new Vector3(0, 80, 0);

		Assert.Equal(100f, line.length, 3);
		Assert.Equal(new Vector3(15, 20, 0), Line3.LerpLength(line, 25f));
		Assert.Equal(new Vector3(15, 60, 0), Line3.LerpLength(line, 75f));
		Assert.Equal(new Vector3(0, 80, 0), Line3.LerpLength(line, 120f));
		Assert.Equal(new Vector3(30, 40, 0), Line3.Lerp(line, 0.5f));
	}
}
