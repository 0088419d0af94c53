/*
 * Draws a sprite as a generated mesh on the same GameObject, in one of four layouts: the sprite's
 * own tight geometry, a rect stretched to a size (Fill), a rect repeated over a size (Tiling), or
 * a nine-cell border layout (NinePatch). Change tracking has two tiers. IsDirty compares the
 * requested settings with the m_Mesh* snapshot stored by the last CreateMesh, and a difference
 * triggers a rebuild of the mesh topology. The m_Dirty* flags mark vertex, colour and UV content
 * for BindMesh to rewrite. Update runs CreateMesh, then BindMesh and BindMaterial, in that order;
 * BindMesh fills each quad from GetMeshVerts and GetMeshUVs, and Apply forces the same pass.
 */
using UnityEngine;
using System;

[AddComponentMenu("GameFramework HUD/ImageSprite2D")]
[ExecuteInEditMode]
public class ImageSprite2D : HUDBehaviour
{
	[SerializeField,HideInInspector]
	private MeshRenderer m_Renderer;
	[SerializeField,HideInInspector]
	private MeshFilter m_MeshFilter;
	
	[SerializeField]
	private Color m_Color=Color.white;
	private bool m_DirtyVerts = false;
	private bool m_DirtyColors = false;
	private bool m_DirtyUVs = false;
	
	[SerializeField,Observe("OnValidateChangeSprite")]
	private Sprite m_Sprite=null;
	[SerializeField,Observe("OnValidateChangeMaterial")]
	private Material m_Material=null;
	public enum ImageType { Sprite, Fill, Tiling, NinePatch }
	[SerializeField]
	private ImageType m_ImageType=ImageType.Sprite;
	private ImageType m_MeshType=ImageType.Sprite;
	[SerializeField,Observe("OnValidateChangeMode")]
	private bool m_ImageFlipX=false;
	private bool m_MeshFlipX=false;
	[SerializeField,Observe("OnValidateChangeMode")]
	private bool m_ImageFlipY=false;
	private bool m_MeshFlipY=false;
	private Sprite m_MeshSprite=null;
	private int m_MeshCount=0;
	public enum SpriteMode { Tight, Plane }
	[SerializeField,Observe("OnValidateChangeMode")]
	private SpriteMode m_SpriteMode=SpriteMode.Tight;
	private SpriteMode m_MeshSpriteMode=SpriteMode.Tight;
	public enum TilingMode { Meshes, UVs }
	[SerializeField,Observe("OnValidateChangeMode")]
	private TilingMode m_TilingMode=TilingMode.Meshes;
	private TilingMode m_MeshTilingMode=TilingMode.Meshes;
	public enum PatchMode { Full, Edge }
	[SerializeField,Observe("OnValidateChangeMode")]
	private PatchMode m_PatchMode=PatchMode.Full;
	private PatchMode m_MeshPatchMode=PatchMode.Full;
	[SerializeField]
	private float m_Width=0f;
	[SerializeField]
	private float m_Height=0f;
	
	/// <summary>
	/// World-space bounds of the generated mesh, taken through the Transformed extension; without a
	/// filter or mesh it falls back to the base bounds.
	/// </summary>
	public override Bounds bounds
	{
		get
		{
			return m_MeshFilter!=null&&m_MeshFilter.mesh!=null?m_MeshFilter.mesh.bounds.Transformed(transform):base.bounds;
		}
	}
	public override Color color
	{
		get { return m_Color; }
		// Only the colour channel is rewritten; geometry and UVs stay as they are.
		set { m_Color = value; m_DirtyColors=true; }
	}
	public bool visible
	{
		get { return m_Renderer.enabled; }
		set { m_Renderer.enabled = value; }
	}
	public float width
	{
		get { return m_Width; }
		// Size drives vertex and UV placement; for Tiling it also changes the quad count, which
		// IsDirty detects by comparing counts and answers with a rebuild.
		set { m_Width = value; m_DirtyVerts=m_DirtyUVs=true; }
	}
	public float height
	{
		get { return m_Height; }
		set { m_Height = value; m_DirtyVerts=m_DirtyUVs=true; }
	}
	/// <summary>
	/// These setters raise no dirty flag: IsDirty notices the change by comparing against the
	/// m_Mesh* snapshot, and CreateMesh then marks every channel dirty.
	/// </summary>
	public ImageType type
	{
		get { return m_ImageType; }
		set { m_ImageType = value; }
	}
	public Sprite sprite
	{
		get { return m_Sprite; }
		set { m_Sprite = value; }
	}
	public bool flipX
	{
		get { return m_ImageFlipX; }
		set { m_ImageFlipX = value; }
	}
	public bool flipY
	{
		get { return m_ImageFlipY; }
		set { m_ImageFlipY = value; }
	}
	
	/// <summary>
	/// Per-vertex overrides that BindMesh reads four entries per quad, in top-left, top-right,
	/// bottom-left, bottom-right order; entries past an array's length are skipped, so a shorter
	/// array only affects the first quads.
	/// </summary>
	public static class Utility
	{
		public static void UVOffset(ImageSprite2D image, Vector2[] offset)
		{
			image._uvOffset=offset;
			image.m_DirtyUVs=image.m_DirtyColors=true;
		}
		
		public static void UVAlpha(ImageSprite2D image, float[] alpha)
		{
			image._uvAlpha=alpha;
			image.m_DirtyColors=true;
		}
	}
	private Vector2[] _uvOffset=null;
	private float[] _uvAlpha=null;
	
	/// <summary>
	/// Created in Start, so BindMaterial does nothing before Start has run.
	/// </summary>
	private MaterialPropertyBlock m_MaterialBlock;
	
	private void RequiredComponents()
	{
		if(m_Renderer == null||m_MeshFilter==null)
		{
			if(m_Renderer==null)
			{
				m_Renderer=gameObject.RequireComponent<MeshRenderer>();
				// A newly added renderer gets the default sprite material, also stored in
				// m_Material so BindMaterial has a material to check; an existing renderer keeps
				// its serialized material.
				m_Renderer.material=m_Material=Extensions.spritesdefault;
			}
			if(m_MeshFilter==null)
			{
				m_MeshFilter = gameObject.RequireComponent<MeshFilter>();
			}
		}
	}
	
	private void Awake() {
		RequiredComponents();
		
		// Applies hide flags to the two helper components through ObjectsHideFlags.
		new UnityEngine.Object[]{m_Renderer,m_MeshFilter}.ObjectsHideFlags();
	}
	
	private void Start()
	{
		m_MaterialBlock=new MaterialPropertyBlock();

		// Forcing all three channels dirty makes the first BindMesh fill every vertex, colour and
		// UV even when IsDirty finds a mesh already built.
		m_DirtyVerts=true;
		m_DirtyColors=true;
		m_DirtyUVs=true;
		if (IsDirty())
		{
			CreateMesh();
		}
		if (IsChanged())
		{
			BindMesh();
			BindMaterial();
		}
	}
	private void Update()
	{
		// The rebuild must come before binding: CreateMesh swaps in a fresh mesh and raises all
		// dirty flags, and BindMesh consumes them in the same frame.
		if (IsDirty())
		{
			CreateMesh();
		}
		if (IsChanged())
		{
			BindMesh();
			BindMaterial();
		}
	}
	private void OnDestroy()
	{
		// Removes the renderer and filter this component required.
		new object[]{m_MeshFilter,m_Renderer}.DestoryComponents();
	}

	/// <summary>
	/// UV tiling is accepted only when both texture sides equal PowerOfTwo.Upper of themselves and
	/// the sprite rect covers the whole texture; otherwise CreateMesh falls back to mesh tiling. A
	/// null sprite is never valid.
	/// </summary>
	private bool IsModeValid(ImageType imgtype, Sprite sprite, SpriteMode sprmode, TilingMode tilmode)
	{
		bool flag = true;
		
		if (sprite == null)
		{
			return false;
		}
		
		if (imgtype == ImageType.Tiling && tilmode == TilingMode.UVs)
		{
			if (sprite.texture.width != PowerOfTwo.Upper(sprite.texture.width)) flag = false;
			if (sprite.texture.height != PowerOfTwo.Upper(sprite.texture.height)) flag = false;
			if (sprite.rect.width != sprite.texture.width) flag=false;
			if (sprite.rect.height != sprite.texture.height) flag=false;
		}
		
		return flag;
	}
	/// <summary>
	/// True when the mesh must be rebuilt rather than just refilled: there is no mesh yet, or a
	/// layout setting differs from the snapshot the last CreateMesh stored.
	/// </summary>
	private bool IsDirty()
	{
		if (m_MeshFilter!=null&&m_MeshFilter.sharedMesh == null)
		{
			return true;
		}
		
		if (m_MeshType != m_ImageType)
		{
			return true;
		}
		
		if (m_MeshFlipX != m_ImageFlipX)
		{
			return true;
		}
		
		if (m_MeshFlipY != m_ImageFlipY)
		{
			return true;
		}
		
		// When CreateMesh substituted the white sprite for a missing one, m_Sprite is null while
		// the snapshot holds the white sprite. This pair of checks keeps that state stable and
		// rebuilds only once a real sprite is assigned.
		if (m_MeshSprite != Extensions.whitesprite && m_Sprite != m_MeshSprite)
		{
			return true;
		}
		
		if (m_MeshSprite == Extensions.whitesprite && m_Sprite != null)
		{
			return true;
		}
		
		// GetMeshCount() uses the snapshot settings but the current m_Width and m_Height, so a
		// size change that alters the tile count triggers a rebuild.
		if (m_MeshCount != GetMeshCount())
		{
			return true;
		}
		
		if (m_MeshSpriteMode != m_SpriteMode)
		{
			return true;
		}
		
		if (m_MeshTilingMode != m_TilingMode)
		{
			return true;
		}
		
		if (m_MeshPatchMode != m_PatchMode)
		{
			return true;
		}
		
		return false;
	}
	private bool IsChanged()
	{
		if (m_DirtyVerts||m_DirtyColors||m_DirtyUVs)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Quad count for the snapshot settings; the column and row counts are discarded.
	/// </summary>
	private int GetMeshCount()
	{
		int a, b;
		return GetMeshCount(m_MeshSprite, m_MeshType, m_MeshSpriteMode, m_MeshTilingMode, out a, out b);
	}
	/// <summary>
	/// One-entry cache shared by the tiling and tight-sprite paths; each overwrites the sprite key,
	/// and a NaN width marks the tight path's entry, so they invalidate each other.
	/// </summary>
	private Sprite _sprite=null;
	private int _spritetrianglesLength=0;
	private float _width=0,_height=0;
	/// <summary>
	/// _tilingcnt is reused only while the sprite, m_Width and m_Height all match the values stored
	/// beside it.
	/// </summary>
	private int _tilingcnt=0;
	/// <summary>
	/// Returns how many quads the layout needs, plus the column and row counts. The quad count is 0
	/// with no sprite, 9 in a 3 by 3 grid for NinePatch, 1 for UV tiling, Fill and Plane, columns
	/// times rows for mesh tiling, and the sprite's triangle count for a tight sprite.
	/// </summary>
	private int GetMeshCount(Sprite sprite, ImageType type, SpriteMode sprmode, TilingMode tilmode, out int hcnt, out int vcnt)
	{
		hcnt = vcnt = 0;
		
		if (sprite == null)
		{
			return 0;
		}
		
		hcnt = vcnt = 1;
		
		if (type == ImageType.NinePatch)
		{
			hcnt = vcnt = 3;
			return 9;
		}
		
		if (type == ImageType.Tiling)
		{
			if (tilmode == TilingMode.UVs)
			{
				return 1;
			}

			if (_sprite == sprite && _width == m_Width && _height == m_Height)
			{
				return _tilingcnt;
			}

			// Counts use the magnitude of the size, so a negative (flipped) width or height yields
			// the same tile count.
			float w=Mathf.Abs(m_Width);
			float h=Mathf.Abs(m_Height);

			// Distance that the area extends past the sprite on each side, with the pivot held
			// fixed. Example: width 100, pivot.x 10, rect.width 40 gives left -15 and right 45.
			float left = sprite.pivot.x - w * (sprite.pivot.x / sprite.rect.width);
			float right = sprite.pivot.x + w * (1f - sprite.pivot.x / sprite.rect.width) - sprite.rect.width;
			float bottom = sprite.pivot.y - h * (sprite.pivot.y / sprite.rect.height);
			float top = sprite.pivot.y + h * (1f - sprite.pivot.y / sprite.rect.height) - sprite.rect.height;
			
			// Each overhanging side adds one full tile per whole rect plus one partial tile. In
			// the example above: hcnt = 1 + (1+1) + (0+1) = 4.
			if (right > 0) hcnt += (int)Mathf.Abs(right / sprite.rect.width) + (right == sprite.rect.width ? 0 : 1);
			if (left < 0) hcnt += (int)Mathf.Abs(left / sprite.rect.width) + (left == sprite.rect.width ? 0 : 1);

			if (top > 0) vcnt += (int)Mathf.Abs(top / sprite.rect.height) + (top == sprite.rect.height ? 0 : 1); 
			if (bottom < 0) vcnt += (int)Mathf.Abs(bottom / sprite.rect.height) + (bottom == sprite.rect.height ? 0 : 1); 
			
			_sprite=sprite;
			_width=m_Width;
			_height=m_Height;
			return (_tilingcnt=hcnt*vcnt);
		}

		if (type == ImageType.Fill)
		{
			return 1;
		}
		
		if (sprmode == SpriteMode.Plane)
		{
			return 1;
		}
		
		if (_sprite == sprite && float.IsNaN(_width))
		{
			return _spritetrianglesLength;
		}

		_sprite=sprite;
		// NaN never compares equal, so the tiling check above misses after this and recomputes,
		// while this path recognises its own entry by the NaN.
		_width=_height=float.NaN;
		
		return (_spritetrianglesLength = sprite.triangles.Length / 3);
	}
	
	/// <summary>
	/// Produces the local-space rectangle of quad meshes for a width and height that are negative
	/// when flipped.
	/// </summary>
	private void GetMeshVerts(int meshes, float width, float height, int hcount, int vcount, out float left, out float top, out float right, out float bottom)
	{
		Rect rect = m_MeshSprite.rect;
		Vector2 pivot = m_MeshSprite.pivot;
		
		if (m_MeshType == ImageType.NinePatch)
		{
			Vector4 border = m_MeshSprite.border;
			
			// x_0 and y_0 shift the grid so the pivot keeps its relative position in the area, as
			// it does for Fill.
			float x_0 = width * (pivot.x / rect.width); // to disable pivot
			float y_0 = height * (pivot.y / rect.height); // to disable pivot
			
			// Borders keep their native size unless the area is smaller than the rect, where they
			// shrink in proportion. Example: rect width 64 with side borders 16 and width 32 gives
			// sx 0.5 and 8-unit side columns; width 128 gives sx 1 and columns 16, 96 and 16 wide.
			float sx = Mathf.Abs(width) < rect.width ? (width / rect.width) : Mathf.Sign(width);
			float sy = Mathf.Abs(height) < rect.height ? (height / rect.height) : Mathf.Sign(height);
			
			// Cells are numbered row by row: index mod 3 picks the left, middle or right column.
			// Rows 0–2, 3–5 and 6–8 run from the high-y edge, which uses border.y, down to the
			// low-y edge, which uses border.w.
			if (meshes == 0 || meshes == 3 || meshes == 6)
			{
				left = 0 * sx - x_0;
				right = border.x * sx - x_0;
			}
			else if (meshes == 1 || meshes == 4 || meshes == 7)
			{
				left = border.x * sx - x_0;
				right = width - border.z * sx - x_0;
			}
			else
			{
				left = width - border.z * sx - x_0;
				right = left + border.z * sx;
			}
			
			if (meshes == 0 || meshes == 1 || meshes == 2)
			{
				top = height - border.y * sy - y_0;
				bottom = top + border.y * sy;
			}
			else if (meshes == 3 || meshes == 4 || meshes == 5)
			{
				top = border.w * sy - y_0;
				bottom = height - border.y * sy - y_0;
			}
			else
			{
				top = 0 * sy - y_0;
				bottom = border.w * sy - y_0;
			}
		}
		else
		if (m_MeshType == ImageType.Tiling)
		{
			// The whole area's edges relative to the pivot, with the sprite rect scaled to width
			// and height.
			float width_l = (    0 - (pivot.x - 0)) * (width / rect.width);
			float width_r = (rect.width - (pivot.x - 0)) * (width / rect.width);
			float height_t = (     0 - (pivot.y - 0)) * (height / rect.height);
			float height_b = (rect.height - (pivot.y - 0)) * (height / rect.height);
			
			if (m_MeshTilingMode == TilingMode.UVs)
			{
				left = width_l;
				right = width_r;
				top = height_t;
				bottom = height_b;
			}
			else
			{
				// Column h and row v of this tile; inner boundaries fall on the sprite rect's own
				// edges, repeated every rect width, and only the first and last tiles are partial.
				int h = meshes % hcount;
				int v = meshes / hcount;
				
				if (h == 0)
					left = width_l;
				else
				{
					// pivot.x + width_l is the overhang left of the sprite rect, and its negated
					// remainder is the width of the partial first tile, or a whole rect when the
					// overhang is zero. Example: width 100, pivot 10 and rect 40 give width_l -25,
					// overhang -15 and partial 15, so the columns run -25..-10, -10..30, 30..70
					// and 70..75.
					float wl=pivot.x + width_l;
					wl=(wl==0?rect.width*Mathf.Sign(width):((wl) % (rect.width)*-1));
					left = width_l + wl + rect.width * (h - 1) * Mathf.Sign(width);
				}
				
				if (h < hcount - 1)
				{
					float wr=pivot.x + width_l;
					wr=(wr==0?rect.width*Mathf.Sign(width):((wr) % (rect.width)*-1));
					right = width_l + wr + rect.width * h * Mathf.Sign(width);
				}
				else
				{
					right = width_r;
				}
				
				if (v == 0)
					top = height_t;
				else
				{
					// Rows repeat the column logic with pivot.y and the rect height.
					float ht=pivot.y + height_t;
					ht=(pivot.y + height_t == 0?rect.height*Mathf.Sign(height):((pivot.y + height_t) % (rect.height)*-1));
					top = height_t + ht + rect.height * (v - 1) * Mathf.Sign(height);
				}
				
				if (v < vcount - 1)
				{
					float hb=pivot.y + height_t;
					hb=(pivot.y + height_t == 0?rect.height*Mathf.Sign(height):((pivot.y + height_t) % (rect.height)*-1));
					bottom = height_t + hb + rect.height * v * Mathf.Sign(height);
				}
				else
				{
					bottom = height_b;
				}
			}
		}
		else
		if (m_MeshType == ImageType.Fill)
		{
			// Fill stretches the rect to width and height around the pivot, so the pivot stays at
			// the origin.
			left = (    0 - (pivot.x - 0)) * (width / rect.width);
			right = (rect.width - (pivot.x - 0)) * (width / rect.width);
			top = (     0 - (pivot.y - 0)) * (height / rect.height);
			bottom = (rect.height - (pivot.y - 0)) * (height / rect.height);
		}
		else
		{
			// Plane sprites keep their native size; only the sign of width and height flips them.
			left = (    0 - (pivot.x - 0)) * Mathf.Sign(width);
			right = (rect.width - (pivot.x - 0)) * Mathf.Sign(width);
			top = (     0 - (pivot.y - 0)) * Mathf.Sign(height);
			bottom = (rect.height - (pivot.y - 0)) * Mathf.Sign(height);
		}
	}
	/// <summary>
	/// Gives quad meshes' texture coordinates as fractions of the texture size; top is the low-v
	/// edge and bottom the high one.
	/// </summary>
	private void GetMeshUVs(int meshes, float width, float height, int hcount, int vcount, out float left, out float top, out float right, out float bottom)
	{
		Rect rect = m_MeshSprite.rect;
		Vector2 pivot = m_MeshSprite.pivot;
		
		int tex_width = m_MeshSprite.texture.width;
		int tex_height = m_MeshSprite.texture.height;

		// Packed sprites in play mode are read from their place in the packed texture
		// (textureRect) instead of rect.
		if (Application.isPlaying && m_MeshSprite.packed)
		{
			rect = m_MeshSprite.textureRect;
		}
		
		if (m_MeshType == ImageType.NinePatch)
		{
			Vector4 border = m_MeshSprite.border;
			
			if (meshes == 0 || meshes == 3 || meshes == 6)
			{
				left = rect.xMin / tex_width;
				right = (rect.xMin + border.x) / tex_width;
			}
			else if (meshes == 1 || meshes == 4 || meshes == 7)
			{
				left = (rect.xMin + border.x) / tex_width;
				right = (rect.xMax - border.z) / tex_width;
			}
			else
			{
				left = (rect.xMax - border.z) / tex_width;
				right = rect.xMax / tex_width;
			}
			
			if (meshes == 0 || meshes == 1 || meshes == 2)
			{
				top = (rect.yMax - border.y) / tex_height;
				bottom = rect.yMax / tex_height;
			}
			else if (meshes == 3 || meshes == 4 || meshes == 5)
			{
				top = (rect.yMin + border.w) / tex_height;
				bottom = (rect.yMax - border.y) / tex_height;
			}
			else
			{
				top = rect.yMin / tex_height;
				bottom = (rect.yMin + border.w) / tex_height;
			}
		}
		else
		if (m_MeshType == ImageType.Tiling)
		{
			float wl,wr,ht,hb;
			// The same overhangs as in GetMeshCount: how far the area extends past the sprite rect
			// on each side, in the rect's units.
			wl = pivot.x - width * (pivot.x / rect.width);
			wr = pivot.x + width * (1f - pivot.x / rect.width) - rect.width;
			ht = pivot.y - height * (pivot.y / rect.height);
			hb = pivot.y + height * (1f - pivot.y / rect.height) - rect.height;
			
			if (m_MeshTilingMode == TilingMode.UVs)
			{
				// UV tiling uses one quad whose coordinates run past the rect by the overhang,
				// which is why IsModeValid requires the sprite to cover the whole texture;
				// negative sizes negate the coordinates to mirror it.
				left = (rect.xMin + wl) / tex_width;
				right = (rect.xMax + wr) / tex_width;
				top = (rect.yMin + ht) / tex_height;
				bottom = (rect.yMax + hb) / tex_height;
				if (width<0){left*=-1;right*=-1;}
				if (height<0){top*=-1;bottom*=-1;}
			}
			else
			{
				// For a flipped size, the overhangs are remapped before the end tiles' coordinates
				// are taken.
				if (width<0)
				{
					wl=(rect.width-wl)%rect.width;
					wr=(rect.width+wr)%rect.width*-1;
				}
				
				if (height<0)
				{
					ht=(rect.height-ht)%rect.height;
					hb=(rect.height+hb)%rect.height*-1;
				}
				
				int h = meshes % hcount;
				int v = meshes / hcount;
				
				// Inner tiles sample the whole rect, and the end tiles sample only the overhang
				// part. In the example, wl -15 maps to rect.xMax-15, the last 15 units, for the
				// 15-wide first tile; wr 45 reduces to 5 and gives rect.xMin+5 for the 5-wide last
				// tile.
				if (h == 0)
				{
					wl=wl%rect.width;
					wl=wl>=0?rect.xMin+wl:rect.xMax+wl;
					left = wl / tex_width;
				}
				else
				{
					left = rect.xMin / tex_width;
				}
				
				if (h < hcount - 1)
				{
					right = rect.xMax / tex_width;
				}
				else
				{
					wr=wr%rect.width;
					wr=(wr>0?rect.xMin+wr:rect.xMax+wr);
					right = wr / tex_width;
				}
				
				if (v == 0)
				{
					ht=ht%rect.height;
					ht=ht>=0?rect.yMin+ht:rect.yMax+ht;
					top = ht / tex_height;
				}
				else
				{
					top = rect.yMin / tex_height;
				}
				
				if (v < vcount - 1)
				{
					bottom = rect.yMax / tex_height;
				}
				else
				{
					hb=hb%rect.height;
					hb=(hb>0?rect.yMin+hb:rect.yMax+hb);
					bottom = hb / tex_height;
				}
			}
		}
		else
		if (m_MeshType == ImageType.Fill)
		{
			// Fill and Plane sprites both sample the whole rect.
			left = rect.xMin / tex_width;
			right = rect.xMax / tex_width;
			top = rect.yMin / tex_height;
			bottom = rect.yMax / tex_height;
		}
		else
		{
			left = rect.xMin / tex_width;
			right = rect.xMax / tex_width;
			top = rect.yMin / tex_height;
			bottom = rect.yMax / tex_height;
		}
	}
	
	/// <summary>
	/// Builds a fresh mesh for the current settings and records them as the snapshot IsDirty
	/// compares with. Settings are copied into locals first because the UV-tiling check may
	/// downgrade the tiling mode and a missing sprite may be replaced; the snapshot stores what was
	/// actually built.
	/// </summary>
	private void CreateMesh()
	{
		Sprite imgspr = m_Sprite;
		SpriteMode imgspr_mode = m_SpriteMode;
		TilingMode imgspr_tilmode = m_TilingMode;
		PatchMode imgspr_patmode = m_PatchMode;
		
		Mesh mesh = null;
		int meshcount = 0;
		
		if (m_ImageType == ImageType.Tiling && m_TilingMode == TilingMode.UVs && IsModeValid(m_ImageType, m_Sprite, m_SpriteMode, m_TilingMode) == false)
		{
			imgspr_tilmode = TilingMode.Meshes;
		}
		
		int hc, vc;
		// A tight sprite copies the sprite's own geometry; every other layout gets meshcount
		// separate quads.
		if (m_ImageType == ImageType.Sprite && m_SpriteMode == SpriteMode.Tight)
		{
			meshcount = GetMeshCount(m_Sprite, m_ImageType, imgspr_mode, imgspr_tilmode, out hc, out vc);
			mesh = MeshFactory.Sprite(m_Sprite);
		}
		else
		{
			if (imgspr == null && m_ImageType != ImageType.Sprite)
			{
				// Fill, Tiling and NinePatch draw with the white sprite when there is no sprite; a
				// Sprite in Plane mode with no sprite stays null and counts zero quads.
				imgspr = Extensions.whitesprite;
			}
			
			meshcount = GetMeshCount(imgspr, m_ImageType, imgspr_mode, imgspr_tilmode, out hc, out vc);
			
			if (m_ImageType == ImageType.NinePatch && imgspr_patmode == PatchMode.Edge)
			{
				// In Edge mode, the callback yields null for quad 4, the centre cell.
				mesh = MeshFactory.Plane(meshcount, null, null, null, (i,t)=>i!=4?t:null);
			}
			else
			{
				mesh = MeshFactory.Plane(meshcount);
			}
		}
		
		if (m_MeshFilter != null)
		{
			m_MeshFilter.mesh=mesh;
			// Keeps the generated mesh out of saved scenes and builds.
			mesh.hideFlags=HideFlags.DontSaveInEditor|HideFlags.DontSaveInBuild;
		}

		m_MeshType = m_ImageType;
		m_MeshFlipX = m_ImageFlipX;
		m_MeshFlipY = m_ImageFlipY;
		m_MeshSprite = imgspr;
		m_MeshCount = meshcount;
		m_MeshSpriteMode = imgspr_mode;
		m_MeshTilingMode = imgspr_tilmode;
		m_MeshPatchMode = imgspr_patmode;
		
		// A fresh mesh has no content yet, so every channel must be written.
		m_DirtyVerts=m_DirtyColors=m_DirtyUVs=true;
	}
	/// <summary>
	/// Writes the dirty channels into the existing mesh and clears the flags; with no mesh or no
	/// snapshot sprite it returns early, and the flags stay set for a later pass.
	/// </summary>
	private void BindMesh()
	{
		if (m_MeshFilter==null||m_MeshFilter.sharedMesh == null)
		{
			return;
		}
		
		if (m_MeshSprite == null)
		{
			return;
		}
		
		Mesh mesh = m_MeshFilter.sharedMesh;
		
		if (m_MeshType == ImageType.Sprite && m_MeshSpriteMode == SpriteMode.Tight)
		{
			if (m_DirtyVerts)
			{
				// Flips negate the sprite's own vertex positions; UVs come from the sprite mesh
				// and are not rewritten here.
				float hs=(m_MeshFlipX==true?-1:1);
				float vs=(m_MeshFlipY==true?-1:1);
				Vector3[] verts = mesh.vertices;
				for (int v = 0; v < verts.Length; v++)
				{
					verts[v] = new Vector3(m_MeshSprite.vertices[v].x * hs, m_MeshSprite.vertices[v].y * vs, 0);
				}
				mesh.vertices = verts;
			}
			if (m_DirtyColors)
			{
				Color[] colors=mesh.colors;
				for (int c = 0; c < mesh.colors.Length; c++)
				{
					colors[c] = m_Color;
				}
				mesh.colors = colors;
			}
			if (m_DirtyVerts||m_DirtyColors)
			{
				if (m_DirtyVerts) mesh.RecalculateBounds();
				// UploadMeshData(false) keeps the mesh readable, since these arrays are read back
				// on the next change.
				mesh.UploadMeshData(false);
			}
		}
		else
		{
			// Flips are applied by negating the size, which GetMeshVerts and GetMeshUVs turn into
			// mirrored positions and coordinates.
			float w,h;
			w=m_MeshFlipX==true?-m_Width:m_Width;
			h=m_MeshFlipY==true?-m_Height:m_Height;
			
			int hc, vc;
			int meshcount=GetMeshCount(m_MeshSprite, m_MeshType, m_MeshSpriteMode, m_MeshTilingMode, out hc, out vc);
			
			// Only the dirty channels are read back, changed and assigned.
			Vector3[] verts = m_DirtyVerts ? mesh.vertices : null;
			Color[] colors = m_DirtyColors ? mesh.colors : null;
			Vector2[] uvs = m_DirtyUVs ? mesh.uv : null;
			
			for (int i = 0; i < meshcount; i++)
			{
				// Each quad owns four vertices, so offset indexes its entries in _uvAlpha and
				// _uvOffset; quad 2 reads entries 8 to 11.
				int offset = i * 4;
				
				if (m_DirtyVerts)
				{
					float left, right, top, bottom;
					// GetMeshVerts' top slot carries the lower y edge for a positive height, so it
					// lands in bottom here and vice versa.
					GetMeshVerts(i, w, h, hc, vc, out left, out bottom, out right, out top);
					
					Vector3 tl = new Vector3(left, top, 0);
					Vector3 tr = new Vector3(right, top, 0);
					Vector3 bl = new Vector3(left, bottom, 0);
					Vector3 br = new Vector3(right, bottom, 0);
					
					MeshFactory.PlaneVerts(verts, i, tl, tr, bl, br);
				}
				
				if (m_DirtyColors)
				{
					Color tl = m_Color;
					Color tr = m_Color;
					Color bl = m_Color;
					Color br = m_Color;
					
					if (_uvAlpha!=null)
					{
						// Alpha entries scale the colour's alpha per vertex; a missing entry
						// leaves that vertex at m_Color.
						if (_uvAlpha.Length > offset) tl.a*=_uvAlpha[offset];
						if (_uvAlpha.Length > 1+offset) tr.a*=_uvAlpha[1+offset];
						if (_uvAlpha.Length > 2+offset) bl.a*=_uvAlpha[2+offset];
						if (_uvAlpha.Length > 3+offset) br.a*=_uvAlpha[3+offset];
					}
					
					MeshFactory.PlaneColors(colors, i, tl, tr, bl, br);
				}
				
				if (m_DirtyUVs)
				{
					float left, right, top, bottom;
					GetMeshUVs(i, w, h, hc, vc, out left, out top, out right, out bottom);
					
					Vector2 tl = new Vector2(left, top);
					Vector2 tr = new Vector2(right, top);
					Vector2 bl = new Vector2(left, bottom);
					Vector2 br = new Vector2(right, bottom);
					
					if (_uvOffset!=null)
					{
						if (_uvOffset.Length > offset) tl += _uvOffset[offset];
						if (_uvOffset.Length > 1+offset) tr += _uvOffset[1+offset];
						if (_uvOffset.Length > 2+offset) bl += _uvOffset[2+offset];
						if (_uvOffset.Length > 3+offset) br += _uvOffset[3+offset];
					}

					MeshFactory.PlaneUVs(uvs, i, tl, tr, bl, br);
				}
			}
			
			if (verts != null)
			{
				mesh.vertices = verts;
				// Bounds are refreshed only when positions changed.
				mesh.RecalculateBounds();
			}
			
			if (colors != null)
			{
				mesh.colors = colors;
			}
			
			if (uvs != null)
			{
				mesh.uv = uvs;
			}
			
			if (m_DirtyVerts || m_DirtyColors || m_DirtyUVs)
			{
				mesh.UploadMeshData(false);
			}
		}
		m_DirtyVerts=false;
		m_DirtyColors=false;
		m_DirtyUVs=false;
	}
	
	/// <summary>
	/// Sets the snapshot sprite's texture as _MainTex on this renderer through the property block,
	/// which is cleared first so no earlier property lingers.
	/// </summary>
	private void BindMaterial()
	{
		if (m_Material == null || m_MaterialBlock == null || m_MeshSprite == null)
		{
			return;
		}

		m_MaterialBlock.Clear();
		m_MaterialBlock.SetTexture("_MainTex", m_MeshSprite.texture);
		m_Renderer.SetPropertyBlock(m_MaterialBlock);
	}
	
	/// <summary>
	/// Runs the same rebuild-and-bind pass as a frame, for changes that must show at once.
	/// </summary>
	public void Apply()
	{
		Update();
	}
}
