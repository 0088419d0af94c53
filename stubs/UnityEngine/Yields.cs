// Stand-ins for Unity's yield instructions: what a coroutine may yield to wait (EngineHost runs the coroutines).
// null or a number waits one frame; WaitForEndOfFrame waits for the end of this frame; a Coroutine waits until
// that coroutine ends; an AsyncOperation until it is done; a CustomYieldInstruction while keepWaiting is true.
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal IEnumerator m_Routine;
		internal object m_Current;
		internal int m_YieldFrame;
		internal int m_YieldTick;
		internal bool m_Done;

		internal Coroutine() { }
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public void Reset() { }
	}

	// A background operation (scene loads). With allowSceneActivation false a scene load stops at progress 0.9.
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_Done;
		internal float m_Progress;
		internal bool m_Allow = true;

		public bool isDone { get { return m_Done; } }

		public float progress { get { return m_Progress; } }

		public bool allowSceneActivation
		{
			get { return m_Allow; }
			set { m_Allow = value; }
		}
	}
}
