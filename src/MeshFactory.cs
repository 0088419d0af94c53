/*
 * Builds Unity meshes for batched quads and triangles and patches single shapes afterward.
 * Triangle and Plane lay each shape out as a fixed block of three or four vertices starting at
 * index times 3 or 4, with unit-size positions centred on the origin, matching 0–1 UVs and white
 * colors, and mark the mesh dynamic. The per-shape setters depend on that block layout: they fetch
 * the mesh array, overwrite one block and assign the array back. Sprite copies a sprite's own
 * geometry into a new mesh instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 動的メッシュファクトリ
/// </summary>
public static class MeshFactory
{
	/// <summary>
	/// 3角形メッシュを作る
	/// </summary>
	/// <param name="size">メッシュ数</param>
	/// <returns>新規に作成したメッシュ</returns>
	public static Mesh Triangle(int size)
	{
		List<Vector3> verticies = new List<Vector3>(size * 3);
		List<Vector2> uvs = new List<Vector2>(size * 3);
		List<Color> colors = new List<Color>(size * 3);
		// Indices equal vertices here, one triangle per three vertices, so both lists get size*3.
		List<int> triangles = new List<int>(size * 3);

		for(int i = 0; i < size; ++i)
		{
			int ii = i * 3;

			// Order is right-top, left-bottom, left-top; each UV below is the position plus 0.5.
			Vector3[] vs = new Vector3[]
			{
				new Vector3( 0.5f,  0.5f, 0.0f),
				new Vector3(-0.5f, -0.5f, 0.0f),
				new Vector3(-0.5f,  0.5f, 0.0f),
			};

			Vector2[] uv = new Vector2[]
			{
				new Vector2(1.0f, 1.0f),
				new Vector2(0.0f, 0.0f),
				new Vector2(0.0f, 1.0f),
			};

			Color[] col = new Color[]
			{
				Color.white,
				Color.white,
				Color.white,
			};

			int[] tr = new int[]
			{
				0 + ii, 1 + ii, 2 + ii,
			};

			verticies.AddRange(vs);
			uvs.AddRange(uv);
			colors.AddRange(col);
			triangles.AddRange(tr);
		}

		// size 0 yields an empty mesh, which Sprite returns for a null sprite.
		Mesh mesh = new Mesh();
		mesh.vertices = verticies.ToArray();
		mesh.colors = colors.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.uv = uvs.ToArray();
		// Normals come from the triangle winding; MarkDynamic hints that the buffers will be
		// rewritten often, as the setters do.
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.MarkDynamic();
		return mesh;
	}

	//!< 3角形の頂点設定
	public static void TriangleVerts(Mesh mesh, int triangleindex, Vector3 v0, Vector3 v1, Vector3 v2)
	{
		int ii = triangleindex * 3;
		// Edits the fetched array, then assigns it back so the mesh takes the change; an index
		// past the last triangle throws.
		Vector3[] vs = mesh.vertices;
		vs[0 + ii] = v0;
		vs[1 + ii] = v1;
		vs[2 + ii] = v2;
		mesh.vertices = vs;
		// Bounds follow positions only, so the UV and color setters skip this.
		mesh.RecalculateBounds();
	}

	//!< 3角形のUV設定
	public static void TriangleUVs(Mesh mesh, int triangleindex, Vector2 v0, Vector2 v1, Vector2 v2)
	{
		int ii = triangleindex * 3;
		Vector2[] us = mesh.uv;
		us[0 + ii] = v0;
		us[1 + ii] = v1;
		us[2 + ii] = v2;
		mesh.uv = us;
	}

	//!< 3角形のカラー設定
	public static void TriangleColors(Mesh mesh, int triangleindex, Color v0, Color v1, Color v2)
	{
		int ii = triangleindex * 3;
		Color[] cs = mesh.colors;
		cs[0 + ii] = v0;
		cs[1 + ii] = v1;
		cs[2 + ii] = v2;
		mesh.colors = cs;
	}

	/// <summary>
	/// 平面メッシュを作る（右上、左下、左上、右下）の順で点を作成する
	/// </summary>
	/// <param name="size">メッシュ数</param>
	/// <returns>新規に作成したメッシュ</returns>
	public static Mesh Plane(int size)
	{
		List<Vector3> verticies = new List<Vector3>(size * 4);
		List<Vector2> uvs = new List<Vector2>(size * 4);
		List<Color> colors = new List<Color>(size * 4);
		List<int> triangles = new List<int>(size * 6); // 三角形２つで１つの平面を表現する

		for(int i = 0; i < size; ++i)
		{
			int ii = i * 4;

			// Slots are right-top 0, left-bottom 1, left-top 2, right-bottom 3, the order every
			// Plane setter writes.
			Vector3[] vs = new Vector3[]
			{
				new Vector3( 0.5f,  0.5f, 0.0f),
				new Vector3(-0.5f, -0.5f, 0.0f),
				new Vector3(-0.5f,  0.5f, 0.0f),
				new Vector3( 0.5f, -0.5f, 0.0f),
			};

			Vector2[] uv = new Vector2[]
			{
				new Vector2(1.0f, 1.0f),
				new Vector2(0.0f, 0.0f),
				new Vector2(0.0f, 1.0f),
				new Vector2(1.0f, 0.0f),
			};

			Color[] col = new Color[]
			{
				Color.white,
				Color.white,
				Color.white,
				Color.white,
			};

			// Triangles 0,1,2 (RT, LB, LT) and 3,1,0 (RB, LB, RT) share the diagonal 0–1; for
			// plane 1, ii is 4, giving 4,5,6 and 7,5,4.
			int[] tr = new int[]
			{
				0 + ii, 1 + ii, 2 + ii,
				3 + ii, 1 + ii, 0 + ii,
			};

			verticies.AddRange(vs);
			uvs.AddRange(uv);
			colors.AddRange(col);
			triangles.AddRange(tr);
		}

		Mesh mesh = new Mesh();
		mesh.vertices = verticies.ToArray();
		mesh.colors = colors.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.MarkDynamic();
		return mesh;
	}

	/// <summary>
	/// Each callback gets the plane index and the default array and returns the one to use; a null
	/// callback keeps the default, a null result drops that array for the plane. ii stays i*4
	/// whatever v returns, so t must match any changed vertex count, and u and c must keep uv and
	/// color counts equal to the vertices.
	/// </summary>
	public static Mesh Plane(
		int size, 
		Func<int, Vector3[], Vector3[]> v, 
		Func<int, Vector2[], Vector2[]> u, 
		Func<int, Color[], Color[]> c, 
		Func<int, int[], int[]> t)
	{
		List<Vector3> verticies = new List<Vector3>(size * 4);
		List<Vector2> uvs = new List<Vector2>(size * 4);
		List<Color> colors = new List<Color>(size * 4);
		List<int> triangles = new List<int>(size * 6); // 三角形２つで１つの平面を表現する

		for(int i = 0; i < size; ++i)
		{
			int ii = i * 4;

			Vector3[] vs = new Vector3[]
			{
				new Vector3( 0.5f,  0.5f, 0.0f),
				new Vector3(-0.5f, -0.5f, 0.0f),
				new Vector3(-0.5f,  0.5f, 0.0f),
				new Vector3( 0.5f, -0.5f, 0.0f),
			};

			Vector2[] uv = new Vector2[]
			{
				new Vector2(1.0f, 1.0f),
				new Vector2(0.0f, 0.0f),
				new Vector2(0.0f, 1.0f),
				new Vector2(1.0f, 0.0f),
			};

			Color[] col = new Color[]
			{
				Color.white,
				Color.white,
				Color.white,
				Color.white,
			};

			int[] tr = new int[]
			{
				0 + ii, 1 + ii, 2 + ii,
				3 + ii, 1 + ii, 0 + ii,
			};

			if(v != null) vs = v(i, vs);
			if(u != null) uv = u(i, uv);
			if(c != null) col = c(i, col);
			if(t != null) tr = t(i, tr);

			if(vs != null) verticies.AddRange(vs);
			if(uv != null) uvs.AddRange(uv);
			if(col != null) colors.AddRange(col);
			if(tr != null) triangles.AddRange(tr);
		}

		Mesh mesh = new Mesh();
		mesh.vertices = verticies.ToArray();
		mesh.colors = colors.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.MarkDynamic();
		return mesh;
	}

	//!< 平面の頂点設定
	public static void PlaneVerts(Mesh mesh, int planeindex, Vector3 lefttop, Vector3 righttop, Vector3 leftbottom, Vector3 rightbottom)
	{
		Vector3[] vs = mesh.vertices;
		PlaneVerts(vs, planeindex, lefttop, righttop, leftbottom, rightbottom);
		mesh.vertices = vs;
	}

	/// <summary>
	/// Maps named corners to the slots Plane built: right-top 0, left-bottom 1, left-top 2,
	/// right-bottom 3. Array overloads let a caller change several planes before one assignment.
	/// </summary>
	public static void PlaneVerts(Vector3[] verts, int planeindex, Vector3 lefttop, Vector3 righttop, Vector3 leftbottom, Vector3 rightbottom)
	{
		int ii = planeindex * 4;
		verts[0 + ii] = righttop;
		verts[1 + ii] = leftbottom;
		verts[2 + ii] = lefttop;
		verts[3 + ii] = rightbottom;
	}

	//!< 平面のUV設定
	public static void PlaneUVs(Mesh mesh, int planeindex, Vector2 lefttop, Vector2 righttop, Vector2 leftbottom, Vector2 rightbottom)
	{
		Vector2[] us = mesh.uv;
		PlaneUVs(us, planeindex, lefttop, righttop, leftbottom, rightbottom);
		mesh.uv = us;
	}

	public static void PlaneUVs(Vector2[] uvs, int planeindex, Vector2 lefttop, Vector2 righttop, Vector2 leftbottom, Vector2 rightbottom)
	{
		int ii = planeindex * 4;
		uvs[0 + ii] = righttop;
		uvs[1 + ii] = leftbottom;
		uvs[2 + ii] = lefttop;
		uvs[3 + ii] = rightbottom;
	}

	//!< 平面のカラー設定
	public static void PlaneColors(Mesh mesh, int planeindex, Color lefttop, Color righttop, Color leftbottom, Color rightbottom)
	{
		Color[] cs = mesh.colors;
		PlaneColors(cs, planeindex, lefttop, righttop, leftbottom, rightbottom);
		mesh.colors = cs;
	}

	public static void PlaneColors(Color[] cols, int planeindex, Color lefttop, Color righttop, Color leftbottom, Color rightbottom)
	{
		int ii = planeindex * 4;
		cols[0 + ii] = righttop;
		cols[1 + ii] = leftbottom;
		cols[2 + ii] = lefttop;
		cols[3 + ii] = rightbottom;
	}

	//!< スプライトのメッシュ化
	public static Mesh Sprite(Sprite sprite)
	{
		if(sprite == null)
			return MeshFactory.Triangle(0);

		// Sprite vertices are 2D and become Vector3 with z 0; triangle indices are copied into int
		// and colors set white.
		Vector3[] vs = new Vector3[sprite.vertices.Length];
		Color[] cs = new Color[sprite.vertices.Length];
		int[] ts = new int[sprite.triangles.Length];
		Vector2[] us = new Vector2[sprite.vertices.Length];
		for(int i = 0; i < sprite.vertices.Length; ++i)
		{
			vs[i] = sprite.vertices[i];
			cs[i] = Color.white;
			us[i] = sprite.uv[i];
		}

		for(int i = 0; i < sprite.triangles.Length; ++i)
		{
			ts[i] = sprite.triangles[i];
		}

		Mesh mesh = new Mesh();
		mesh.vertices = vs;
		mesh.colors = cs;
		mesh.triangles = ts;
		mesh.uv = us;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
		mesh.MarkDynamic();
		return mesh;
	}
}
