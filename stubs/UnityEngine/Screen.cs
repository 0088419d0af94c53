// Stand-in for UnityEngine.Screen: the screen size in pixels, as the host set it (EngineHost.Configure).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return EngineHost.screenWidth; } }
		public static int height { get { return EngineHost.screenHeight; } }
	}
}
