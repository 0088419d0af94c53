// Stand-in for UnityEngine.Time: frame-driven time. Each frame (EngineHost.Frame) advances 1/60 s times timeScale.
namespace UnityEngine
{
	public static class Time
	{
		internal const float FrameStep = 1f / 60f;
		internal static float s_Time;
		internal static float s_DeltaTime;
		internal static float s_Real;
		internal static int s_FrameCount;
		static float s_TimeScale = 1f;

		public static float time { get { return s_Time; } }

		public static float deltaTime { get { return s_DeltaTime; } }

		public static float realtimeSinceStartup { get { return s_Real; } }

		public static int frameCount { get { return s_FrameCount; } }

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = value < 0f ? 0f : value; }
		}

		internal static void Reset()
		{
			s_Time = 0f;
			s_DeltaTime = 0f;
			s_Real = 0f;
			s_FrameCount = 0;
			s_TimeScale = 1f;
		}

		internal static void Advance()
		{
			s_FrameCount++;
			s_DeltaTime = FrameStep * s_TimeScale;
			s_Time += s_DeltaTime;
			// Real time here moves by a fixed 1/60 s per frame, unlike Unity, which reads the
			// system clock.
			s_Real += FrameStep;
		}
	}
}
