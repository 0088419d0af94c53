// Stand-in for UnityEngine.GameObject: a named node of the hierarchy holding components, with its own active
// state, layer and scene. Awake/OnEnable/OnDisable run as in Unity when components are added or activity changes.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal int m_SceneHandle;
		// A prefab asset (EngineHost.SetPrefab): out of the world, never active in the hierarchy.
		internal bool m_Asset;
		Transform m_Transform;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			m_SceneHandle = SceneManager.CreationSceneHandle;
			m_Transform = new Transform();
			Attach(m_Transform);
		}

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
		}

		public Transform transform { get { return m_Transform; } }

		public GameObject gameObject { get { return this; } }

		public int layer { get; set; }

		public string tag { get; set; } = "Untagged";

		public Scene scene
		{
			get { return SceneManager.SceneOf(transform.rootTransform.gameObject.m_SceneHandle); }
		}

		internal void MoveToScene(int handle) { m_SceneHandle = handle; }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.parent)
				{
					if (!t.gameObject.m_ActiveSelf || t.gameObject.m_Asset) return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (m_Destroyed || m_ActiveSelf == value) return;
			bool before = activeInHierarchy;
			m_ActiveSelf = value;
			bool after = activeInHierarchy;
			if (before != after) EngineHost.ActivityChanged(this, after);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			return EngineHost.AddComponent(this, componentType, true);
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			Collect(this, list, false, false);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, list, true, includeInactive);
			return list.Count > 0 ? list[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(this, list, true, false);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list, bool children, bool includeInactive)
		{
			if (children && !includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components)
			{
				if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
			}
			if (!children) return;
			foreach (Transform child in go.transform.m_Children)
			{
				Collect(child.gameObject, list, true, includeInactive);
			}
		}

		// Calls the method on every MonoBehaviour of this object (disabled ones too, as Unity does).
		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null);
		}

		// The same with one argument (Clickable's click response, AnimationHandling).
		public void SendMessage(string methodName, object value)
		{
			if (!EngineHost.Deliver(this, methodName, value))
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
			}
		}

		// Finds an active object by name or by path ("a/b/c", "/a/b" from a root).
		public static GameObject Find(string name)
		{
			return EngineHost.FindActive(name);
		}
	}
}
