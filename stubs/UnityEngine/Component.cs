// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: parts attached to a GameObject. A Behaviour
// can be enabled; a MonoBehaviour receives Unity's messages (EngineHost calls them by reflection) and runs
// coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject != null ? m_GameObject.transform : null; } }

		public override string name
		{
			get { return m_GameObject != null ? m_GameObject.name : base.name; }
			set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
		}

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public Component GetComponent(Type t) { return m_GameObject.GetComponent(t); }

		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				EngineHost.EnabledChanged(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		// Message state kept by EngineHost.
		internal bool m_Awoken;
		internal bool m_Started;
		internal bool m_OnEnabled;
		internal int m_Order;

		// Runs the routine at once up to its first yield; it then goes on in later frames.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return EngineHost.StartCoroutine(this, routine);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null && routine.m_Owner == this) routine.m_Done = true;
		}
	}
}
