// Stand-in for UnityEngine.Camera: draws nothing, but holds its settings and converts between world
// and screen with Unity's orthographic and perspective projection (camera looks along its +Z, its
// viewport rect is a fraction of the Screen size set by the host).
using System;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		SolidColor = 2,
		Depth = 3
	}

	public enum RenderingPath
	{
		UsePlayerSettings = -1,
		Forward = 1
	}

	public class Camera : Behaviour
	{
		float m_Aspect;
		bool m_AspectSet;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
		public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
		public bool useOcclusionCulling { get; set; } = true;
		public bool hdr { get; set; }
		// Where it would draw; null for the screen.
		public RenderTexture targetTexture { get; set; }
		// The normalised viewport rect (0..1 of the screen).
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera camera in Object.FindObjectsOfType<Camera>())
					if (camera != null && camera.enabled && camera.gameObject.activeInHierarchy && camera.gameObject.tag == "MainCamera")
						return camera;
				return null;
			}
		}

		public Rect pixelRect
		{
			get
			{
				Rect r = rect;
				float w = Screen.width, h = Screen.height;
				float x0 = Mathf.Clamp01(r.xMin) * w, x1 = Mathf.Clamp01(r.xMax) * w;
				float y0 = Mathf.Clamp01(r.yMin) * h, y1 = Mathf.Clamp01(r.yMax) * h;
				return new Rect(x0, y0, x1 - x0, y1 - y0);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		// Width over height of the pixel rect unless set.
		public float aspect
		{
			get
			{
				if (m_AspectSet)
					return m_Aspect;
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
			set { m_Aspect = value; m_AspectSet = true; }
		}

		// Half the view's height and width at a depth along the view direction.
		void HalfSize(float z, out float halfWidth, out float halfHeight)
		{
			if (orthographic)
				halfHeight = orthographicSize;
			else
				halfHeight = z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			halfWidth = halfHeight * aspect;
		}

		// Pixels to world at depth position.z in front of the camera.
		Vector3 ScreenToWorld(Vector3 position)
		{
			Rect p = pixelRect;
			float nx = p.width > 0f ? (position.x - p.x) / p.width * 2f - 1f : 0f;
			float ny = p.height > 0f ? (position.y - p.y) / p.height * 2f - 1f : 0f;
			float hw, hh;
			HalfSize(position.z, out hw, out hh);
			Transform t = transform;
			return t.position + t.rotation * new Vector3(nx * hw, ny * hh, position.z);
		}

		// Pixels (x, y) and the depth in world units in front of the camera (z).
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float hw, hh;
			HalfSize(local.z, out hw, out hh);
			float nx = hw != 0f ? local.x / hw : 0f;
			float ny = hh != 0f ? local.y / hh : 0f;
			Rect p = pixelRect;
			return new Vector3(p.x + (nx + 1f) * 0.5f * p.width, p.y + (ny + 1f) * 0.5f * p.height, local.z);
		}

		// From the near plane through the pixel: parallel to the view for orthographic, from the
		// eye for perspective.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorld(new Vector3(position.x, position.y, nearClipPlane));
			Transform t = transform;
			Vector3 direction = orthographic ? t.rotation * Vector3.forward : origin - t.position;
			return new Ray(origin, direction);
		}
	}
}
