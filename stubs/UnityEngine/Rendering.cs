// Stand-in for Unity's rendering types (Renderer, MeshRenderer, MeshFilter, Mesh, Material,
// MaterialPropertyBlock, SpriteRenderer, TextMesh, Font, GL, Graphics): plain, they hold the values set and
// draw nothing. Mesh keeps its arrays and computes its bounds; Renderer.bounds is the mesh's or sprite's
// bounds in world space, as Unity gives it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] m_Materials = new Material[0];
		bool m_Instanced;
		MaterialPropertyBlock m_Block;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { m_Materials = new Material[] { value }; m_Instanced = false; }
		}

		// As in Unity, the first read gives this renderer its own copy of the shared material.
		public Material material
		{
			get { Instance(); return m_Materials[0]; }
			set { sharedMaterial = value; }
		}

		void Instance()
		{
			if (m_Materials.Length == 0) m_Materials = new Material[] { null };
			if (m_Instanced) return;
			for (int i = 0; i < m_Materials.Length; i++)
			{
				// A renderer with no material gets a blank placeholder one.
				Material source = m_Materials[i];
				m_Materials[i] = source != null ? new Material(source) { name = source.name + " (Instance)" } : new Material { name = "Default-Material (Instance)" };
			}
			m_Instanced = true;
		}

		public void SetPropertyBlock(MaterialPropertyBlock properties)
		{
			m_Block = properties != null ? properties.Copy() : null;
		}

		// Local bounds of what is drawn; the world bounds are these through the transform.
		internal virtual Bounds localBounds { get { return new Bounds(Vector3.zero, Vector3.zero); } }

		public Bounds bounds
		{
			get
			{
				Bounds local = localBounds;
				Vector3 min = local.min, max = local.max;
				Bounds world = new Bounds(transform.TransformPoint(min), Vector3.zero);
				for (int i = 1; i < 8; i++)
				{
					world.Encapsulate(transform.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
				}
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds localBounds
		{
			get
			{
				MeshFilter filter = GetComponent<MeshFilter>();
				if (filter != null && filter.sharedMesh != null) return filter.sharedMesh.bounds;
				return base.localBounds;
			}
		}
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		bool m_Owned;

		public Mesh sharedMesh
		{
			get { return m_Mesh; }
			set { m_Mesh = value; m_Owned = false; }
		}

		// As in Unity: a filter with no mesh gets a new one; a shared mesh is copied once on first read.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) { m_Mesh = new Mesh(); m_Owned = true; }
				else if (!m_Owned) { m_Mesh = m_Mesh.Copy(); m_Owned = true; }
				return m_Mesh;
			}
			set { m_Mesh = value; m_Owned = true; }
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UV = new Vector2[0];
		Color[] m_Colors = new Color[0];
		int[] m_Triangles = new int[0];

		public Mesh() { name = ""; }

		internal Mesh Copy()
		{
			Mesh copy = new Mesh();
			copy.name = name;
			copy.m_Vertices = m_Vertices;
			copy.m_Normals = m_Normals;
			copy.m_UV = m_UV;
			copy.m_Colors = m_Colors;
			copy.m_Triangles = m_Triangles;
			copy.bounds = bounds;
			return copy;
		}

		// The getters hand out copies, as Unity's do.
		public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = CopyOf(value); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } set { m_UV = CopyOf(value); } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = CopyOf(value); } }
		public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = CopyOf(value); } }
		public Bounds bounds { get; set; }

		static T[] CopyOf<T>(T[] value) { return value != null ? (T[])value.Clone() : new T[0]; }

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Normals = new Vector3[0];
			m_UV = new Vector2[0];
			m_Colors = new Color[0];
			m_Triangles = new int[0];
			bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
			Vector3 min = m_Vertices[0], max = m_Vertices[0];
			foreach (Vector3 v in m_Vertices)
			{
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		public void RecalculateNormals()
		{
			Vector3[] normals = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 n = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				normals[a] += n; normals[b] += n; normals[c] += n;
			}
			for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
			m_Normals = normals;
		}

		/// <summary>
		/// An empty body: unlike Unity, where this hints that the mesh will be updated often, it
		/// changes nothing here.
		/// </summary>
		public void MarkDynamic() { }

		/// <summary>
		/// Nothing is uploaded and the arrays stay readable even when markNoLongerReadable is true,
		/// unlike Unity, where true frees the mesh's CPU-side data.
		/// </summary>
		public void UploadMeshData(bool markNoLongerReadable) { }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		// A blank placeholder material (also what Resources.Load makes).
		internal Material() { name = ""; }

		public Material(Material source)
		{
			name = source.name;
			foreach (KeyValuePair<string, object> it in source.m_Properties) m_Properties[it.Key] = it.Value;
		}

		// Instantiate's copy has its own properties (a field-by-field copy would share the source's).
		internal override Object CloneObject() { return new Material(this) { hideFlags = hideFlags }; }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public void SetColor(string name, Color value) { m_Properties[name] = value; }
		public void SetTexture(string name, Texture value) { m_Properties[name] = value; }
		public void SetVector(string name, Vector4 value) { m_Properties[name] = value; }
		public void SetFloat(string name, float value) { m_Properties[name] = value; }
		Texture GetTexture(string name) { object v; return m_Properties.TryGetValue(name, out v) ? v as Texture : null; }
	}

	public sealed class MaterialPropertyBlock
	{
		readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public void Clear() { m_Properties.Clear(); }
		public void SetTexture(string name, Texture value) { m_Properties[name] = value; }

		internal MaterialPropertyBlock Copy() { MaterialPropertyBlock copy = new MaterialPropertyBlock(); copy.CopyFrom(this); return copy; }
		internal void CopyFrom(MaterialPropertyBlock source) { foreach (KeyValuePair<string, object> it in source.m_Properties) m_Properties[it.Key] = it.Value; }
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;

		internal override Bounds localBounds { get { return sprite != null ? sprite.bounds : base.localBounds; } }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	[RequireComponent(typeof(MeshRenderer))]
	public sealed class TextMesh : Component
	{
		/// <summary>
		/// The text is only stored and no mesh is built from it, so the MeshRenderer beside it
		/// reports zero-size bounds, unlike Unity, where TextMesh generates the text geometry.
		/// </summary>
		public string text { get; set; } = "";
		public Font font { get; set; }
		public float characterSize { get; set; } = 1f;
		public bool richText { get; set; } = true;
		public Color color { get; set; } = Color.white;
	}

	public sealed class Font : Object
	{
		public Font() { name = ""; }
		public Font(string name) { this.name = name; }

		public Material material { get; set; }
		public int fontSize { get; set; }
	}

	// Immediate-mode drawing: nothing is drawn.
	public static class GL
	{
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }
	}

	public static class Graphics
	{
		/// <summary>
		/// Draws nothing and ignores every argument, unlike Unity, which draws the texture in
		/// screen coordinates.
		/// </summary>
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder) { }
	}
}
