// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode: one touch (mouse button 0 mirrors it)
// fed by the host. HostTouch presses, moves or releases it; HostFrame, called at the start of each
// frame, turns that into the frame's touch phase: Began on the frame pressed, Moved or Stationary while
// held, Ended on the frame released, then no touch. HostKey presses a key (the device's back or menu
// button): it is down on the next frame only.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3
	}

	public enum KeyCode
	{
		Escape = 27,
		Menu = 319
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		static Vector2 s_HostPosition;
		static bool s_HostDown;
		static bool s_PressSeen;
		static bool s_ReleaseSeen;
		static bool s_Active;
		static Touch s_Touch;
		static KeyCode? s_KeyPending;
		static KeyCode? s_KeyDown;

		public static int touchCount { get { return s_Active ? 1 : 0; } }

		public static Touch[] touches { get { return s_Active ? new Touch[] { s_Touch } : new Touch[0]; } }

		public static Vector3 mousePosition { get { return new Vector3(s_HostPosition.x, s_HostPosition.y, 0f); } }

		// Button 0 is held while the touch is down (not on the frame it ends).
		public static bool GetMouseButton(int button)
		{
			return button == 0 && s_Active && s_Touch.phase != TouchPhase.Ended;
		}

		public static bool GetKeyDown(KeyCode key) { return s_KeyDown == key; }

		// Host side (not Unity API): press, move (pressed again) or release the touch at a screen point.
		internal static void HostTouch(float x, float y, bool pressed)
		{
			s_HostPosition = new Vector2(x, y);
			if (pressed && !s_HostDown)
				s_PressSeen = true;
			if (!pressed && s_HostDown)
				s_ReleaseSeen = true;
			s_HostDown = pressed;
		}

		// Host side: advances the touch to this frame's phase; the frame loop calls it first in a frame.
		internal static void HostFrame()
		{
			s_KeyDown = s_KeyPending;
			s_KeyPending = null;
			bool held = s_Active && s_Touch.phase != TouchPhase.Ended;
			if (held)
			{
				if (s_ReleaseSeen || !s_HostDown)
				{
					s_ReleaseSeen = false;
					s_Touch.phase = TouchPhase.Ended;
				}
				else
				{
					s_Touch.phase = s_Touch.position != s_HostPosition ? TouchPhase.Moved : TouchPhase.Stationary;
				}
				s_Touch.position = s_HostPosition;
			}
			else if (s_PressSeen)
			{
				s_PressSeen = false;
				s_Active = true;
				s_Touch = new Touch();
				s_Touch.fingerId = 0;
				s_Touch.position = s_HostPosition;
				s_Touch.phase = TouchPhase.Began;
			}
			else
			{
				s_Active = false;
			}
		}

		// Host side: no touch, nothing pending (EngineHost.Reset).
		internal static void HostReset()
		{
			s_HostPosition = Vector2.zero;
			s_HostDown = false;
			s_PressSeen = false;
			s_ReleaseSeen = false;
			s_Active = false;
			s_Touch = new Touch();
			s_KeyPending = s_KeyDown = null;
		}

		// Host side: the key goes down on the next frame.
		internal static void HostKey(KeyCode key)
		{
			s_KeyPending = key;
		}
	}
}
