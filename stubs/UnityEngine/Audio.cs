// Stand-in for Unity's AudioSource and AudioClip: plain, nothing is heard. An AudioSource holds its settings;
// after Play it is playing (its time advancing with Time) until Stop or the clip's end, or on and on when it
// loops. A placeholder clip lasts 1 second.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		// A blank placeholder clip (what Resources.Load makes).
		internal AudioClip() { name = ""; }

		public float length { get; internal set; } = 1f;
	}

	public sealed class AudioSource : Behaviour
	{
		float m_Time;
		float m_Seen;
		bool m_Playing;
		bool m_Paused;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }

		// Brings the play position up to the current time.
		void Advance()
		{
			float now = Time.time;
			if (m_Playing && !m_Paused && clip != null)
			{
				m_Time += (now - m_Seen);
				if (m_Time >= clip.length && loop) m_Time %= clip.length;
				else if (m_Time >= clip.length) { m_Time = 0f; m_Playing = false; }
			}
			m_Seen = now;
		}

		public bool isPlaying { get { Advance(); return m_Playing && !m_Paused; } }

		public float time
		{
			get { Advance(); return m_Time; }
			set { Advance(); m_Time = value; }
		}

		public void Play()
		{
			Advance();
			if (clip == null) return;
			m_Time = 0f;
			m_Playing = true;
			m_Paused = false;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Time = 0f;
		}

		public void Pause()
		{
			Advance();
			if (m_Playing) m_Paused = true;
		}

		public void UnPause()
		{
			Advance();
			m_Paused = false;
		}

		// A one-shot is fire-and-forget: it does not change the source's own state.
		public void PlayOneShot(AudioClip clip) { }
	}
}
