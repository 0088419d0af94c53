/*
 * Provides Unity components for capturing and sizing views and for sprite buttons. ViewportCapture
 * copies its camera's settings onto a new offscreen camera that renders into a RenderTexture. That
 * object gets a ViewportCapturedEvent, which clears the texture after rendering and calls
 * DestoryObject on a later Update. ViewportStretch reads a source Viewport's size and writes it to
 * a camera, BoxCollider, ImageSprite2D or SpriteRenderer on the same object, or scales the object
 * when none are present. ButtonSprite2D sets its SpriteRenderer's sprite and color from Clickable
 * state and hover events. It also replaces the Clickable's press test with a pick under the cursor
 * or touch point.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

#pragma warning disable 0414

[AddComponentMenu("GameFramework/View/Viewport Capture")]
[ExecuteInEditMode]
public class ViewportCapture : MonoBehaviour
{
	/// <summary>
	/// One-shot request flag. Take does nothing unless it is set, and it is cleared before any
	/// camera is built, so each request produces at most one offscreen camera.
	/// </summary>
	private bool m_Take;
	[SerializeField] private CameraClearFlags m_ClearFlags;
	[SerializeField] private Color m_Background;
	[SerializeField] private LayerMask m_CullingMask;
	[SerializeField] private RenderTexture m_TargetTexture;
	[SerializeField] private bool m_ApplyOnAwake;
	/// <summary>
	/// In edit mode, LateUpdate uses this to request a single capture; the shown code never resets
	/// it.
	/// </summary>
	private bool once;

	void Start()
	{
		if(Application.isPlaying && m_ApplyOnAwake) {
			m_Take = true; Take();
		}
	}

	void LateUpdate()
	{
		// During play, Take is polled every frame but acts only when m_Take was set, here only by
		// Start when m_ApplyOnAwake is on.
		if(Application.isPlaying) {
			Take();
		}
		else if(!once) {
			once = true; m_Take = true; Take();
		}
	}

	void Take()
	{
		if(m_Take)
		{
			m_Take = false;

			Camera camera = gameObject.GetComponent<Camera>();
			// Without a target texture or a Camera on this object, the request is dropped, not
			// retried, because m_Take is already false.
			if(m_TargetTexture != null && camera != null)
			{
				// Each capture creates a new object. Projection, viewport rect, depth and
				// rendering options come from this camera so the framing matches; clear flags,
				// background and culling mask come from the serialized fields.
				GameObject offscreen = new GameObject();
				offscreen.transform.Identity(transform);

				Camera cam = offscreen.AddComponent<Camera>();
				cam.clearFlags = m_ClearFlags;
				cam.backgroundColor = m_Background;
				cam.cullingMask = m_CullingMask;
				cam.targetTexture = m_TargetTexture;
				cam.orthographic = camera.orthographic;
				cam.orthographicSize = camera.orthographicSize;
				cam.fieldOfView = camera.fieldOfView;
				cam.nearClipPlane = camera.nearClipPlane;
				cam.farClipPlane = camera.farClipPlane;
				cam.rect = camera.rect;
				cam.depth = camera.depth;
				cam.renderingPath = camera.renderingPath;
				cam.useOcclusionCulling = camera.useOcclusionCulling;
				cam.hdr = camera.hdr;

                // After the offscreen camera renders once, the callback detaches the texture so
                // the camera does not keep drawing into it.
                ViewportCapturedEvent evt = offscreen.AddComponent<ViewportCapturedEvent>();
                evt.onPostRender = ()=> {
                    cam.targetTexture = null;
                };
			}
		}
	}
}

[AddComponentMenu(null)]
[ExecuteInEditMode]
public class ViewportCapturedEvent : MonoBehaviour
{
	/// <summary>
	/// Set in OnPostRender and checked in Update, so DestoryObject runs in a later Update rather
	/// than inside the render callback.
	/// </summary>
	private bool rendered;
	public UnityAction onPostRender;

    void Update()
	{
		if(rendered) {
			gameObject.DestoryObject();
		}
	}

	void OnPostRender()
	{
        this.onPostRender.SafeInvoke();
		rendered = true;
	}
}

[AddComponentMenu("GameFramework/View/Viewport Stretch")]
[ExecuteInEditMode]
public class ViewportStretch : MonoBehaviour
{
	private Viewport m_SourceViewport;
	private float m_SourceWidth;
	private float m_SourceHeight;
	private Camera m_TargetCamera;
	private BoxCollider m_TargetCollider;
	private ImageSprite2D m_TargetImage2D;
	private SpriteRenderer m_TargetSprite;
	[SerializeField] private Viewport m_Viewport;

	void Start()
	{
		this.InternalStart();
	}

	/// <summary>
	/// In edit mode the target components are fetched again every Update, so components added in
	/// the editor are picked up. In play mode they are fetched once in Start, and InternalUpdate
	/// runs in both Update and LateUpdate.
	/// </summary>
	void Update()
	{
		if(!Application.isPlaying) {
			this.InternalStart();
		}
		this.InternalUpdate();
	}

	void LateUpdate()
	{
		if(Application.isPlaying) {
			this.InternalUpdate();
		}
	}

	void InternalStart()
	{
		m_SourceViewport = (m_Viewport != null) ? m_Viewport : Camera.main.viewport();
		m_TargetCamera = gameObject.GetComponent<Camera>();
		m_TargetCollider = gameObject.GetComponent<BoxCollider>();
		m_TargetImage2D = gameObject.GetComponent<ImageSprite2D>();
		m_TargetSprite = gameObject.GetComponent<SpriteRenderer>();
	}

    void InternalUpdate()
	{
		if(m_SourceViewport == null) {
			return;
		}

		var camera = m_SourceViewport.GetComponent<Camera>();
		var change = false;

		// During play the size comes straight from the viewport and change is forced, so every
		// target is rewritten on each call.
		if(Application.isPlaying)
		{
			m_SourceWidth = m_SourceViewport.width;
			m_SourceHeight = m_SourceViewport.height;
			change = true;
		}
		else if(camera != null && camera.orthographic)
		{
			var range = m_SourceViewport.range;
			// Example: orthographicSize 5 and aspect 1.6 give width round(16) = 16 and height 10,
			// then each is clamped to the range's x or y bounds.
			m_SourceWidth = Mathf.Round((camera.orthographicSize * camera.aspect) * 2.0f);
			m_SourceHeight = Mathf.Round(camera.orthographicSize * 2.0f);
			m_SourceWidth = MathHelper.Clamp(m_SourceWidth, range.xMin, range.xMax);
			m_SourceHeight = MathHelper.Clamp(m_SourceHeight, range.yMin, range.yMax);

			// In edit mode, change is set only when some target differs. With a non-orthographic
			// source camera, change stays false and nothing is written.
			if(m_TargetCamera != null && m_TargetCamera.orthographic)
			{
				if(m_TargetCamera.rect != camera.rect) {
					change = true;
				}
				if(m_TargetCamera.aspect != camera.aspect) {
					change = true;
				}
				if(m_TargetCamera.orthographicSize != camera.orthographicSize) {
					change = true;
				}
			}

			if(m_TargetCollider != null)
			{
				// This is the world origin expressed in the collider's local space. Centering the
				// box there keeps it over the origin wherever the object sits.
				Vector3 local = (m_TargetCollider.gameObject.transform.InverseTransformPoint(Vector3.zero));
				if(m_TargetCollider.center != new Vector3(local.x, local.y, m_TargetCollider.center.z)) {
					change = true;
				}
				if(m_TargetCollider.size != new Vector3(m_SourceWidth, m_SourceHeight, 1)) {
					change = true;
				}
			}
            
			if(m_TargetImage2D != null)
			{
				if(m_TargetImage2D.width != m_SourceWidth) {
					change = true;
				}
				if(m_TargetImage2D.height != m_SourceHeight) {
					change = true;
				}
			}
		}

		if(change)
		{
			// With no targets, only a root object in play mode is affected: fillrateStretch 2
			// gives a uniform scale of 0.5, and values of 1 or less give scale 1.
			if(m_TargetCamera == null && m_TargetCollider == null && m_TargetImage2D == null && m_TargetSprite == null)
			{
				//local scale effect
				if(Application.isPlaying && transform.parent == null)
				{
					if(m_SourceViewport.fillrateStretch > 1.0f)
					{
						float rate = (1.0f / m_SourceViewport.fillrateStretch);
						transform.localScale = new Vector3(rate, rate, rate);
					}
					else
					{
						transform.localScale = new Vector3(1, 1, 1);
					}
				}
				return;
			}

			// The target camera copies rect, aspect and orthographicSize only when it is
			// orthographic and the source viewport has a Camera.
			if(m_TargetCamera != null && m_TargetCamera.orthographic && camera != null)
			{
				m_TargetCamera.rect = camera.rect;
				m_TargetCamera.aspect = camera.aspect;
				m_TargetCamera.orthographicSize = camera.orthographicSize;
			}
            
			if(m_TargetCollider != null)
			{
				var local = (m_TargetCollider.gameObject.transform.InverseTransformPoint(Vector3.zero));
				m_TargetCollider.center = new Vector3(local.x, local.y, m_TargetCollider.center.z);
				m_TargetCollider.size = new Vector3(m_SourceWidth, m_SourceHeight, 1);
			}

			if(m_TargetImage2D != null)
			{
				m_TargetImage2D.width = m_SourceWidth;
				m_TargetImage2D.height = m_SourceHeight;
			}
            
			if(m_TargetSprite != null && Application.isPlaying)
			{
				var tex = m_TargetSprite.sprite.texture;
				if(tex != null)
				{
					var width = m_SourceWidth;
					var height = m_SourceHeight;
					// This centers a size-wide rect on the texture. A width of 1280 on a
					// 1024-texel texture gives pos_x -128, so the rect spans -128 to 1152.
					var pos_x = ((width - tex.width) / 2) * -1;
					var pos_y = ((height - tex.height) / 2) * -1;

					// The sprite is rebuilt only when its rect differs, so a new Sprite is not
					// created every frame. The pivot is shifted by the world origin's local offset
					// over the size, and one texel equals one unit.
					if(m_TargetSprite.sprite.rect.x != pos_x || m_TargetSprite.sprite.rect.y != pos_y || 
						m_TargetSprite.sprite.rect.width != width || m_TargetSprite.sprite.rect.height != height)
					{
						Vector3 local = (m_TargetSprite.gameObject.transform.InverseTransformPoint(Vector3.zero));
						m_TargetSprite.sprite = Sprite.Create(tex, new Rect(pos_x, pos_y, width, height), 
							new Vector2(0.5f - (local.x/width), 0.5f - (local.y/height)), 1.0f);
					}
				}
			}
		}
	}
}

[AddComponentMenu("GameFramework HUD/ButtonSprite2D")]
[ExecuteInEditMode]
public class ButtonSprite2D : HUDBehaviour
{
	/// <summary>
	/// A null entry leaves the renderer's current sprite unchanged for that state.
	/// </summary>
	[System.Serializable]
	public class SpriteGroup
	{
		[SerializeField] public Sprite free;
		[SerializeField] public Sprite hover;
		[SerializeField] public Sprite hold;
		[SerializeField] public Sprite disable;
	}

	[System.Serializable]
	public class ColorGroup
	{
		[SerializeField] public Color free = Color.white;
		[SerializeField] public Color hover = Color.yellow;
		[SerializeField] public Color hold = new Color(0.7f, 0.7f, 0.7f, 1.0f);
		[SerializeField] public Color disable = new Color(0.3f, 0.3f, 0.3f, 1.0f);
	}

	/// <summary>
	/// The last state and hover reported by the Clickable, stored so that Apply can repaint with
	/// them later.
	/// </summary>
	private InputState m_LastState;
	private InputHover m_LastHover;
	[SerializeField, HideInInspector] private SpriteRenderer m_Renderer;
	[SerializeField, HideInInspector] private Clickable m_Clickable;
	[SerializeField] private bool m_Disable;
	[SerializeField] private bool m_HitBoxFitToSprite;
	[SerializeField] private SpriteGroup m_Sprites;
	[SerializeField] private ColorGroup m_Colors;

	/// <summary>
	/// Writes the flag to both the Clickable and this component, then repaints through Apply.
	/// </summary>
	public bool disable {
		set {
			m_Clickable.disable = m_Disable = value; Apply();
		}
		get {
			return m_Disable;
		}
	}

	public bool visible {
		set {
			m_Renderer.enabled = value;
		}
		get {
			return m_Renderer.enabled;
		}
	}

	public bool collide {
		set {
			this.m_Clickable.collide = value;
		}
		get {
			return this.m_Clickable.collide;
		}
	}

	/// <summary>
	/// Built from the BoxCollider's local center and half size, then transformed by this object;
	/// RequiredComponents adds a BoxCollider if none exists.
	/// </summary>
	public override Bounds bounds {
		get {
			BoxCollider c = GetComponent<BoxCollider>();
			Bounds b = new Bounds(){ center = c.center, extents = c.size / 2 } ;
			return b.Transformed(transform);
		}
	}

	public override Color color {
		get {
			return m_Renderer.color;
		}
	}

	public Sprite sprite {
		get {
			return m_Renderer.sprite;
		}
	}

	public ColorGroup colors {
		get {
			return m_Colors;
		}
	}

	public SpriteGroup sprites {
		get {
			return m_Sprites;
		}
	}

	/// <summary>
	/// Required components are added in edit mode too, while event hooks and the press test are
	/// installed only during play.
	/// </summary>
	void Awake()
	{
		this.RequiredComponents();

		if(!Application.isPlaying) {
			return;
		}
	
		if(m_Clickable != null)
		{
			m_Clickable.events += this.ClickableEvent;
			m_Clickable.disable = m_Disable;
			// Called once directly so the renderer shows the Clickable's current state before any
			// event arrives.
			this.ClickableEvent(m_Clickable);
			// Reports a press only when this object is the one picked under the touch point or
			// cursor. When the context has bounds, the hit point must also lie inside them, and a
			// missed raycast rejects the press.
			m_Clickable.input.press = delegate(Clickable click)
			{
				bool ret = false;
				Vector2 pos = Vector2.zero;
				var cam = (click.response.camera != null) ? click.response.camera : Camera.main;
				if(TouchpadService.enable) {
					TouchpadService.touched.camera = cam;
					pos = TouchpadService.position;
					ret = (click.gameObject == TouchpadService.touched.pickup);
				}
				else {
					pos = HardwareService.InputCursor();
					var obj = PickupService.GetObjectFromLCD(cam, pos);
					ret = (click.gameObject == obj);
				}
				if(ret && HUDContext.Utility.HasBounds(context))
				{
					var hit = PickupService.GetHitFromLCD(cam, pos);
					if(hit != null) {
						ret = HUDContext.Utility.IsValidateBoundsPoint(context, hit.point);
					}
					else {
						ret = false;
					}
				}
				return ret;
			};
		}
	}

	void OnDestroy()
	{
		new object[]{ m_Clickable, m_Renderer, GetComponents<Collider>() }.DestoryComponents();
	}

	void RequiredComponents()
	{
		// The BoxCollider is checked only while the renderer or Clickable is still missing.
		if(m_Renderer == null || m_Clickable == null)
		{
			if(m_Renderer == null) {
				m_Renderer = gameObject.RequireComponent<SpriteRenderer>();
			}

			if(m_Clickable == null) {
				m_Clickable = gameObject.RequireComponent<Clickable>();
			}

			//필요한 컴포넌트가 USER Script Component를 추가하다가 없을수 있기 때문에 BoxCollider 만 체크한다.
			var c = GetComponent<BoxCollider>();
			if(c == null) {
				base.gameObject.AddComponent<BoxCollider>();
			}
		}
	}

	void ClickableEvent(Clickable clickable)
	{
		m_LastState = clickable.state;
		m_LastHover = clickable.hover;

		this.ClickableEvent(clickable.state, clickable.hover, clickable.requested);
	}

	void ClickableEvent(InputState state, InputHover hover, bool isrequested)
	{
		if(m_Renderer == null) {
			return;
		}

		//request event fliter
		if(state == InputState.Release && isrequested) {
			return;
		}

		switch(state)
		{
			case InputState.Free:
			case InputState.Release:
			case InputState.Cancel:

				// Free, Release and Cancel show the hover visuals while hovered and the free
				// visuals otherwise. Push and Hold show hold, and any other state leaves the
				// visuals as they are.
				if(hover != InputHover.Hover) {
					if(m_Sprites != null && m_Sprites.free != null) {
						m_Renderer.sprite = m_Sprites.free;
					}
					if(m_Colors != null) {
						m_Renderer.color = m_Colors.free;
					}
				}
				else {
					if(m_Sprites != null && m_Sprites.hover != null) {
						m_Renderer.sprite = m_Sprites.hover;
					}
					if(m_Colors != null) {
						m_Renderer.color = m_Colors.hover;
					}
				}
			break;

			case InputState.Push:
			case InputState.Hold:

				if(m_Sprites != null && m_Sprites.hold != null) {
					m_Renderer.sprite = m_Sprites.hold;
				}
				if(m_Colors != null) {
					m_Renderer.color = m_Colors.hold;
				}

			break;
		}

		//disable
		if(m_Disable)
		{
			if(m_Sprites != null && m_Sprites.disable != null) {
				m_Renderer.sprite = m_Sprites.disable;
			}
			if(m_Colors != null) {
				m_Renderer.color = m_Colors.disable;
			}
		}
	}
	
	public void Apply()
	{
		// Replays the stored state with isrequested false, so the Release filter never suppresses
		// a repaint.
		this.ClickableEvent(m_LastState, m_LastHover, false);
	}

	public void SetEvent(Camera camera, GameObject target, Object argument, params Clickable.Action[] actions)
	{
		m_Clickable.response.camera = camera;
		m_Clickable.response.target = target;
		m_Clickable.response.argument = argument;
		// A null actions array clears the response action list; otherwise the actions are copied
		// into a new list.
		if(actions != null) {
			m_Clickable.response.action = new List<Clickable.Action>(actions);
		}
		else {
			m_Clickable.response.action = null;
		}
	}
}
