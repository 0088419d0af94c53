/*
 * Draws an integer as a row of digit sprites on one generated mesh, with up to four extra sprites
 * around it, and can run in edit mode. Each frame Update compares the mesh's quad count with the
 * current settings and rebuilds the mesh when they differ. When the value or a dirty flag has
 * changed, DisplayingValue lays out the digits, DisplayingOption places the extra sprites around
 * them, and BindMesh writes both into the mesh's vertices, colours and UVs. BindMaterial then
 * points the renderer at the digit sprites' texture. Apply runs Awake, Start and Update at once,
 * and guard flags stop setup from running twice.
 */
using UnityEngine;

[AddComponentMenu("GameFramework HUD/NumberSprite2D")]
[ExecuteInEditMode]
public class NumberSprite2D : HUDBehaviour
{
	/// <summary>
	/// Upper limit of digit slots, matching the Range(1, 9) on m_Digit; slots 0..DIGIT-1 of
	/// m_Display hold digits with the ones digit first.
	/// </summary>
	const int DIGIT			= 9;
	const int OPTION		= 4;

	/// <summary>
	/// Reads and writes the raw stored value directly, without going through the director that the
	/// value property defers to.
	/// </summary>
	public static class Utility
	{
		public static int GetInternalValue(NumberSprite2D number)
		{
			return number.m_Value;
		}

		/// <summary>
		/// Sets the stored value and rebuilds at once, even when a NumberDirector would otherwise
		/// handle the change.
		/// </summary>
		public static void ForcedApply(NumberSprite2D number, int value)
		{
			number.m_Value = value;
			number.Apply();
		}
	}

	/// <summary>
	/// Layout of one quad: v is the sprite index (0-9 for digits, DIGIT + n for option n) or -1 for
	/// hidden, x and y are its centre, and w and h are its size in local units.
	/// </summary>
	class Display
	{
		public int v;
		public float x;
		public float y;
		public float w;
		public float h;
	}

	[SerializeField] Color m_Color			= Color.white;
	[SerializeField, Range(1, 9)] int m_Digit	= 1;
	[SerializeField] bool m_ClampValue		= true;
	[SerializeField] Anchor m_Anchor		= Anchor.CenterMiddle;
	[SerializeField] bool m_FixedSize		= true;
	[SerializeField] float m_SizeMagnify	= 1;
	[SerializeField] Vector2 m_Margin		= Vector2.zero;
	/// <summary>
	/// Ten sprites, indexed by the digit they show.
	/// </summary>
	[SerializeField] Sprite[] m_Number		= new Sprite[10];
	/// <summary>
	/// Four extra sprites: index 0 sits left of the number, 1 right of it, 2 is shown only for
	/// values above zero and 3 only for values below zero, both placed left of the digits.
	/// </summary>
	[SerializeField] Sprite[] m_Option		= new Sprite[4];
	// display cache.
	bool m_Dirty;
	/// <summary>
	/// Thirteen slots (DIGIT + OPTION), created in Start; Update and Apply must not run layout
	/// before Start has filled them.
	/// </summary>
	Display[] m_Display;
	/// <summary>
	/// Right edge of the ones digit and left edge of the leftmost shown digit, stored by
	/// DisplayingValue for DisplayingOption to place the extra sprites against.
	/// </summary>
	float m_DisplayStart;
	float m_DisplayEnd;
	// mesh generate cache.
	int m_MeshValue;
	/// <summary>
	/// Quad count of the current mesh; IsDirty rebuilds the mesh when it no longer equals
	/// GetMeshCount().
	/// </summary>
	int m_MeshCount;
	// material property.
	MaterialPropertyBlock m_MaterialBlock;

#region Renderer
	[SerializeField, ObserveAttribute("OnValidateChangeMaterial")] Material m_Material;

	[SerializeField, HideInInspector] MeshRenderer m_Renderer;
	[SerializeField, HideInInspector] MeshFilter m_MeshFilter;
#endregion

#region Extension
	public override Bounds bounds
	{
		get { return m_Renderer.bounds; }
	}

	public override Color color
	{
		get { return m_Color; }
		// Setting the colour marks the mesh dirty and rebuilds right away, because vertex colours
		// are only written in BindMesh.
		set { m_Color = value; m_Dirty = true; Apply(); }
	}

	public bool visible
	{
		get { return m_Renderer.enabled; }
		set { m_Renderer.enabled = value; }
	}

	public int value
	{
		get { return (director != null) ? director.value : m_Value; }
		// With a director attached the stored value is left unchanged here; the director is asked
		// to play from the current value to the new one, and the getter reports the director's
		// value instead.
		set
		{
			// valiation flip-flop.
			if(director != null)
			{
				director.Play(m_Value, value);
			}
			else
			{
				m_Value = value;
			}
		}
	}

	public int digit
	{
		get { return m_Digit; }
		set { m_Digit = value; }
	}

	public Anchor anchor
	{
		get { return m_Anchor; }
		set { m_Anchor = value; }
	}

	public bool zeroes
	{
		get { return m_ZeroPadding; }
		set { m_ZeroPadding = value; }
	}

	public bool clamped
	{
		get { return m_ClampValue; }
		set { m_ClampValue = value; }
	}


	public Vector2 margin
	{
		get { return m_Margin; }
		set { m_Margin = value; }
	}

	public Sprite[] number
	{
		get { return m_Number; }
	}

	public Sprite[] option
	{
		get { return m_Option; }
	}
#endregion

#region Director
	[SerializeField] int m_Value			= 0;
	[SerializeField] bool m_ZeroPadding		= false;		// 空白に0を使います.
	[SerializeField] float m_FixedWidth;
	[SerializeField] float m_FixedHeight;

	/// <summary>
	/// The first read looks up a NumberDirector on the same object and caches the result, even a
	/// null one, so later reads skip GetComponent; any director found or assigned is linked back to
	/// this component.
	/// </summary>
	public NumberDirector director
	{
		get
		{
			if(!_directorseeked)
			{
				_directorseeked = true;
				_director = GetComponent<NumberDirector>();
				if(_director != null && _director.number != this)
				{
					_director.number = this;
				}
			}
			return _director;
		}
		set
		{
			_directorseeked = true;
			_director = value;
			if(_director != null && _director.number != this)
			{
				_director.number = this;
			}
		}
	}
	NumberDirector _director;
	bool _directorseeked;
#endregion

#region Feather
	bool _awake;
	bool _start;
#endregion

#region MonoBehaviour
	/// <summary>
	/// Guarded so Apply can call it repeatedly; makes sure the renderer and mesh filter exist
	/// before anything touches them.
	/// </summary>
	void Awake()
	{
		if(_awake) return;
		_awake = true;
		RequiredComponents();
		Extensions.ObjectsHideFlags(m_Renderer, m_MeshFilter);
	}

	/// <summary>
	/// Display slots and the property block are created only here, so every layout and bind path
	/// depends on Start having run once; the director is looked up again only while playing.
	/// </summary>
	void Start()
	{
		if(_start) return;
		_start = true;

		if(Application.isPlaying)
		{
			director = GetComponent<NumberDirector>();
		}
		m_MaterialBlock = new MaterialPropertyBlock();
		// display cache.
		m_Display = new Display[DIGIT + OPTION];
		for(int i0 = 0; i0 < (DIGIT + OPTION); ++i0)
		{
			m_Display[i0] = new Display();
		}
		// dirty is not events after valuation called.
		m_Dirty = true;
	}

	/// <summary>
	/// A rebuilt mesh has no vertex data yet, so rebuilding also sets m_Dirty to force the layout
	/// and bind step in the same call.
	/// </summary>
	void Update()
	{
		if(IsDirty())
		{
			CreateMesh();
			m_Dirty = true;
		}
		if(IsChanged())
		{
			// values.
			DisplayingValue(m_Value);
			DisplayingOption(m_Value);
			BindMesh();
			BindMaterial();

			m_MeshValue = m_Value;
			m_Dirty = false;
		}
	}

 	/// <summary>
 	/// Removes the mesh filter and renderer that this component manages.
 	/// </summary>
 	void OnDestroy()
	{
		Extensions.DestoryComponents(m_MeshFilter, m_Renderer);
	}
#endregion

#region Privates
	/// <summary>
	/// Adds any missing renderer or mesh filter; a newly added renderer gets the default sprite
	/// material, which is also stored in m_Material.
	/// </summary>
	void RequiredComponents()
	{
		// hand-editor.
		if(m_Renderer == null || m_MeshFilter == null)
		{
			if(m_Renderer == null)
			{
				m_Renderer = gameObject.RequireComponent<MeshRenderer>();
				// editor
				m_Renderer.material = m_Material = Extensions.spritesdefault;
			}

			if(m_MeshFilter == null)
			{
				m_MeshFilter = gameObject.RequireComponent<MeshFilter>();
			}
		}
	}

	/// <summary>
	/// True when the mesh filter has lost its mesh or the number of quads needed has changed, for
	/// example after changing m_Digit or filling an option slot.
	/// </summary>
	bool IsDirty()
	{
		// bad object-reference.
		if(m_MeshFilter != null && m_MeshFilter.sharedMesh == null)
		{
			return true;
		}
		// quad count.
		if(m_MeshCount != GetMeshCount())
		{
			return true;
		}
		return false;
	}

	bool IsChanged()
	{
		return m_Dirty || (m_Value != m_MeshValue);
	}

	/// <summary>
	/// Largest value that fits in m_Digit digits, 10^m_Digit - 1; any other digit count gives 0.
	/// </summary>
	int DigitMax()
	{
		switch(m_Digit)
		{
		case 1:		return 9;
		case 2:		return 99;
		case 3:		return 999;
		case 4:		return 9999;
		case 5:		return 99999;
		case 6:		return 999999;
		case 7:		return 9999999;
		case 8:		return 99999999;
		case 9:		return 999999999;
		default:	return 0;
		}
	}

	/// <summary>
	/// With zero padding every configured digit counts; otherwise it is the number of decimal
	/// digits, e.g. 4567 gives 4 and 0 gives 1.
	/// </summary>
	int DigitCount(int value)
	{
		if(m_ZeroPadding)
		{
			return m_Digit;
		}
		//
		if(value >= 100000000)
		{
			return 9;
		}
		if(value >= 10000000)
		{
			return 8;
		}
		if(value >= 1000000)
		{
			return 7;
		}
		if(value >= 100000)
		{
			return 6;
		}
		if(value >= 10000)
		{
			return 5;
		}
		if(value >= 1000)
		{
			return 4;
		}
		if(value >= 100)
		{
			return 3;
		}
		if(value >= 10)
		{
			return 2;
		}
		return 1;
	}

	/// <summary>
	/// Fixed size scales each sprite to exactly m_FixedWidth by m_FixedHeight and advances by that
	/// width plus margin; otherwise the sprite keeps its own proportions times m_SizeMagnify, and
	/// the margin is magnified too.
	/// </summary>
	void DigitSize(Sprite sprite, out float wide, out float scalex, out float scaley)
	{
		if(m_FixedSize)
		{
			wide = m_FixedWidth + m_Margin.x;
			scalex = m_FixedWidth / sprite.bounds.size.x;
			scaley = m_FixedHeight / sprite.bounds.size.y;
		}
		else
		{
			wide = sprite.bounds.size.x * m_SizeMagnify + m_Margin.x * m_SizeMagnify;
			scalex = m_SizeMagnify;
			scaley = m_SizeMagnify;
		}
	}
	
	float DigitSizeWidth(Sprite sprite)
	{
		if(m_FixedSize)
		{
			return m_FixedWidth + m_Margin.x;
		}
		else
		{
			return sprite.bounds.size.x * m_SizeMagnify + m_Margin.x * m_SizeMagnify;
		}
	}
	
	/// <summary>
	/// Fills one slot from a sprite, or marks it hidden with v = -1 when the sprite is null, in
	/// which case the other fields keep their old values.
	/// </summary>
	void DigitDisplaying(Sprite sprite, Display display, int value, float x, float y)
	{
		if(sprite != null)
		{
			float wide, scalex, scaley;
			DigitSize(sprite, out wide, out scalex, out scaley);
			display.v = value;
			display.x = (x);
			display.y = (y);
			display.w = sprite.bounds.size.x * scalex;
			display.h = sprite.bounds.size.y * scaley;
		}
		else
		{
			display.v = -1;
		}
	}
	
	void DisplayingValue(int drawvalue)
	{
		// Clamping pins the value to 0..DigitMax(); otherwise its absolute value wraps, e.g. with
		// 2 digits 1234 shows 34 and -7 shows 7.
		drawvalue = m_ClampValue ? Mathf.Clamp(drawvalue, 0, DigitMax()) : Mathf.Abs(drawvalue) % (DigitMax() + 1);

		// displaying mesh.
		float pos_x = 0;
		{
			int backup = drawvalue;
			// Digits are placed right to left with the ones digit centred at x = 0, each one a
			// half width before and after its centre. Example with width 1 and value 42: the 2 is
			// at x = 0, the 4 at x = -1, and slots 2..8 are hidden.
			for(int i0 = 0; i0 < DIGIT; ++i0)
			{
				Display display = m_Display[i0];

				// Slot 0 is always drawn so zero shows as 0; further slots need remaining digits,
				// or zero padding within m_Digit.
				if(i0 == 0 || backup > 0 || (m_ZeroPadding && i0 < m_Digit))
				{
					int normalize = Mathf.Abs(backup % 10);
					Sprite sprite = m_Number[normalize];
					if(sprite != null)
					{
						float wide = DigitSizeWidth(sprite);
						// MEMO: center only back character.
						if(i0 > 0) pos_x += wide / 2;
						DigitDisplaying(sprite, display, normalize, -pos_x, 0);
						pos_x += wide / 2;
					}
					else
					{
						DigitDisplaying(null, display, -1, 0, 0);
					}

					backup /= 10;
				}
				else
				{
					DigitDisplaying(null, display, -1, 0, 0);
				}
			}
		}

		// Adjustment anchors.
		int count = DigitCount(drawvalue);
		{
			// Offset is the distance from the ones digit to the leftmost counted digit. Left
			// anchoring shifts the whole row so that digit lands on x = 0, and centre anchoring
			// shifts by half; for 42 at width 1 the centre offset is 0.5, giving x = 0.5 and -0.5.
			// Right anchoring keeps the layout as built.
			float disp_start = m_Display[0].x;
			float disp_end = m_Display[count - 1].x;
			float offset = disp_start - disp_end;

			if(anchor == Anchor.LeftTop || anchor == Anchor.LeftMiddle || anchor == Anchor.LeftBottom)
			{
				for(int i0 = 0; i0 < count; ++i0)
				{
					m_Display[i0].x += offset;
				}
			}
			else if(anchor == Anchor.CenterTop || anchor == Anchor.CenterMiddle || anchor == Anchor.CenterBottom)
			{
				offset = offset / 2;
				for(int i0 = 0; i0 < count; ++i0)
				{
					m_Display[i0].x += offset;
				}
			}
			else if(anchor == Anchor.RightTop || anchor == Anchor.RightMiddle || anchor == Anchor.RightBottom)
			{
				// Default RightAnchor.
			}
		}

		// Store number boundary.
		m_DisplayStart = m_Display[0].x + m_Display[0].w / 2;
		// Relies on count never exceeding the filled slots; with zero padding count is m_Digit,
		// and the loop above fills that many slots.
		m_DisplayEnd = m_Display[count - 1].x - m_Display[count - 1].w / 2;
	}

	/// <summary>
	/// Without clamping the sign of the value is kept here, so option 3 can appear for negative
	/// input, while the digits show its absolute value.
	/// </summary>
	void DisplayingOption(int drawvalue)
	{
		if(m_ClampValue)
		{
			drawvalue = Mathf.Clamp(drawvalue, 0, DigitMax());
		}

		float numstart = m_DisplayStart;
		float numend = m_DisplayEnd;

		// displaying mesh.
		{
			// The sign sprites are stacked leftward from the leftmost digit, and each one moves
			// numend so that option 0 lands beyond them.
			if(m_Option[2] != null && drawvalue > 0)
			{
				float size_w = DigitSizeWidth(m_Option[2]);
				DigitDisplaying(m_Option[2], m_Display[DIGIT + 2], DIGIT + 2, numend - size_w / 2, 0);
				numend = numend - size_w;
			}
			else
			{
				DigitDisplaying(null, m_Display[DIGIT + 2], -1, 0, 0);
			}

			if(m_Option[3] != null && drawvalue < 0)
			{
				float size_w = DigitSizeWidth(m_Option[3]);
				DigitDisplaying(m_Option[3], m_Display[DIGIT + 3], DIGIT + 3, numend - size_w / 2, 0);
				numend = numend - size_w;
			}
			else
			{
				DigitDisplaying(null, m_Display[DIGIT + 3], -1, 0, 0);
			}

			// Option 0 goes left of the digits and any sign sprite; option 1 goes right of the
			// ones digit.
			if(m_Option[0] != null)
			{
				float size_w = DigitSizeWidth(m_Option[0]);
				DigitDisplaying(m_Option[0], m_Display[DIGIT + 0], DIGIT + 0, numend - size_w / 2, 0);
			}
			else
			{
				DigitDisplaying(null, m_Display[DIGIT + 0], -1, 0, 0);
			}

			if(m_Option[1] != null)
			{
				float size_w = DigitSizeWidth(m_Option[1]);
				DigitDisplaying(m_Option[1], m_Display[DIGIT + 1], DIGIT + 1, numstart + size_w / 2, 0);
			}
			else
			{
				DigitDisplaying(null, m_Display[DIGIT + 1], -1, 0, 0);
			}
		}
	}
#endregion

#region Mesh
	/// <summary>
	/// Forces setup and a rebuild in the current call, so changes show before the next frame.
	/// </summary>
	public void Apply()
	{
		Awake();
		Start();
		Update();
	}
#endregion

#region Mesh
	/// <summary>
	/// One quad per configured digit plus one per filled option slot; BindMesh writes quads in this
	/// same order and count.
	/// </summary>
	int GetMeshCount()
	{
		int count = m_Digit;
		if(m_Option[0] != null) ++count;
		if(m_Option[1] != null) ++count;
		if(m_Option[2] != null) ++count;
		if(m_Option[3] != null) ++count;
		return count;
	}

	void CreateMesh()
	{
		int count = GetMeshCount();
		var mb = MeshFactory.Plane(count);

		// The generated mesh is kept out of saved scenes and builds, since it is rebuilt from the
		// serialized settings.
		mb.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild;
		m_MeshCount = count;
		m_MeshFilter.mesh = mb;
	}

	/// <summary>
	/// Reads the vertex, colour and UV arrays, overwrites one quad at a time with mesh_vc as the
	/// quad index, then assigns them back.
	/// </summary>
	void BindMesh()
	{
		if(m_MeshFilter == null || m_MeshFilter.sharedMesh == null) return;
		Mesh mesh = m_MeshFilter.sharedMesh;
		int mesh_vc = 0;

		Vector3[] mesh_V = mesh.vertices;
		Color[] mesh_C = mesh.colors;
		Vector2[] mesh_U = mesh.uv;

		// Only the first m_Digit digit slots get quads, matching GetMeshCount; hidden slots become
		// zero-sized quads.
		for(int i0 = 0; i0 < m_Digit; ++i0)
		{
			Display display = m_Display[i0];
			if(display.v >= 0)
			{
				Vector3 world_max = new Vector3(display.x + display.w / 2, display.y + display.h / 2);
				Vector3 world_min = new Vector3(display.x - display.w / 2, display.y - display.h / 2);
				Vector3 world_ul = new Vector3(display.x - display.w / 2, display.y + display.h / 2);
				Vector3 world_lr = new Vector3(display.x + display.w / 2, display.y - display.h / 2);
				MeshFactory.PlaneVerts(mesh_V, mesh_vc, world_ul, world_max, world_min, world_lr);
				//
				MeshFactory.PlaneColors(mesh_C, mesh_vc, m_Color, m_Color, m_Color, m_Color);
				//
				Sprite sprite = m_Number[display.v];
				// UGUI Sprite.
				Vector2 sprite_size = new Vector2(sprite.texture.width, sprite.texture.height);
				// UVs are the sprite rect divided by its texture size, e.g. a rect from (0,0) to
				// (32,64) in a 128x64 texture maps to (0,0)-(0.25,1).
				Vector2 sprite_max = sprite.rect.max;
				Vector2 sprite_min = sprite.rect.min;
				Vector2 uv_max = new Vector2(sprite_max.x / sprite_size.x, sprite_max.y / sprite_size.y);
				Vector2 uv_min = new Vector2(sprite_min.x / sprite_size.x, sprite_min.y / sprite_size.y);
				Vector2 uv_ul = new Vector2(sprite_min.x / sprite_size.x, sprite_max.y / sprite_size.y);
				Vector2 uv_lr = new Vector2(sprite_max.x / sprite_size.x, sprite_min.y / sprite_size.y);
				MeshFactory.PlaneUVs(mesh_U, mesh_vc, uv_ul, uv_max, uv_min, uv_lr);
			}
			else
			{
				MeshFactory.PlaneVerts(mesh_V, mesh_vc, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero);
				MeshFactory.PlaneUVs(mesh_U, mesh_vc, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero);
			}

			mesh_vc ++;
		}

		// Empty option slots are skipped without taking a quad, which keeps the quad order in step
		// with GetMeshCount.
		for(int i0 = 0; i0 < OPTION; ++i0)
		{
			if(m_Option[i0] == null) continue;

			Display display = m_Display[DIGIT + i0];
			if(display.v >= 0)
			{
				Vector3 world_max = new Vector3(display.x + display.w / 2, display.y + display.h / 2);
				Vector3 world_min = new Vector3(display.x - display.w / 2, display.y - display.h / 2);
				Vector3 world_ul = new Vector3(display.x - display.w / 2, display.y + display.h / 2);
				Vector3 world_lr = new Vector3(display.x + display.w / 2, display.y - display.h / 2);
				MeshFactory.PlaneVerts(mesh_V, mesh_vc, world_ul, world_max, world_min, world_lr);
				//
				MeshFactory.PlaneColors(mesh_C, mesh_vc, m_Color, m_Color, m_Color, m_Color);
				//
				Sprite sprite = m_Option[display.v - DIGIT];
				// UGUI Sprite.
				Vector2 sprite_size = new Vector2(sprite.texture.width, sprite.texture.height);
				Vector2 sprite_max = sprite.rect.max;
				Vector2 sprite_min = sprite.rect.min;
				Vector2 uv_max = new Vector2(sprite_max.x / sprite_size.x, sprite_max.y / sprite_size.y);
				Vector2 uv_min = new Vector2(sprite_min.x / sprite_size.x, sprite_min.y / sprite_size.y);
				Vector2 uv_ul = new Vector2(sprite_min.x / sprite_size.x, sprite_max.y / sprite_size.y);
				Vector2 uv_lr = new Vector2(sprite_max.x / sprite_size.x, sprite_min.y / sprite_size.y);
				MeshFactory.PlaneUVs(mesh_U, mesh_vc, uv_ul, uv_max, uv_min, uv_lr);
			}
			else
			{
				MeshFactory.PlaneVerts(mesh_V, mesh_vc, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero);
				MeshFactory.PlaneUVs(mesh_U, mesh_vc, Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero);
			}

			mesh_vc ++;
		}

		// RecalculateBounds keeps the renderer bounds, which the bounds property returns, matching
		// the new layout; UploadMeshData(false) keeps the data readable for the next rewrite.
		mesh.vertices = mesh_V;
		mesh.colors = mesh_C;
		mesh.uv = mesh_U;
		mesh.RecalculateBounds();
		mesh.UploadMeshData(false);
	}
#endregion

#region Material
	/// <summary>
	/// All quads are drawn with the texture of the digit 0 sprite, so the UVs above are only
	/// correct when every sprite shares that texture.
	/// </summary>
	void BindMaterial()
	{
		if(m_Material == null || m_MaterialBlock == null || m_Number[0] == null) return;

		m_MaterialBlock.Clear();
		m_MaterialBlock.SetTexture("_MainTex", m_Number[0].texture);
		m_Renderer.SetPropertyBlock(m_MaterialBlock);
	}
#endregion
}
