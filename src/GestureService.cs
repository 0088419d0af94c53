using UnityEngine;

/// <summary>
/// ジェスチャー入力(フリック)
/// The flick is the pointer's travel since it was pressed; it keeps its value after release
/// until the next press, so a click handler can tell a drag from a tap.
/// </summary>
public static class GestureService
{
	public interface IFlick
	{
		Vector2 total { get; }
		float magnitude { get; }
	}
	class Flick : IFlick
	{
		public bool down;
		public Vector2 start;
		public Vector2 total { get; set; }
		public float magnitude { get { return total.magnitude; } }
	}

	static Flick m_Flick;

	public static IFlick flick { get { return m_Flick; } }

	[UnityEngine.Scripting.Preserve]
	static void Awake()
	{
		m_Flick = new Flick();
	}
	[UnityEngine.Scripting.Preserve]
	static void Update()
	{
		bool __down = HardwareService.InputPush();
		if (__down)
		{
			Vector2 __cursor = HardwareService.InputCursor();
			if (!m_Flick.down)
			{
				m_Flick.start = __cursor;
			}
			m_Flick.total = __cursor - m_Flick.start;
		}
		m_Flick.down = __down;
	}
}
