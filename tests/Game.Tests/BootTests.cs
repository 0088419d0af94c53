using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The boot job through Control, started as the player starts it.
public class BootTests : IDisposable
{
	readonly string m_Data = Path.Combine(Path.GetTempPath(), "game-tests-boot-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(m_Data)) Directory.Delete(m_Data, true);
	}

	[Fact]
	public void BootRunsServicesInOrderUpdatesThemEachFrameAndEscapeQuits()
	{
		// A first run saves a name; a second boot on the same folder reads it back, which holds only when
		// GlobalInstance is Ready before SaveService loads into it (registration order).
		Player.Host("Title", m_Data, "http://127.0.0.1:1/");
		EngineHost.Frames(2);
		GlobalInstance.user.name = "first run";
		SaveService.Save(SaveType.Profile);

		Player.Host("Title", m_Data, "http://127.0.0.1:1/");
		EngineHost.Frames(3);
		Assert.Equal("first run", GlobalInstance.user.name);

		// SceneService woke before Ready: Control's start found the scene stack seeded and pushed the overlays.
		Assert.True(SceneManager.GetSceneByName("Transition").isLoaded);
		Assert.True(SceneManager.GetSceneByName("UI").isLoaded);
		Assert.True(SceneManager.GetSceneByName("Popup").isLoaded);

		// Each frame reaches the services' Update: the touchpad follows the touch frame by frame.
		EngineHost.Touch(100, 200, true);
		EngineHost.Frame();
		Assert.Equal(new Vector2(100, 200), TouchpadService.position);
		Assert.True(TouchpadService.stateDown);
		EngineHost.Touch(100, 200, false);
		EngineHost.Frames(2);
		Assert.False(TouchpadService.stateDown);

		// The device's back button (Escape) quits.
		Assert.False(EngineHost.quit);
		EngineHost.Key(KeyCode.Escape);
		EngineHost.Frame();
		Assert.True(EngineHost.quit);
	}
}
