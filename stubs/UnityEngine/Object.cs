// Stand-in for UnityEngine.Object: the base of every engine object (names, instance ids, the "destroyed equals
// null" rule, Destroy at the end of the frame, DestroyImmediate, DontDestroyOnLoad, Instantiate).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags
	{
		None = 0,
		HideInHierarchy = 1,
		HideInInspector = 2,
		DontSaveInEditor = 4,
		NotEditable = 8,
		DontSaveInBuild = 16,
		DontUnloadUnusedAsset = 32,
		DontSave = 52,
		HideAndDontSave = 61,
	}

	public class Object
	{
		static int s_NextId = 1;

		int m_InstanceID;
		string m_Name;
		internal bool m_Destroyed;
		internal bool m_DestroyPending;

		public Object()
		{
			m_InstanceID = s_NextId++;
			EngineHost.Register(this);
		}

		// A Component's name is its GameObject's name.
		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { return m_InstanceID; }

		public override string ToString() { return (m_Name ?? "") + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null) return false;
			return this == o;
		}

		public override int GetHashCode() { return m_InstanceID; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		// Destroyed at the end of the current frame (after LateUpdate and the end-of-frame coroutines).
		public static void Destroy(Object obj)
		{
			if (IsNull(obj) || obj.m_DestroyPending) return;
			obj.m_DestroyPending = true;
			EngineHost.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (IsNull(obj)) return;
			EngineHost.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component) go = ((Component)target).gameObject;
			if (go == null) return;
			go.transform.rootTransform.gameObject.MoveToScene(SceneManagement.SceneManager.DontDestroyScene);
		}

		// Active objects of the type (the Physics stand-in looks up its colliders this way).
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineHost.LiveObjects())
			{
				T t = o as T;
				if (t == null) continue;
				GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
				if (go != null && go.activeInHierarchy) list.Add(t);
			}
			return list.ToArray();
		}

		public static Object Instantiate(Object original)
		{
			return EngineHost.Clone(original);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)EngineHost.Clone(original);
		}

		// Plain engine objects (materials, assets) are copied field by field; GameObjects and components use
		// EngineHost.Clone. A subclass with references to remap overrides this.
		internal virtual Object CloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			copy.SetId();
			copy.m_Destroyed = false;
			copy.m_DestroyPending = false;
			EngineHost.Register(copy);
			return copy;
		}

		internal void SetId() { m_InstanceID = s_NextId++; }
	}
}
