/*
 * Merges mouse and touch input into five slots, each stepped through a Free, Push, Hold, Release,
 * Free cycle once per Update. Slot 0 backs the single-pointer properties. On Android and iPhone,
 * touches are matched to slots by finger id; on other platforms slot 0 follows HardwareService's
 * cursor and button. Touched picks objects per camera on demand and keeps them for the rest of the
 * frame. Awake must run before Update or any property read, because it creates the slots and
 * caches.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 全域輸入事件(只支援拖曳滑鼠事件)
/// </summary>
public static class TouchpadService
{
	public interface IMultiTouch
	{
		InputState state { get; }
		Vector2 position { get; }
		Vector2 delta { get; }
	}
	/// <summary>
	/// able marks a slot in use, run marks that it was reported this frame, and id is the finger
	/// bound to the slot.
	/// </summary>
	class MultiTouch : IMultiTouch
	{
		public bool able { get; set; }
		public bool run { get; set; }
		public int id { get; set; }
		public InputState state { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}
	public interface ITouched
	{
		Camera camera { get; set; }
		GameObject pickup { get; }
		GameObject hover { get; }
	}
	class Touched : ITouched
	{
		public float timestamp;
		public Dictionary<Camera, GameObject> pickups;
		public Dictionary<Camera, GameObject> hovers;

		public Camera camera { get; set; }
		public GameObject pickup
		{
			get
			{
				if (!pickups.ContainsKey(camera))
				{
					// position here is the outer class's slot 0 position. camera is used as a
					// dictionary key, so it must not be null.
					pickups[camera] = PickupService.GetObjectFromLCD(camera, position);
				}
				return pickups[camera];
			}
		}
		public GameObject hover
		{
			get
			{
				if (!hovers.ContainsKey(camera))
				{
					Vector2 inputhover = Vector2.zero;
					// Hover uses the hardware cursor rather than the touch position. When no
					// cursor is reported, null is cached, so the check is not repeated for that
					// camera this frame.
					if (HardwareService.InputCursor(ref inputhover))
					{
						hovers[camera] = PickupService.GetObjectFromLCD(camera, inputhover);
					}
					else
					{
						hovers[camera] = null;
					}
				}
				return hovers[camera];
			}
		}
	}

	static Touched m_Touched;
	static MultiTouch[] m_MultiTouch;

	public static bool enable { get; private set; }
	public static InputState state { get { return m_MultiTouch[0].state; } }
	/// <summary>
	/// Push and Hold count as down, so a Release state already reads as up in the frame it is
	/// reported.
	/// </summary>
	public static bool stateDown { get { return state == InputState.Push || state == InputState.Hold; } }
	public static bool stateUp { get { return !stateDown; } }
	public static Vector2 position { get { return m_MultiTouch[0].position; } }
	public static Vector2 delta { get { return m_MultiTouch[0].delta; } }
	public static ITouched touched { get { return m_Touched; } }
	public static IMultiTouch[] multi { get { return m_MultiTouch; } }
	public static int multiCount
	{
		get
		{
			int cnt = 0;
			m_MultiTouch.SafeIterate((i, it) =>
			{
				// This counts slots that are in use, so it gives the number of active touches.
				if (it.able)
				{
					cnt++;
				}
			});
			return cnt;
		}
	}

	[UnityEngine.Scripting.Preserve]
	static void Awake()
	{
		enable = true;

		m_Touched = new Touched();
		// camera starts as Camera.main and can be changed through ITouched.camera. Picks are
		// cached per camera, so switching cameras never reuses another camera's result.
		m_Touched.camera = Camera.main;
		m_Touched.pickups = new Dictionary<Camera, GameObject>();
		m_Touched.hovers = new Dictionary<Camera, GameObject>();

		// Five fixed slots: when all five are in use, an extra finger finds no free slot and is
		// ignored.
		m_MultiTouch = new MultiTouch[5];
		for (int i = 0; i < 5; i++)
		{
			m_MultiTouch[i] = new MultiTouch();
		}
	}
	[UnityEngine.Scripting.Preserve]
	static void Update()
	{
		float timestamp = Time.frameCount;
		// The pick caches are cleared once per distinct frame, so each camera raycasts at most
		// once per frame. The frame count advances even when timeScale is 0.
		if (m_Touched.timestamp != timestamp)
		{
			m_Touched.timestamp = timestamp;
			m_Touched.pickups.Clear();
			m_Touched.hovers.Clear();
		}

		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			UpdateInput();
		}
		else
		{
			// editer 特殊獨占，只可以有一個按壓
			var mt = m_MultiTouch[0];
			Vector2 cursor = HardwareService.InputCursor();
			bool down = HardwareService.InputPush();//按下 ？ ： 放開
			UpdateTouch(mt, down, cursor);
			if (mt.state != InputState.Release
				&& mt.state != InputState.Free)
			{
				mt.able = true;
			}
			else
			{
				mt.able = false;
			}
		}
	}

	static void UpdateInput()
	{
		// run is cleared first, so any slot not matched to a reported touch is released in the
		// final loop.
		for (int i = 0; i < m_MultiTouch.Length; i++)
		{
			m_MultiTouch[i].run = false;
		}
		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touches.Length; i++)
			{
				var fingerId = Input.touches[i].fingerId;
				var touchPosition = Input.touches[i].position;
				var phase = Input.touches[i].phase;
				// Ended and Canceled phases count as up, which moves a held slot to Release.
				var down = (phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary);

				int find = -1;
				for (int m = 0; m < m_MultiTouch.Length; m++)
				{
					if (m_MultiTouch[m].able)
					{
						if (m_MultiTouch[m].id == fingerId)
						{
							m_MultiTouch[m].run = true;
							UpdateTouch(m_MultiTouch[m], down, touchPosition);
							// Clearing find on a match keeps the free slot noted earlier from also
							// taking this finger. With slot 0 free and slot 1 holding finger 7,
							// m=0 sets find to 0 and m=1 matches, so no new slot is claimed.
							find = -1;
							break;
						}
					}
					else if (find == -1)
					{
						find = m;
					}
				}
				// A new finger takes the lowest-numbered free slot.
				if (find != -1)
				{
					m_MultiTouch[find].able = true;
					m_MultiTouch[find].run = true;
					m_MultiTouch[find].id = fingerId;
					UpdateTouch(m_MultiTouch[find], down, touchPosition);
				}
			}
		}
		for (int i = 0; i < m_MultiTouch.Length; i++)
		{
			if (!m_MultiTouch[i].run)
			{
				// A slot not reported this frame is fed "up" at its last position, so Hold moves
				// to Release with zero delta, and Release moves to Free.
				UpdateTouch(m_MultiTouch[i], false, m_MultiTouch[i].position);
			}
			if (m_MultiTouch[i].state == InputState.Release
				|| m_MultiTouch[i].state == InputState.Free)
			{
				// Release and Free free the slot for reuse, even though its state still reads
				// Release this frame.
				m_MultiTouch[i].able = false;
			}
		}
	}
	/// <summary>
	/// Pressing at (10,10) gives Push with zero delta. The next frame at (15,10) gives Hold with
	/// delta (5,0). A release then gives Release, and the frame after that gives Free. Push always
	/// lasts exactly one frame, whatever nowdown is.
	/// </summary>
	static void UpdateTouch(MultiTouch mt, bool nowdown, Vector2 nowtouch)
	{
		switch (mt.state)
		{
			// Any state without its own case is handled as Free.
			default:
			case InputState.Free:
				mt.delta = Vector2.zero;
				if (nowdown)
				{
					mt.state = InputState.Push;
					mt.delta = Vector2.zero;
					mt.position = nowtouch;
				}
				break;
			case InputState.Push:
				mt.state = InputState.Hold;
				mt.delta = (nowtouch - mt.position);
				mt.position = nowtouch;
				break;
			case InputState.Hold:
				mt.delta = (nowtouch - mt.position);
				mt.position = nowtouch;
				if (!nowdown)
				{
					mt.state = InputState.Release;
				}
				break;
			case InputState.Release:
			// Cancel is handled like Release and returns the slot to Free.
			case InputState.Cancel:
				mt.state = InputState.Free;
				mt.delta = (nowtouch - mt.position);
				mt.position = nowtouch;
				break;
		}
	}
}
