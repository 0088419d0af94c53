// Stand-in for Unity's Texture, Texture2D, RenderTexture and Sprite: plain. A Texture2D holds its pixels as raw
// bytes (nothing is uploaded or drawn) and encodes them to a real PNG; a RenderTexture holds its size only (no
// camera renders into it, so pixels read from it are black). Sprite.Create computes the rect, pivot, bounds,
// vertices, uv and triangles that Unity gives a full-rect sprite.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public sealed class Texture2D : Texture
	{
		readonly TextureFormat m_Format;
		byte[] m_Data;

		// A blank placeholder texture (what Resources.Load makes): 32 x 32 white, the size the game's
		// built-in textures ("white", "mat") are cut at.
		internal Texture2D() : this(32, 32, TextureFormat.RGBA32, false)
		{
			for (int i = 0; i < m_Data.Length; i++) m_Data[i] = 255;
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			m_Format = textureFormat;
			m_Data = new byte[width * height * Channels(textureFormat)];
			name = "";
		}

		static int Channels(TextureFormat format)
		{
			return format == TextureFormat.Alpha8 ? 1 : format == TextureFormat.RGB24 ? 3 : 4;
		}

		public byte[] GetRawTextureData() { return (byte[])m_Data.Clone(); }

		// Reads a block of the active render target into the pixels. Nothing is ever rendered here, so
		// the block reads black (opaque).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			int channels = Channels(m_Format);
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					int px = destX + x, py = destY + y;
					if (px < 0 || py < 0 || px >= width || py >= height) continue;
					int at = (py * width + px) * channels;
					for (int c = 0; c < channels; c++) m_Data[at + c] = 0;
					if (m_Format == TextureFormat.RGBA32) m_Data[at + 3] = 255;
					else if (m_Format == TextureFormat.ARGB32 || m_Format == TextureFormat.Alpha8) m_Data[at] = 255;
				}
			}
		}

		public void Apply() { }

		// A real PNG of the pixels (8-bit RGB or RGBA; rows are stored bottom-up as in Unity).
		public byte[] EncodeToPNG()
		{
			int channels = Channels(m_Format);
			bool alpha = channels != 3;
			int stride = width * (alpha ? 4 : 3);
			byte[] raw = new byte[(stride + 1) * height];
			for (int y = 0; y < height; y++)
			{
				int row = (height - 1 - y) * (stride + 1);
				for (int x = 0; x < width; x++)
				{
					int src = (y * width + x) * channels, dst = row + 1 + x * (alpha ? 4 : 3);
					if (m_Format == TextureFormat.Alpha8) { raw[dst] = raw[dst + 1] = raw[dst + 2] = 255; raw[dst + 3] = m_Data[src]; }
					else if (m_Format == TextureFormat.ARGB32) { raw[dst] = m_Data[src + 1]; raw[dst + 1] = m_Data[src + 2]; raw[dst + 2] = m_Data[src + 3]; raw[dst + 3] = m_Data[src]; }
					else Array.Copy(m_Data, src, raw, dst, channels);
				}
			}
			using (MemoryStream png = new MemoryStream())
			{
				png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				byte[] header = new byte[13];
				BigEndian(header, 0, (uint)width);
				BigEndian(header, 4, (uint)height);
				header[8] = 8;
				header[9] = (byte)(alpha ? 6 : 2);
				Chunk(png, "IHDR", header);
				using (MemoryStream packed = new MemoryStream())
				{
					using (ZLibStream zlib = new ZLibStream(packed, CompressionLevel.Optimal, true)) zlib.Write(raw, 0, raw.Length);
					Chunk(png, "IDAT", packed.ToArray());
				}
				Chunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		static void BigEndian(byte[] buffer, int at, uint value)
		{
			buffer[at] = (byte)(value >> 24); buffer[at + 1] = (byte)(value >> 16); buffer[at + 2] = (byte)(value >> 8); buffer[at + 3] = (byte)value;
		}

		static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xffffffff;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, ~crc);
			png.Write(head, 0, 8);
			png.Write(data, 0, data.Length);
			png.Write(tail, 0, 4);
		}
	}

	public sealed class RenderTexture : Texture
	{
		// A blank placeholder render target.
		internal RenderTexture() { name = ""; }

		public static RenderTexture active { get; set; }
	}

	public sealed class Sprite : Object
	{
		Vector2[] m_Vertices;
		Vector2[] m_UV;
		ushort[] m_Triangles;

		// A blank placeholder sprite (what Resources.Load makes): the whole of a blank texture.
		internal Sprite() : this(new Texture2D(), new Rect(0f, 0f, 32f, 32f), new Vector2(0.5f, 0.5f), 100f) { }

		Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			name = "";
			this.texture = texture;
			this.rect = rect;
			this.pixelsPerUnit = pixelsPerUnit;
			// Unity's pivot is in pixels from the rect's bottom-left corner; Create takes it normalised.
			this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			float left = -this.pivot.x / pixelsPerUnit, bottom = -this.pivot.y / pixelsPerUnit;
			float right = left + rect.width / pixelsPerUnit, top = bottom + rect.height / pixelsPerUnit;
			bounds = new Bounds(new Vector3((left + right) * 0.5f, (bottom + top) * 0.5f, 0f), new Vector3(right - left, top - bottom, 0f));
			m_Vertices = new Vector2[] { new Vector2(left, bottom), new Vector2(left, top), new Vector2(right, top), new Vector2(right, bottom) };
			float tw = texture != null && texture.width > 0 ? texture.width : rect.width;
			float th = texture != null && texture.height > 0 ? texture.height : rect.height;
			float u0 = rect.xMin / tw, u1 = rect.xMax / tw, v0 = rect.yMin / th, v1 = rect.yMax / th;
			m_UV = new Vector2[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) };
			// Two triangles, clockwise as seen from the camera.
			m_Triangles = new ushort[] { 0, 1, 2, 2, 3, 0 };
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			return new Sprite(texture, rect, pivot, pixelsPerUnit);
		}

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		// A sprite that is not packed in an atlas covers its rect of the texture.
		public Rect textureRect { get { return rect; } }
		public bool packed { get { return false; } }
		public Vector4 border { get { return Vector4.zero; } }
		public Vector2 pivot { get; private set; }
		public Bounds bounds { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Vector2[] vertices { get { return (Vector2[])m_Vertices.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])m_UV.Clone(); } }
		public ushort[] triangles { get { return (ushort[])m_Triangles.Clone(); } }
	}
}
