// Stand-in for UnityEngine.Screen: the screen size in pixels, set by the host (EngineHost.Configure).
namespace UnityEngine
{
	public static class Screen
	{
		static int s_Width = 1080;
		static int s_Height = 1920;

		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }

		// Host side (not Unity API): EngineHost sets the size.
		internal static void HostSize(int width, int height)
		{
			s_Width = width;
			s_Height = height;
		}
	}
}
