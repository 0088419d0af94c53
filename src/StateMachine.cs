using System.Collections.Generic;
using UnityEngine.Events;

//! Core/StateMachine
/*!
 * \class StateMachine<T>
 * A state with a handler per state, a step counter and a timer for the handler's own use.
 * Start(state) switches at once (step 0, timer 0) and does not run the handler: the next
 * Invoke does. Change(state) switches the same way and runs the new state's handler at once.
 * Invoke runs the current state's handler once; a state with no handler does nothing.
 */
public class StateMachine<T>
{
	private Dictionary<T, UnityAction> m_Handlers = new Dictionary<T, UnityAction>();

	public T state { get; private set; }
	public int step { get; set; }
	public float timer { get; set; }

	public void Regist(T state, UnityAction handler)
	{
		m_Handlers[state] = handler;
	}

	public void Start(T state)
	{
		this.state = state;
		step = 0;
		timer = 0;
	}

	public void Change(T state)
	{
		Start(state);
		Invoke();
	}

	public void Invoke()
	{
		UnityAction __handler;
		if (m_Handlers.TryGetValue(state, out __handler) && __handler != null)
		{
			__handler();
		}
	}
}

//! Core/StateMachine
/*!
 * \class StateMachine
 * The same with plain int states (negative states allowed).
 */
public class StateMachine : StateMachine<int>
{
}
