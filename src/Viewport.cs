/*
 * Fits a camera's logical view size into configured width and height ranges and keeps it fitted as
 * the screen changes. Start records the clip planes and calls resetViewport, which picks width and
 * height, sets orthographic size and clip planes, then sizes the camera rect in
 * internalApplyAndroid. Outside full-screen mode the view is letterboxed, and a child "~WindowBox"
 * camera clears the bars to a colour and fills them with an image, either in OnPostRender or as
 * tiled sprites. Update reruns resetViewport when a setter marks m_Dirty or the screen size leaves
 * m_UpdateSize.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[AddComponentMenu("GameFramework/View/Viewport")]
public class Viewport : MonoBehaviour
{
	/// <summary>
	/// Sets how the border image fills the bars: None draws nothing, Stretch maps the image once
	/// per bar, and Tiling repeats it at its pixel size.
	/// </summary>
	private enum WindowImageType
	{
		None,
		Stretch,
		Tiling
	}

	[Serializable]
	private class WindowBox
	{
		/// <summary>
		/// These rects are filled at runtime by calcWindowBoxTexCoords. Positions are screen pixels
		/// with y growing downward, and coords are texture UVs.
		/// </summary>
		[NonSerialized]
		public Rect ltPosition = default(Rect);

		[NonSerialized]
		public Rect ltCoords = default(Rect);

		[NonSerialized]
		public Rect rbPosition = default(Rect);

		[NonSerialized]
		public Rect rbCoords = default(Rect);

		public Color color = Color.black;

		public Texture image;

		public Viewport.WindowImageType type;

		public float depth;

		[Tooltip("写真撮影の機能を使うとOnGUIで表示されるはずのテクスチャが真っ黒になるのでスプライトを敷き詰めて同様の機能を再現する")]
		public bool spriteMode;

		public string spriteModeLayer = string.Empty;
	}

	/// <summary>
	/// Sits on the border camera and draws both bar images after it renders, reading the rects from
	/// its Viewport; Load must run first.
	/// </summary>
	private class WindowBoxBehaviour : MonoBehaviour
	{
		private Viewport m_Viewport;

		public void Load(Viewport viewport)
		{
			m_Viewport = viewport;
		}

		private void OnPostRender()
		{
			if (m_Viewport.m_WindowBox != null && m_Viewport.m_WindowSetting != null && m_Viewport.m_WindowSetting.image != null && m_Viewport.m_WindowSetting.type != Viewport.WindowImageType.None)
			{
				if (m_Viewport.m_WindowSetting.spriteMode)
				{
					return;
				}
				GL.PushMatrix();
				// Loading a pixel matrix with top 0 makes y grow downward from the top-left, which
				// matches the position rects.
				GL.LoadPixelMatrix(0f, Screen.width, Screen.height, 0f);
				Graphics.DrawTexture(m_Viewport.m_WindowSetting.ltPosition, m_Viewport.m_WindowSetting.image, m_Viewport.m_WindowSetting.ltCoords, 0, 0, 0, 0);
				Graphics.DrawTexture(m_Viewport.m_WindowSetting.rbPosition, m_Viewport.m_WindowSetting.image, m_Viewport.m_WindowSetting.rbCoords, 0, 0, 0, 0);
				GL.PopMatrix();
			}
		}
	}

	private GameObject m_WindowBox;

	private Vector2 m_UpdateSize;

	/// <summary>
	/// The camera's clip planes as captured once in Start. resetViewport derives the live planes
	/// from these, so repeated fill-rate divisions never compound.
	/// </summary>
	private Range m_NearFar;

	private float m_FillStretch;

	private bool m_Dirty;

	[SerializeField]
	private bool m_FullScreen;

	[SerializeField]
	private bool m_PriorAspect;

	[SerializeField]
	private bool m_PriorFillRate;

	[SerializeField]
	private Range m_Width = default(Range);

	[SerializeField]
	private Range m_Height = default(Range);

	[SerializeField]
	private Viewport.WindowBox m_WindowSetting;

	private bool _start;

	public bool fullScreen
	{
		get
		{
			return m_FullScreen;
		}
		set
		{
			if (m_FullScreen != value)
			{
				m_FullScreen = value;
				m_Dirty = true;
			}
		}
	}

	public bool priorAspect
	{
		get
		{
			return m_PriorAspect;
		}
		set
		{
			if (m_PriorAspect != value)
			{
				m_PriorAspect = value;
				m_Dirty = true;
			}
		}
	}

	public bool priorFillRate
	{
		get
		{
			return m_PriorFillRate;
		}
		set
		{
			if (m_PriorFillRate != value)
			{
				m_PriorFillRate = value;
				m_Dirty = true;
			}
		}
	}

	public float width { get; private set; }

	public float height { get; private set; }

	public float aspect { get; private set; }

	public Rect range
	{
		get
		{
			return new Rect(m_Width.min, m_Height.min, m_Width.length, m_Height.length);
		}
	}

	public float density
	{
		get
		{
			// Screen pixels per logical unit. Full screen averages the two axes; otherwise the
			// smaller wins. For example, 1920x1080 over 960x640 gives 2 and 1.6875, so 1.6875.
			float densityX = Screen.width / width;
			float densityY = Screen.height / height;
			if (fullScreen)
			{
				return (densityX + densityY) / 2f;
			}
			return Mathf.Min(densityX, densityY);
		}
	}

	public float fillrateStretch
	{
		get
		{
			if (m_PriorFillRate)
			{
				return m_FillStretch;
			}
			return 1f;
		}
	}

	public Rect lcdScreen { get; private set; }

	public Vector2 lcdDensity
	{
		get
		{
			float densityX = Screen.width / width;
			float densityY = Screen.height / height;
			if (fullScreen)
			{
				return new Vector2(densityX, densityY);
			}
			float fitDensity = Mathf.Min(densityX, densityY);
			return new Vector2(fitDensity, fitDensity);
		}
	}

	private void Start()
	{
		if (_start)
		{
			return;
		}
		_start = true;
		m_Width.Normalize();
		m_Height.Normalize();
		Camera viewCamera = GetComponent<Camera>();
		// Stored before resetViewport, which may overwrite the camera's planes with scaled values.
		m_NearFar.min = viewCamera.nearClipPlane;
		m_NearFar.max = viewCamera.farClipPlane;
		resetViewport();
	}

	private void Update()
	{
		if (isDirty())
		{
			resetViewport();
		}
	}

	private bool isDirty()
	{
		if (m_Dirty)
		{
			return true;
		}
		if (Screen.width != m_UpdateSize.x)
		{
			return true;
		}
		if (Screen.height != m_UpdateSize.y)
		{
			return true;
		}
		return false;
	}

	private void calcWindowBoxTexCoords()
	{
		// Runs only when the border object, settings, an image and a draw type all exist;
		// otherwise the previous rects stay.
		if (m_WindowBox != null && m_WindowSetting != null && m_WindowSetting.image != null && m_WindowSetting.type != Viewport.WindowImageType.None)
		{
			Camera viewCamera = GetComponent<Camera>();
			if (Screen.width == viewCamera.pixelWidth && Screen.height == viewCamera.pixelHeight)
			{
				m_WindowSetting.ltPosition = new Rect(0f, 0f, 0f, 0f);
				m_WindowSetting.ltCoords = new Rect(0f, 0f, 0f, 0f);
				m_WindowSetting.rbPosition = new Rect(0f, 0f, 0f, 0f);
				m_WindowSetting.rbCoords = new Rect(0f, 0f, 0f, 0f);
			}
			else
			{
				// An axis where the camera is smaller gets half the gap, and an equal axis spans
				// the whole screen. For example, a 1920x1080 screen with a 1440x1080 camera gives
				// 240x1080 bars at x 0 and x 1680.
				float barWidth = (Screen.width != viewCamera.pixelWidth) ? ((Screen.width - viewCamera.pixelWidth) / 2f) : Screen.width;
				float barHeight = (Screen.height != viewCamera.pixelHeight) ? ((Screen.height - viewCamera.pixelHeight) / 2f) : Screen.height;
				// Tiling repeats the image once per image-width of bar, so a 240-pixel bar with a
				// 120-pixel image gives a U range of 2; Stretch uses 1.
				float tileU = (m_WindowSetting.type != Viewport.WindowImageType.Stretch) ? (barWidth / m_WindowSetting.image.width) : 1f;
				float tileV = (m_WindowSetting.type != Viewport.WindowImageType.Stretch) ? (barHeight / m_WindowSetting.image.height) : 1f;
				m_WindowSetting.ltPosition = new Rect(0f, 0f, barWidth, barHeight);
				m_WindowSetting.ltCoords = new Rect(0f, 0f, tileU, tileV);
				m_WindowSetting.rbPosition = new Rect(Screen.width - barWidth, Screen.height - barHeight, barWidth, barHeight);
				m_WindowSetting.rbCoords = new Rect(0f, 0f, tileU, tileV);
			}
		}
	}

	private void tilingWindowBoxSprite(GameObject root, string layer, Texture image)
	{
		// Old tiles are removed first so that repeated resets do not stack copies.
		if (root.transform.childCount > 0)
		{
			HierarchyService.ClearChild(root);
		}
		Camera borderCamera = root.GetComponent<Camera>();
		Rect pixelRect = borderCamera.pixelRect;
		root.layer = LayerMask.NameToLayer(layer);
		borderCamera.cullingMask = LayerMask.GetMask(new string[]
		{
			layer
		});
		// The tiles cover twice the camera's pixel size in each direction, starting at minus its
		// width and height. For example, 1920x1080 with a 240x240 image gives 16 by 9 tiles.
		int tilesX = (int)MathHelper.Ceil(pixelRect.width * 2f / image.width);
		int tilesY = (int)MathHelper.Ceil(pixelRect.height * 2f / image.height);
		for (int i = 0; i < tilesX; i++)
		{
			for (int j = 0; j < tilesY; j++)
			{
				GameObject tile = new GameObject(string.Concat(new object[]
				{
					i,
					":",
					j
				}));
				SpriteRenderer spriteRenderer = tile.AddComponent<SpriteRenderer>();
				tile.layer = root.layer;
				tile.transform.parent = root.transform;
				// Each sprite has a bottom-left pivot and one unit per pixel, and is placed one
				// unit short of the far clip plane so it stays in range.
				tile.transform.localPosition = new Vector3((float)i * (float)image.width - pixelRect.width, (float)j * (float)image.height - pixelRect.height, root.transform.localPosition.z + borderCamera.farClipPlane - 1f);
				spriteRenderer.sprite = Sprite.Create((Texture2D)image, new Rect(0f, 0f, image.width, image.height), Vector2.zero, 1f);
			}
		}
	}

	private void internalApplyIPhone()
	{
		internalApplyAndroid();
	}

	private void internalApplyPSM()
	{
	}

	private void internalApplyAndroid()
	{
		Camera viewCamera = GetComponent<Camera>();
		// Full screen stretches the camera over the whole screen at the logical aspect and removes
		// any border object.
		if (m_FullScreen)
		{
			viewCamera.aspect = aspect;
			viewCamera.rect = new Rect(0f, 0f, 1f, 1f);
			lcdScreen = viewCamera.pixelRect;
			if (m_WindowBox != null)
			{
				UnityEngine.Object.Destroy(m_WindowBox);
				m_WindowBox = null;
			}
		}
		else
		{
			// aspectRatio is screen aspect over target aspect; below 1 the screen is taller, so bars go
			// top and bottom, otherwise left and right.
			float screenAspect = (float)Screen.width / (float)Screen.height;
			Rect rect = viewCamera.rect;
			float aspectRatio = screenAspect / aspect;
			float inverseRatio = 1f / aspectRatio;
			if (aspectRatio < 1f)
			{
				rect.width = 1f;
				rect.height = aspectRatio;
				rect.x = 0f;
				// Centers the view, e.g. aspectRatio 0.75 leaves 0.125 of the height above and below.
				rect.y = (1f - aspectRatio) / 2f;
			}
			else
			{
				// This is the pillarbox case. For example, a 16:9 screen with aspect 1.5 gives
				// inverseRatio 0.844, so the view is 0.844 wide and starts at 0.078.
				rect.width = inverseRatio;
				rect.height = 1f;
				rect.x = (1f - inverseRatio) / 2f;
				rect.y = 0f;
			}
			viewCamera.rect = rect;
			// lcdScreen holds the same rect in screen pixels; for example, 0.844 of 1920 is about
			// 1620 pixels wide.
			rect.width = Screen.width * rect.width;
			rect.height = Screen.height * rect.height;
			rect.x = Screen.width * rect.x;
			rect.y = Screen.height * rect.y;
			lcdScreen = rect;
			// A border object is needed only when the view leaves bars; it is created once and
			// reused on later resets.
			if (aspectRatio != 1f || inverseRatio != 1f)
			{
				if (m_WindowSetting != null)
				{
					if (m_WindowBox == null)
					{
						m_WindowBox = new GameObject("~WindowBox");
						m_WindowBox.transform.parent = base.gameObject.transform;
						m_WindowBox.transform.localPosition = Vector3.zero;
						m_WindowBox.transform.localScale = Vector3.one;
						m_WindowBox.transform.localEulerAngles = Vector3.zero;
						m_WindowBox.AddComponent<Camera>();
						m_WindowBox.AddComponent<WindowBoxBehaviour>();
					}
					Camera borderCamera = m_WindowBox.GetComponent<Camera>();
					borderCamera.clearFlags = CameraClearFlags.SolidColor;
					borderCamera.backgroundColor = m_WindowSetting.color;
					// An empty culling mask means the border camera only clears to the bar colour,
					// unless sprite mode sets a layer.
					borderCamera.cullingMask = 0;
					borderCamera.orthographic = true;
					borderCamera.orthographicSize = viewCamera.orthographicSize;
					borderCamera.nearClipPlane = viewCamera.nearClipPlane;
					borderCamera.farClipPlane = viewCamera.farClipPlane;
					borderCamera.depth = m_WindowSetting.depth;
					m_WindowBox.GetComponent<WindowBoxBehaviour>().Load(this);
					calcWindowBoxTexCoords();
					if (m_WindowSetting.spriteMode)
					{
						tilingWindowBoxSprite(m_WindowBox, m_WindowSetting.spriteModeLayer, m_WindowSetting.image);
					}
				}
			}
			else if (m_WindowBox != null)
			{
				UnityEngine.Object.Destroy(m_WindowBox);
				m_WindowBox = null;
			}
		}
	}

	private void resetViewport()
	{
		// With either range empty, only the recorded screen size changes, which stops Update from
		// retrying every frame.
		if (m_Width.IsEmpty() || m_Height.IsEmpty())
		{
			m_UpdateSize.x = Screen.width;
			m_UpdateSize.y = Screen.height;
			m_Dirty = false;
			return;
		}
		m_FillStretch = 1f;
		// PriorAspect keeps the screen's aspect when the ranges allow it. For example, ranges of
		// 960-1280 by 640-720 allow aspects from 1.333 to 2, and a 2.4:1 screen falls back to
		// 1280x640.
		if (m_PriorAspect)
		{
			float screenAspect = (float)Screen.width / (float)Screen.height;
			float minAspect = m_Width.min / m_Height.max;
			float maxAspect = m_Width.max / m_Height.min;
			if (minAspect <= screenAspect && screenAspect <= maxAspect)
			{
				// Height is fitted first and width is derived from it; if that width leaves its
				// range, width is fitted and height derived instead.
				float fitHeight = MathHelper.Clamp((float)Screen.height, m_Height.min, m_Height.max);
				float fitWidth = fitHeight * screenAspect;
				if (m_Width.min <= fitWidth && fitWidth <= m_Width.max)
				{
					width = MathHelper.Clamp(fitWidth, m_Width.min, m_Width.max);
					height = MathHelper.Clamp(fitHeight, m_Height.min, m_Height.max);
				}
				else
				{
					fitWidth = MathHelper.Inside(Screen.width, m_Width.min, m_Width.max);
					fitHeight = fitWidth / screenAspect;
					width = MathHelper.Clamp(fitWidth, m_Width.min, m_Width.max);
					height = MathHelper.Clamp(fitHeight, m_Height.min, m_Height.max);
				}
			}
			else if (screenAspect < minAspect)
			{
				width = m_Width.min;
				height = m_Height.max;
			}
			else
			{
				width = m_Width.max;
				height = m_Height.min;
			}
			// When the screen is smaller than the logical size in both axes, the larger ratio
			// becomes the stretch; for example, 1280x720 on a 640x360 screen gives 2.
			if (m_PriorFillRate && Screen.width < width && Screen.height < height)
			{
				m_FillStretch = Mathf.Max(width / Screen.width, height / Screen.height);
			}
		}
		else
		{
			// Each axis gets the factor that would bring the screen into its range, and the larger
			// factor scales the other axis. For example, an 800x600 screen with ranges 960-1280 by
			// 640-720 gives 1.2 and 1.067, so height comes from 600 x 1.2.
			float scaleX = 1f;
			float scaleY = 1f;
			if (Screen.width < m_Width.min)
			{
				scaleX = m_Width.min / Screen.width;
			}
			if (Screen.width > m_Width.max)
			{
				scaleX = m_Width.max / Screen.width;
			}
			if (Screen.height < m_Height.min)
			{
				scaleY = m_Height.min / Screen.height;
			}
			if (Screen.height > m_Height.max)
			{
				scaleY = m_Height.max / Screen.height;
			}
			if (scaleX > scaleY)
			{
				width = MathHelper.Clamp((float)Screen.width, m_Width.min, m_Width.max);
				height = MathHelper.Clamp(Screen.height * scaleX, m_Height.min, m_Height.max);
			}
			else
			{
				width = MathHelper.Clamp(Screen.width * scaleY, m_Width.min, m_Width.max);
				height = MathHelper.Clamp((float)Screen.height, m_Height.min, m_Height.max);
			}
		}
		aspect = width / height;
		lcdScreen = new Rect(0f, 0f, Screen.width, Screen.height);
		Camera viewCamera = GetComponent<Camera>();
		if (m_FillStretch > 1f)
		{
			// Half the logical height gives one world unit per logical pixel vertically; a stretch
			// of 2 halves both it and the clip planes.
			viewCamera.orthographicSize = height / 2f / m_FillStretch;
			viewCamera.nearClipPlane = m_NearFar.min / m_FillStretch;
			viewCamera.farClipPlane = m_NearFar.max / m_FillStretch;
		}
		else
		{
			viewCamera.orthographicSize = height / 2f;
			viewCamera.nearClipPlane = m_NearFar.min;
			viewCamera.farClipPlane = m_NearFar.max;
		}
		// This runs after the camera values are set because the border camera copies them.
		internalApplyAndroid();
		m_UpdateSize.x = Screen.width;
		m_UpdateSize.y = Screen.height;
		m_Dirty = false;
	}

	/// <summary>
	/// Sets the viewport up before Start would run; the _start guard turns the later Start into a
	/// no-op.
	/// </summary>
	public void ApplyOnAwake()
	{
		Start();
	}

	public void Apply()
	{
		// The first call runs Start so the clip planes are captured; later calls recompute at once
		// without waiting for Update.
		if (!_start)
		{
			Start();
		}
		else
		{
			resetViewport();
		}
	}
}
