// Stand-in for UnityEngine.SceneManagement: scenes by name. Loads and unloads are applied at the end of the frame
// (EngineHost.Frame), as in Unity; a scene's content is what the host named for it (EngineHost.DefineScene).
// A single load unloads every scene and every object not kept by DontDestroyOnLoad.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	public struct Scene
	{
		internal int m_Handle;

		internal Scene(int handle) { m_Handle = handle; }

		internal SceneManager.SceneData data { get { return SceneManager.Data(m_Handle); } }

		public string name { get { SceneManager.SceneData d = data; return d != null ? d.name : null; } }

		public bool isLoaded { get { SceneManager.SceneData d = data; return d != null && d.loaded; } }

		public bool IsValid() { return data != null; }

		public GameObject[] GetRootGameObjects()
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject go in EngineHost.Roots())
			{
				if (go.m_SceneHandle == m_Handle) roots.Add(go);
			}
			return roots.ToArray();
		}
	}

	public static class SceneManager
	{
		internal class SceneData
		{
			public int handle;
			public string name;
			public bool loaded;
		}

		internal class Request
		{
			public string name;
			public LoadSceneMode mode;
			public bool unload;
			public AsyncOperation op;
			public int frame;
		}

		// Handle 1 is the scene that DontDestroyOnLoad moves objects to; it is not counted by sceneCount.
		internal const int DontDestroyScene = 1;
		static int s_NextHandle = 2;
		static readonly List<SceneData> s_Scenes = new List<SceneData>();
		static readonly List<Request> s_Requests = new List<Request>();
		static SceneData s_Active;
		static SceneData s_DontDestroy;

		internal static void Reset()
		{
			s_Scenes.Clear();
			s_Requests.Clear();
			s_NextHandle = 2;
			s_DontDestroy = new SceneData { handle = DontDestroyScene, name = "DontDestroyOnLoad", loaded = true };
			// Objects made before any scene is loaded live in an untitled scene, as in Unity.
			s_Active = NewScene("");
		}

		static SceneData NewScene(string name)
		{
			SceneData d = new SceneData { handle = s_NextHandle++, name = name, loaded = true };
			s_Scenes.Add(d);
			return d;
		}

		internal static SceneData Data(int handle)
		{
			if (handle == DontDestroyScene) return s_DontDestroy;
			foreach (SceneData d in s_Scenes)
			{
				if (d.handle == handle) return d;
			}
			return null;
		}

		internal static Scene SceneOf(int handle) { return new Scene(handle); }

		// New objects go to the active scene.
		internal static int CreationSceneHandle { get { return s_Active != null ? s_Active.handle : 0; } }

		public static int sceneCount { get { return s_Scenes.Count; } }

		public static Scene GetSceneAt(int index) { return new Scene(s_Scenes[index].handle); }

		public static Scene GetActiveScene() { return new Scene(s_Active != null ? s_Active.handle : 0); }

		public static Scene GetSceneByName(string name)
		{
			foreach (SceneData d in s_Scenes)
			{
				if (d.name == name) return new Scene(d.handle);
			}
			return new Scene(0);
		}

		// False for a scene that is not loaded; never throws.
		public static bool SetActiveScene(Scene scene)
		{
			SceneData d = scene.data;
			if (d == null || !d.loaded || d == s_DontDestroy) return false;
			s_Active = d;
			return true;
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			s_Requests.Add(new Request { name = sceneName, mode = mode, frame = -1 });
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			Request r = new Request { name = sceneName, mode = mode, op = new AsyncOperation(), frame = Time.s_FrameCount };
			s_Requests.Add(r);
			return r.op;
		}

		public static AsyncOperation UnloadSceneAsync(string sceneName)
		{
			Request r = new Request { name = sceneName, unload = true, op = new AsyncOperation(), frame = -1 };
			s_Requests.Add(r);
			return r.op;
		}

		// End of frame: applies the requests in order. An asynchronous load reaches progress 0.9 in the frame it
		// was asked and is applied in a later frame once allowSceneActivation is true; requests behind a load
		// that waits for activation wait too. Requests made while a scene loads (in Awake) wait for the next frame.
		internal static void ApplyRequests()
		{
			for (int n = s_Requests.Count; n > 0 && s_Requests.Count > 0; n--)
			{
				Request r = s_Requests[0];
				if (r.op != null && !r.unload)
				{
					if (r.op.m_Progress < 0.9f) r.op.m_Progress = 0.9f;
					if (!r.op.m_Allow || r.frame >= Time.s_FrameCount) return;
				}
				s_Requests.RemoveAt(0);
				if (r.unload) Unload(r.name);
				else Load(r.name, r.mode);
				if (r.op != null)
				{
					r.op.m_Progress = 1f;
					r.op.m_Done = true;
				}
			}
		}

		static void Load(string name, LoadSceneMode mode)
		{
			if (!EngineHost.HasScene(name))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			if (mode == LoadSceneMode.Single)
			{
				foreach (SceneData d in s_Scenes.ToArray()) Unload(d);
			}
			SceneData scene = NewScene(name);
			if (mode == LoadSceneMode.Single || s_Active == null) s_Active = scene;
			EngineHost.BuildScene(name, scene.handle);
		}

		static void Unload(string name)
		{
			foreach (SceneData d in s_Scenes)
			{
				if (d.name == name) { Unload(d); return; }
			}
		}

		static void Unload(SceneData d)
		{
			foreach (GameObject go in new Scene(d.handle).GetRootGameObjects())
			{
				Object.DestroyImmediate(go);
			}
			d.loaded = false;
			s_Scenes.Remove(d);
			if (s_Active == d) s_Active = s_Scenes.Count > 0 ? s_Scenes[0] : null;
		}
	}
}
