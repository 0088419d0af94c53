using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

/// <summary>
/// Turns the touchpad (or, without it, the hardware pointer) into clicks on this object's collider:
/// each frame the state moves Free -> Push -> Hold -> Release (or Cancel when the press leaves it),
/// and a click sends the methods of its actions to response.target with the button's GameObject
/// (or response.argument) as the argument. This is how the OnClick, OnSingle and OnDouble handlers
/// of the scenes are reached.
/// </summary>
[AddComponentMenu("GameFramework/Input/Clickable")]
public class Clickable : MonoBehaviour
{
	/// <summary>
	/// One method sent on a click: Click on every click, Single once the double-click time passed
	/// with no second click (at once when no Double action is set), Double on the second click.
	/// </summary>
	[Serializable]
	public class Action
	{
		public enum Trigger { Click, Single, Double }

		[SerializeField] public Trigger trigger;
		[SerializeField] public string method;
	}

	/// <summary>
	/// Where clicks go: the camera that picks (Camera.main when null), the object that receives the
	/// methods, the argument sent instead of the button's GameObject when set, and the actions.
	/// </summary>
	[Serializable]
	public class Response
	{
		[SerializeField] public Camera camera;
		[SerializeField] public GameObject target;
		[SerializeField] public UnityEngine.Object argument;
		[SerializeField] public List<Action> action = new List<Action>();
	}

	/// <summary>
	/// press tells whether the pointer is on this object this frame; without it the touchpad's
	/// pickup through response.camera decides.
	/// </summary>
	public class InputGroup
	{
		public Func<Clickable, bool> press;
	}

	public static class Utility
	{
		/// <summary>
		/// Turns hover tracking off for every Clickable; hover then stays None.
		/// </summary>
		public static bool hoverdisable;
	}

	/// <summary>
	/// Seconds within which a second click counts as a double click.
	/// </summary>
	const float DoubleClickTime = 0.3f;

	[SerializeField] private bool m_Disable;
	[SerializeField] private Response m_Response = new Response();

	private InputGroup m_Input = new InputGroup();
	private InputState m_State = InputState.Free;
	private InputHover m_Hover = InputHover.None;
	private bool m_Requested;
	private bool m_SinglePending;
	private float m_ClickTime = -1000f;
	private Collider m_Collider;
	private bool m_Down;

	public event UnityAction<Clickable> events;

	public bool disable { get { return m_Disable; } set { m_Disable = value; } }
	public InputState state { get { return m_State; } }
	public InputHover hover { get { return m_Hover; } }
	/// <summary>
	/// True while the last release sent (or holds back for a double click) its actions.
	/// </summary>
	public bool requested { get { return m_Requested; } }
	public InputGroup input { get { return m_Input; } }
	public Response response { get { return m_Response; } }

	public bool collide
	{
		get { return (collider3d != null) ? collider3d.enabled : false; }
		set { if (collider3d != null) { collider3d.enabled = value; } }
	}

	private Collider collider3d
	{
		get
		{
			if (m_Collider == null) { m_Collider = GetComponent<Collider>(); }
			return m_Collider;
		}
	}

	void Update()
	{
		InputState __state = m_State;
		InputHover __hover = m_Hover;
		bool __requested = m_Requested;

		// The touchpad service when it runs, else the pointer as the hardware reports it.
		bool __down = TouchpadService.enable ? TouchpadService.stateDown : HardwareService.InputPush();
		bool __push = TouchpadService.enable ? (TouchpadService.state == InputState.Push) : (__down && !m_Down);
		m_Down = __down;

		if (m_Disable)
		{
			// A press under way is cancelled once, then the button rests.
			m_State = (m_State == InputState.Push || m_State == InputState.Hold) ? InputState.Cancel : InputState.Free;
			m_Requested = false;
			m_SinglePending = false;
		}
		else
		{
			switch (m_State)
			{
				default:
				case InputState.Free:
				case InputState.Release:
				case InputState.Cancel:
					m_State = InputState.Free;
					m_Requested = false;
					if (__push && IsPressed())
					{
						m_State = InputState.Push;
					}
					break;
				case InputState.Push:
				case InputState.Hold:
					if (__down)
					{
						m_State = IsPressed() ? InputState.Hold : InputState.Cancel;
					}
					else
					{
						// The touch is up this frame: it counts as a click only on this object.
						m_State = IsPressed() ? InputState.Release : InputState.Cancel;
						if (m_State == InputState.Release)
						{
							m_Requested = Click();
						}
					}
					break;
			}

			// A single click held back for a possible double click is sent once its time passed.
			if (m_SinglePending && Time.realtimeSinceStartup - m_ClickTime > DoubleClickTime)
			{
				m_SinglePending = false;
				Send(Action.Trigger.Single);
			}
		}

		m_Hover = Hover();

		if (__state != m_State || __hover != m_Hover || __requested != m_Requested)
		{
			if (events != null) { events(this); }
		}
	}

	void OnDisable()
	{
		// A hidden button forgets a press under way, so it shows free when it comes back.
		m_State = InputState.Free;
		m_Hover = InputHover.None;
		m_Requested = false;
		m_SinglePending = false;
	}

	private bool IsPressed()
	{
		if (!collide)
		{
			return false;
		}
		if (m_Input.press != null)
		{
			return m_Input.press(this);
		}
		Camera __camera = (m_Response.camera != null) ? m_Response.camera : Camera.main;
		if (!TouchpadService.enable)
		{
			return PickupService.GetObjectFromLCD(__camera, HardwareService.InputCursor()) == gameObject;
		}
		TouchpadService.touched.camera = __camera;
		return TouchpadService.touched.pickup == gameObject;
	}

	private InputHover Hover()
	{
		if (Utility.hoverdisable || m_Disable || !collide)
		{
			return InputHover.None;
		}
		Camera __camera = (m_Response.camera != null) ? m_Response.camera : Camera.main;
		GameObject __over;
		if (TouchpadService.enable)
		{
			TouchpadService.touched.camera = __camera;
			__over = TouchpadService.touched.hover;
		}
		else
		{
			__over = PickupService.GetObjectFromLCD(__camera, HardwareService.InputCursor());
		}
		if (__over == gameObject)
		{
			return InputHover.Hover;
		}
		return (m_Hover == InputHover.Hover || m_Hover == InputHover.Outed) ? InputHover.Outed : InputHover.None;
	}

	/// <summary>
	/// Sends the actions of one click; true when something was sent or held back.
	/// </summary>
	private bool Click()
	{
		bool __sent = Send(Action.Trigger.Click);
		float __now = Time.realtimeSinceStartup;
		if (HasAction(Action.Trigger.Double))
		{
			if (m_SinglePending && __now - m_ClickTime <= DoubleClickTime)
			{
				m_SinglePending = false;
				return Send(Action.Trigger.Double) || __sent;
			}
			m_SinglePending = HasAction(Action.Trigger.Single);
			m_ClickTime = __now;
			return m_SinglePending || __sent;
		}
		return Send(Action.Trigger.Single) || __sent;
	}

	private bool HasAction(Action.Trigger trigger)
	{
		if (m_Response.action != null)
		{
			for (int __i = 0; __i < m_Response.action.Count; ++__i)
			{
				if (m_Response.action[__i] != null && m_Response.action[__i].trigger == trigger)
				{
					return true;
				}
			}
		}
		return false;
	}

	private bool Send(Action.Trigger trigger)
	{
		if (m_Response.target == null || m_Response.action == null)
		{
			return false;
		}
		bool __sent = false;
		object __argument = (m_Response.argument != null) ? (object)m_Response.argument : gameObject;
		// A copy, so a handler that changes the actions does not break this loop.
		Action[] __actions = m_Response.action.ToArray();
		for (int __i = 0; __i < __actions.Length; ++__i)
		{
			if (__actions[__i] != null && __actions[__i].trigger == trigger && !string.IsNullOrEmpty(__actions[__i].method) && m_Response.target != null)
			{
				m_Response.target.SendMessage(__actions[__i].method, __argument);
				__sent = true;
			}
		}
		return __sent;
	}
}
