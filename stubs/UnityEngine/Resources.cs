// Stand-in for UnityEngine.Resources: the game's built-in assets are not shipped, so a load gives a blank
// placeholder of the asked type named after the path (the same one again until it is unloaded).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();
		// The assets the host set by path (EngineHost.SetResource).
		static readonly Dictionary<string, Object> s_Set = new Dictionary<string, Object>();

		internal static void Reset() { s_Loaded.Clear(); s_Set.Clear(); }

		internal static void Set(string path, Object asset) { s_Set[path] = asset; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		public static Object Load(string path, Type type)
		{
			string key = type.FullName + ":" + path;
			Object asset;
			if (s_Set.TryGetValue(path, out asset) && asset && type.IsInstanceOfType(asset)) return asset;
			if (s_Loaded.TryGetValue(key, out asset) && asset) return asset;
			asset = EngineHost.Blank(type, path);
			if (asset != null) s_Loaded[key] = asset;
			return asset;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			T asset = Load<T>(path);
			return asset != null ? new T[] { asset } : new T[0];
		}

		public static T GetBuiltinResource<T>(string path) where T : Object { return Load<T>(path); }

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_Loaded))
			{
				if (ReferenceEquals(pair.Value, assetToUnload)) s_Loaded.Remove(pair.Key);
			}
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			op.m_Progress = 1f;
			op.m_Done = true;
			return op;
		}

		// Every live object of the type, inactive ones and assets included.
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in EngineHost.LiveObjects())
			{
				T t = o as T;
				if (t != null) list.Add(t);
			}
			return list.ToArray();
		}
	}
}
