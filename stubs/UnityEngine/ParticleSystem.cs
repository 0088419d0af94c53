// Stand-in for Unity's ParticleSystem: plain, no particles are made or drawn. It holds whether it plays
// (from Play until Stop) and its main module's start colour.
namespace UnityEngine
{
	public sealed class ParticleSystem : Component
	{
		bool m_Playing;
		MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);

		public struct MinMaxGradient
		{
			public Color color;

			public MinMaxGradient(Color color) { this.color = color; }
		}

		// Unity's module is a handle onto its system: setting a value sets it on the system.
		public struct MainModule
		{
			readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system) { m_System = system; }

			public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
		}

		public MainModule main { get { return new MainModule(this); } }
		public bool isPlaying { get { return m_Playing; } }
		public bool isStopped { get { return !m_Playing; } }

		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		public void Clear() { }
		public void Emit(int count) { }
	}
}
