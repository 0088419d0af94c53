/*
 * Turns touch drags and mouse-wheel input over a box collider into a 2D scroll position kept
 * inside horizontal and vertical limits. Each Update checks whether the pointer hits the collider
 * and lies inside the HUD context's bounds, converts pointer movement into a per-frame delta
 * scaled by screen density, and keeps a decaying inertia delta to glide on after release. The
 * clamped position drives optional scroll bars as a 0..1 amount, moves the controller transform,
 * and raises onScroll while it moves. The Scroll methods set the position directly and run the
 * same Update.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

[AddComponentMenu("GameFramework HUD/ScrollArea")]
public class ScrollArea : HUDBehaviour 
{
	/// <summary>
	/// Transform moved to the scroll position, plus the ranges copied into the limits when Start
	/// runs.
	/// </summary>
	[Serializable]
	public class Controller
	{
		public Transform	transform;
		public float		horizontalFrom;
		public float		horizontalTo;
		public float		verticalFrom;
		public float		verticalTo;
	}

	[SerializeField] bool m_Disable;
	//
	[SerializeField] BoxCollider m_Territory;
	[SerializeField] ScrollBar2D m_ScrollHorizontal;
	[SerializeField] ScrollBar2D m_ScrollVertical;
	//
	bool m_Stop;
	/// <summary>
	/// Screen density from the main camera's viewport; pointer deltas are divided by it, so a drag
	/// covers the same distance on any density.
	/// </summary>
	Vector2 m_Density;
	Vector2 m_FlickSensible = Vector2.one;
	//
	bool m_FlickActive;
	Vector2 m_FlickDelta;
	/// <summary>
	/// Last non-zero delta per axis, used to keep gliding after release, and the time the pointer
	/// has been held still.
	/// </summary>
	Vector2 m_FlickDeltaInertia;
	float m_FlickDeltaInertiaStopped;
	Vector2 m_FlickMagnitude;
	/// <summary>
	/// Current scroll position, always clamped into the limits by Update.
	/// </summary>
	Vector2 m_FlickValue;
	//
	Range m_HorizontalLimit;
	Range m_VerticalLimit;
	//
	[SerializeField] Controller m_Control;

#region Extensions
	public override Bounds bounds
	{
		get { return (m_Territory != null) ? m_Territory.bounds : base.bounds; }
	}

	public bool disable
	{
		get { return m_Disable; }
		set { m_Disable = value; }
	}

	public bool stop
	{
		get { return m_Stop; }
		set { m_Stop = value; }
	}

	public Range limitH
	{
		get { return m_HorizontalLimit; }
		set { m_HorizontalLimit = value; }
	}

	public Range limitV
	{
		get { return m_VerticalLimit; }
		set { m_VerticalLimit = value; }
	}

	public Vector2 sensible
	{
		get { return m_FlickSensible; }
		set { m_FlickSensible = value; }
	}

	public Vector2 value
	{
		get { return m_FlickValue; }
	}

	public Vector2 delta
	{
		get { return m_FlickDelta; }
	}

	public float magnitude
	{
		get { return m_FlickMagnitude.magnitude; }
	}

	/// <summary>
	/// Position as a 0..1 fraction of each limit range.
	/// </summary>
	public Vector2 amount
	{
		get
		{
			float amount_x = MathHelper.Amount01(m_FlickValue.x, m_HorizontalLimit.min, m_HorizontalLimit.max);
			float amount_y = MathHelper.Amount01(m_FlickValue.y, m_VerticalLimit.min, m_VerticalLimit.max);
			return new Vector2(amount_x, amount_y);
		}
	}

	public BoxCollider territory
	{
		get { return m_Territory; }
	}

	/// <summary>
	/// Assigning a controller copies its ranges into the limits; assigning null resets everything
	/// through Clear.
	/// </summary>
	public Controller control
	{
		get { return m_Control; }
		set
		{
			m_Control = value;
			if(value != null)
			{
				Start();
			}
			else
			{
				Clear();
			}
		}
	}

	public UnityAction<ScrollArea> onScroll
	{
		get; set;
	}
#endregion

#region Features
	/// <summary>
	/// Hides the base Start; it is also called again from the control setter and from Clear to
	/// refresh density and limits.
	/// </summary>
	new void Start()
	{
		var camera = Camera.main.viewport();
		m_Density = (camera != null) ? camera.lcdDensity : Vector2.one;

		if(m_Control != null && m_Control.transform != null)
		{
			m_HorizontalLimit.min = m_Control.horizontalFrom;
			m_HorizontalLimit.max = m_Control.horizontalTo;
			m_VerticalLimit.min = m_Control.verticalFrom;
			m_VerticalLimit.max = m_Control.verticalTo;
		}
	}

	/// <summary>
	/// Runs only while at least one limit is set; otherwise the delta is cleared and the position
	/// is zeroed on each unset axis.
	/// </summary>
	void Update()
	{
		float amount_x = 0;
		float amount_y = 0;

		// required limit value.
		if(!m_HorizontalLimit.IsEmpty() || !m_VerticalLimit.IsEmpty())
		{
			// A touch counts only if it hits the territory collider and, when the context has
			// bounds, its hit point lies inside them.
			bool activation = false;

			if(!m_Disable && !m_Stop)
			{
				if(TouchpadService.stateDown)
				{
					activation = PickupService.CheckObjectsFromLCD(m_Territory.gameObject as GameObject, Camera.main, TouchpadService.position);

					// check frame range.
					if(activation && HUDContext.Utility.HasBounds(context))
					{
						PickupHit hit = PickupService.GetHitFromLCD(Camera.main, TouchpadService.position);
						if(hit != null)
						{
							if(!HUDContext.Utility.IsValidateBoundsPoint(context, hit.point))
							{
								activation = false;
							}
						}
					}

					if(activation)
					{
						// Dragging starts only with a press inside the territory; afterwards
						// m_FlickActive keeps it going. The delta is negated because the position
						// is later reduced by it, so the position moves the same way as the
						// finger.
						if(TouchpadService.state == InputState.Push || m_FlickActive)
						{
							m_FlickActive = true;

							m_FlickDelta.x = -(TouchpadService.delta.x / m_Density.x);
							m_FlickDelta.y = -(TouchpadService.delta.y / m_Density.y);

							if(TouchpadService.state == InputState.Push)
							{
								m_FlickDeltaInertia = Vector2.zero;
								m_FlickDeltaInertiaStopped = 0f;
							}
						}
					}

					// Each axis keeps its last non-zero movement for inertia, and the still time
					// grows while the finger stays put.
					if(m_FlickDelta != Vector2.zero)
					{
						m_FlickDeltaInertiaStopped = 0f;
						if(m_FlickDelta.x != 0f) m_FlickDeltaInertia.x = m_FlickDelta.x;
						if(m_FlickDelta.y != 0f) m_FlickDeltaInertia.y = m_FlickDelta.y;
					}
					else
					{
						m_FlickDeltaInertiaStopped += TimeService.deltaTime;
					}
				}
				else
				{
					m_FlickActive = false;
				}

				// wheel scroll support.
				float mouse_wheel = HardwareService.InputScroll();
				// The wheel scrolls the vertical axis when it has a limit, else the horizontal
				// one, e.g. wheel 0.1 at density 1 gives a delta of -30 and moves the position 30
				// times the sensitivity.
				if(mouse_wheel != 0f)
				{
					Vector2 mouse_p = HardwareService.InputCursor();

					bool wheel_activation = PickupService.CheckObjectsFromLCD(m_Territory.gameObject as GameObject, Camera.main, mouse_p);

					// check frame range.
					if(wheel_activation && HUDContext.Utility.HasBounds(context))
					{
						PickupHit hit = PickupService.GetHitFromLCD(Camera.main, mouse_p);
						if(hit != null)
						{
							if(!HUDContext.Utility.IsValidateBoundsPoint(context, hit.point))
							{
								wheel_activation = false;
							}
						}
					}

					if(wheel_activation)
					{
						if(!m_VerticalLimit.IsEmpty())
						{
							Viewport camera = Camera.main.viewport();
							float scale = camera != null ? camera.lcdDensity.y : 1f;
							m_FlickDelta.y = mouse_wheel * scale * (-300f);
						}
						else if(!m_HorizontalLimit.IsEmpty())
						{
							Viewport camera = Camera.main.viewport();
							float scale = camera != null ? camera.lcdDensity.x : 1f;
							m_FlickDelta.x = mouse_wheel * scale * (-300f);
						}
					}

					if(m_FlickDelta != Vector2.zero)
					{
						m_FlickDeltaInertiaStopped = 0f;
						if(m_FlickDelta.x != 0f) m_FlickDeltaInertia.x = m_FlickDelta.x;
						if(m_FlickDelta.y != 0f) m_FlickDeltaInertia.y = m_FlickDelta.y;
					}
					else
					{
						m_FlickDeltaInertiaStopped += TimeService.deltaTime;
					}
				}
			}

			// flick-inertia.
			if(m_FlickDeltaInertia != Vector2.zero)
			{
				// Decays by 0.92 times (1 - frame time) each frame, e.g. about 0.905 at 16 ms, and
				// snaps to zero below a squared length of 0.0001.
				float timeFactor = 1 - Mathf.Min(1, TimeService.deltaTime);
				m_FlickDeltaInertia *= 0.92f * timeFactor;
				if(m_FlickDeltaInertia.sqrMagnitude <= 0.0001f)
				{
					m_FlickDeltaInertia = Vector2.zero;
				}
			}

			// flick-inertia between touch-up and position not inside.
			if(TouchpadService.stateUp || !activation)
			{
				// On release, or when the pointer is outside the area, the stored inertia becomes
				// the delta unless the pointer was held still longer than 0.3 seconds, so a quick
				// flick glides on while a deliberate stop does not.
				if (m_FlickDeltaInertiaStopped <= 0.3f)
				{
					m_FlickDelta = m_FlickDeltaInertia;
				}
			}

			// inside value.
			m_FlickValue.x = MathHelper.Inside(m_FlickValue.x - m_FlickDelta.x * m_FlickSensible.x, m_HorizontalLimit.min, m_HorizontalLimit.max);
			// Both axes subtract the delta times the sensitivity and are clamped into their
			// limits.
			m_FlickValue.y = MathHelper.Inside(m_FlickValue.y - m_FlickDelta.y * m_FlickSensible.y, m_VerticalLimit.min, m_VerticalLimit.max);
			// store value.
			if(m_ScrollHorizontal != null)
			{
				amount_x = MathHelper.Amount01(m_FlickValue.x, m_HorizontalLimit.min, m_HorizontalLimit.max);
			}
			if(m_ScrollVertical != null)
			{
				amount_y = MathHelper.Amount01(m_FlickValue.y, m_VerticalLimit.min, m_VerticalLimit.max);
			}
		}
		else
		{
			m_FlickDelta = Vector2.zero;
			if(m_HorizontalLimit.IsEmpty()) m_FlickValue.x = 0;
			if(m_VerticalLimit.IsEmpty()) m_FlickValue.y = 0;
		}

		// magnitude value.
		if(TouchpadService.state == InputState.Push)
		{
			// Reset on a new press and then accumulated, so it measures the total movement of the
			// current gesture.
			m_FlickMagnitude = m_FlickDelta;
		}
		else
		{
			m_FlickMagnitude += m_FlickDelta;
		}

		// apply scroll-bar.
		if(m_ScrollHorizontal != null)
		{
			m_ScrollHorizontal.amount = amount_x;
			// A scroll bar is disabled when its range is zero or the whole area is disabled.
			m_ScrollHorizontal.disable = m_HorizontalLimit.IsZero() || m_Disable;
		}
		if(m_ScrollVertical != null)
		{
			m_ScrollVertical.amount = amount_y;
			m_ScrollVertical.disable = m_VerticalLimit.IsZero() || m_Disable;
		}

		// apply controller.
		if(m_Control != null && m_Control.transform != null)
		{
			float pos_x = m_FlickValue.x;
			float pos_y = m_FlickValue.y;
			float pos_z = m_Control.transform.localPosition.z;
			// The controller transform is moved to the scroll position while its own depth is
			// kept.
			m_Control.transform.localPosition = new Vector3(pos_x, pos_y, pos_z);
		}

		// Fires every frame the delta is non-zero, including while gliding on inertia.
		if(onScroll != null && m_FlickDelta != Vector2.zero)
		{
			onScroll(this);
		}
	}
#endregion

#region Apis
	/// <summary>
	/// Resets all state, the limits and the listener, then runs Start and Update so scroll bars and
	/// the controller show the reset at once.
	/// </summary>
	public void Clear()
	{
		m_FlickActive = false;
		m_FlickDelta = Vector2.zero;
		m_FlickValue = Vector2.zero;
		m_FlickDeltaInertia = Vector2.zero;
		m_FlickDeltaInertiaStopped = 0f;
		m_FlickSensible = Vector2.one;
		// set base.
		disable = false;
		stop = false;
		limitH = Range.empty;
		limitV = Range.empty;
		onScroll = null;
		// re-initialize.
		Start();
		Update();
	}

	/// <summary>
	/// Clearing the delta makes Update only clamp the requested position; the listener is called
	/// only if the clamped result differs from the old position.
	/// </summary>
	public void Scroll(float h, float v)
	{
		var value = m_FlickValue;
		m_FlickDelta = Vector2.zero;
		m_FlickValue = new Vector2(h, v);
		Update();
		if(value != m_FlickValue)
		{
			if(onScroll != null) onScroll(this);
		}
	}

	public void ScrollH(float h)
	{
		var value = m_FlickValue;
		// The horizontal delta is cleared, so Update only clamps the requested position.
		m_FlickDelta = new Vector2(0f, m_FlickDelta.y);
		m_FlickValue = new Vector2(h, m_FlickValue.y);
		Update();
		if(value != m_FlickValue)
		{
			if(onScroll != null) onScroll(this);
		}
	}

	public void ScrollV(float v)
	{
		var value = m_FlickValue;
		// Vertical counterpart of ScrollH; the horizontal delta is left as it was.
		m_FlickDelta = new Vector2(m_FlickDelta.x, 0f);
		m_FlickValue = new Vector2(m_FlickValue.x, v);
		Update();
		if(value != m_FlickValue)
		{
			if(onScroll != null) onScroll(this);
		}
	}
#endregion
}
