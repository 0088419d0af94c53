using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// The HUD components and the input chain as the scenes use them: touchpad -> pickup -> Clickable ->
// the handler on the response target, meshes and sprites computed from the values set, a grid
// recycled in a clipped scroll area, and the label and number directors.
public class HudTests
{
	// Runs the touchpad service first in each frame, as Control's ApplicationService does.
	[DefaultExecutionOrder(-1000)]
	public class Services : MonoBehaviour
	{
		static void Call(string method)
		{
			typeof(TouchpadService).GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		}
		void Awake() { Call("Awake"); }
		void Update() { Call("Update"); }
	}

	public class Receiver : MonoBehaviour
	{
		public List<GameObject> clicks = new List<GameObject>();
		public List<string> animated = new List<string>();
		void OnClickButtons(GameObject arg) { clicks.Add(arg); }
		void OnAnimatedLabel(AnimationHandling arg) { animated.Add(arg.symbol); }
	}

	// The scene data that the editor would hold: a serialized private field.
	static void Wire(object component, string field, object value)
	{
		component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(component, value);
	}

	// A 1080x1920 screen seen by an orthographic camera at one pixel per unit, centred on the origin.
	static Camera World()
	{
		EngineHost.Reset();
		var camera = new GameObject("Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		var cam = camera.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = Screen.height / 2f;
		new GameObject("Services").AddComponent<Services>();
		// The built-in table holding the default sprite material that the mesh-drawn components use.
		Wire(Resources.Load<AssetResource>("materials"), "m_Items", new[] { new AssetResource.Items { symbol = "Sprites-Default", asset = Resources.Load<Material>("Sprites-Default") } });
		return cam;
	}

	static void Tap(float x, float y)
	{
		EngineHost.Touch(x, y, true);
		EngineHost.Frames(2);
		EngineHost.Touch(x, y, false);
		EngineHost.Frames(2);
	}

	static Sprite Strip(int width, int height, Rect rect, Vector2 pivot)
	{
		return Sprite.Create(new Texture2D(width, height), rect, pivot, 1f);
	}

	[Fact]
	public void DrawImageNumberLabelGauge()
	{
		World();

		var image = new GameObject("Image").AddComponent<ImageSprite2D>();
		image.sprite = Strip(64, 32, new Rect(0, 0, 64, 32), new Vector2(0.5f, 0.5f));
		image.type = ImageSprite2D.ImageType.Fill;
		image.width = 200;
		image.height = 100;
		EngineHost.Frame();
		Assert.Equal(new Vector3(200, 100, 0), image.GetComponent<MeshFilter>().sharedMesh.bounds.size);

		// Ten 16x32 digits side by side in one texture: 305 draws the digits 5, 0, 3 from the right.
		var number = new GameObject("Number").AddComponent<NumberSprite2D>();
		var digits = new Texture2D(160, 32);
		for (int i = 0; i < 10; i++)
		{
			number.number[i] = Sprite.Create(digits, new Rect(i * 16, 0, 16, 32), new Vector2(0.5f, 0.5f), 1f);
		}
		number.digit = 3;
		number.value = 305;
		EngineHost.Frame();
		Vector2[] uv = number.GetComponent<MeshFilter>().sharedMesh.uv;
		for (int quad = 0; quad < 3; quad++)
		{
			float left = Mathf.Min(Mathf.Min(uv[quad * 4].x, uv[quad * 4 + 1].x), Mathf.Min(uv[quad * 4 + 2].x, uv[quad * 4 + 3].x));
			Assert.Equal(new[] { 0.5f, 0.0f, 0.3f }[quad], left, 4);
		}

		var label = new GameObject("Label").AddComponent<LabelText2D>();
		label.password = true;
		label.text = "secret";
		Assert.Equal("secret", label.text);
		Assert.Equal("******", label.GetComponent<TextMesh>().text);

		// A bar pinned at its left end: 30 of 120 crops it to a quarter of its width.
		var holder = new GameObject("Gauge");
		holder.SetActive(false);
		var gauge = holder.AddComponent<GaugeSprite2D>();
		Wire(gauge, "m_Sprite", Strip(200, 20, new Rect(0, 0, 200, 20), new Vector2(0f, 0.5f)));
		holder.SetActive(true);
		gauge.max = 120;
		gauge.value = 30;
		Sprite shown = gauge.GetComponent<SpriteRenderer>().sprite;
		Assert.Equal(new Rect(0, 0, 50, 20), shown.rect);
	}

	[Fact]
	public void GridRecycledInClippedScrollAreaScrollsWithinLimits()
	{
		World();

		// A 100x300 window at the origin showing rows 100 high; ten rows, five cells recycled.
		var list = new GameObject("List");
		var clip = list.AddComponent<ClippingMask>();
		Wire(clip, "m_Bounds", new Bounds(Vector3.zero, new Vector3(100, 300, 1)));
		var territory = list.AddComponent<BoxCollider>();
		territory.size = new Vector3(100, 300, 1);
		var content = new GameObject("Content");
		content.transform.parent = list.transform;
		var scroll = list.AddComponent<ScrollArea>();
		Wire(scroll, "m_Territory", territory);
		scroll.control = new ScrollArea.Controller { transform = content.transform };

		var item = new GameObject("Item");
		Wire(item.AddComponent<BoundingBox>(), "m_Bounds", new Bounds(Vector3.zero, new Vector3(100, 100, 1)));
		var grid = new GameObject("Grid").AddComponent<GridAnchor>();
		grid.transform.parent = content.transform;
		grid.transform.localPosition = new Vector3(0, 100, 0);
		grid.item = item;
		grid.vertical = -100;

		var built = new List<int>();
		scroll.control.verticalTo = (10 - 3) * 100f;
		item.SetActive(false);
		grid.row = 10;
		grid.column = 1;
		grid.ResizeWithScrollAndClip(5, scroll, clip, (g, cell, c, r) => built.Add(r));
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, built);
		EngineHost.Frame();

		// Dragging up by 250 (screen pixels) scrolls the content up by 250: rows from 2 on are in view.
		built.Clear();
		EngineHost.Touch(540, 830, true);
		EngineHost.Frames(2);
		for (int y = 880; y <= 1080; y += 50)
		{
			EngineHost.Touch(540, y, true);
			EngineHost.Frame();
		}
		Assert.Equal(250f, scroll.value.y, 3);
		Assert.Equal(250f, content.transform.localPosition.y, 3);
		Assert.Contains(6, built);
		Assert.Equal(2, grid.root.GetChild(0).localPosition.y / -100f, 3);

		// Further drags stop at the limit: the last row is reached and nothing passes it.
		for (int drag = 0; drag < 4; drag++)
		{
			EngineHost.Touch(540, 830, false);
			EngineHost.Frames(2);
			EngineHost.Touch(540, 830, true);
			EngineHost.Frames(2);
			EngineHost.Touch(540, 1080, true);
			EngineHost.Frames(2);
		}
		EngineHost.Touch(540, 1080, false);
		EngineHost.Frames(30);
		Assert.Equal(700f, scroll.value.y, 3);
		Assert.Equal(1f, scroll.amount.y, 3);
		Assert.Contains(9, built);
		Assert.DoesNotContain(10, built);
	}

	[Fact]
	public void TapPicksButtonAndSendsItsActionUnlessDisabledOrOutsideItsContext()
	{
		Camera camera = World();
		var target = new GameObject("Scene").AddComponent<Receiver>();

		// A 200x100 button at (0, 200): screen (540, 1160).
		var context = new GameObject("Context").AddComponent<HUDContext>();
		var button = new GameObject("Button").AddComponent<ButtonSprite2D>();
		button.transform.parent = context.transform;
		button.transform.position = new Vector3(0, 200, 0);
		button.GetComponent<BoxCollider>().size = new Vector3(200, 100, 1);
		button.SetEvent(camera, target.gameObject, null, new Clickable.Action { trigger = Clickable.Action.Trigger.Click, method = "OnClickButtons" });
		EngineHost.Frame();

		Tap(300, 300);
		Assert.Empty(target.clicks);
		Tap(600, 1150);
		Assert.Equal(new[] { button.gameObject }, target.clicks);

		button.disable = true;
		Tap(600, 1150);
		Assert.Single(target.clicks);
		button.disable = false;

		// The context shows only the top half of the button: a hit on the bottom half is refused.
		Wire(context, "m_Bounds", true);
		Wire(context, "m_BoundsBox", new Bounds(new Vector3(0, 250, 0), new Vector3(200, 100, 10)));
		Tap(600, 1130);
		Assert.Single(target.clicks);
		Tap(600, 1190);
		Assert.Equal(2, target.clicks.Count);
	}

	[Fact]
	public void LabelDirectorTypesOutNumberDirectorCountsUpAnimatedLabelReports()
	{
		World();

		// GamePuzzle's start label: its (1 s) animation's end is reported to the puzzle above it.
		var puzzle = new GameObject("Puzzle").AddComponent<Receiver>();
		var start = new GameObject("Start");
		start.transform.parent = puzzle.transform;
		start.SetActive(false);
		start.AddComponent<Animator>();
		Wire(start.AddComponent<AnimationHandling>(), "m_Symbol", "start");
		start.SetActive(true);
		EngineHost.Frames(30);
		Assert.Empty(puzzle.animated);
		EngineHost.Frames(40);
		Assert.Equal(new[] { "start" }, puzzle.animated);

		// 0.02 s a character at 60 frames a second.
		var label = new GameObject("Label").AddComponent<LabelText2D>();
		var typing = label.gameObject.AddComponent<LabelDirector>();
		typing.Play("Hello");
		EngineHost.Frames(3);
		Assert.Equal("He", label.text);
		Assert.False(typing.finish);
		EngineHost.Frames(4);
		Assert.Equal("Hello", label.text);
		Assert.True(typing.finish);

		// Counting 60 a second from 0 to 10: one a frame.
		var number = new GameObject("Number").AddComponent<NumberSprite2D>();
		var counting = number.gameObject.AddComponent<NumberDirector>();
		counting.countup = true;
		Wire(counting, "m_CountupType", NumberDirector.CountType.Fixed);
		Wire(counting, "m_CountupValue", 60f);
		EngineHost.Frame();
		number.value = 10;
		EngineHost.Frames(5);
		Assert.InRange(NumberSprite2D.Utility.GetInternalValue(number), 3, 6);
		Assert.False(counting.finish);
		EngineHost.Frames(10);
		Assert.Equal(10, NumberSprite2D.Utility.GetInternalValue(number));
		Assert.True(counting.finish);

		// A later value counts again, here over a quarter of a second (Time), and ends there.
		Wire(counting, "m_CountupType", NumberDirector.CountType.Time);
		Wire(counting, "m_CountupValue", 0.25f);
		number.value = 20;
		Assert.False(counting.finish);
		EngineHost.Frames(20);
		Assert.Equal(20, NumberSprite2D.Utility.GetInternalValue(number));
		Assert.True(counting.finish);
	}
}
