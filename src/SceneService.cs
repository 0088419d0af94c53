/*
 * Keeps track of a current scene name and a most-recent-first list of scene names, and wraps
 * Unity's SceneManager for replacing, adding and removing scenes by name. Synchronous calls go
 * straight through the nested SceneLevel wrapper. Asynchronous calls create a "~SceneLoader"
 * GameObject whose SceneLoader component starts the load with activation held back. The caller
 * then polls AsyncIsComplete and calls AsyncApply, which releases activation, records the scene as
 * current in replace mode, and destroys the loader. Awake seeds the current name and the list from
 * Unity's active scene, and Utility.stack exposes that list through a PeekList.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// SceneService，本系統用於場景控制：超輕量化，可透過交換重組場景。
/// 前身移植自：C++ SceneAPI
/// </summary>
public static class SceneService
{
	/// <summary>
	/// Holds the last name set through activate or seeded by Awake. It can differ from Unity's
	/// active scene when the named scene was not yet loaded at assignment time.
	/// </summary>
	static string m_SceneName;
	/// <summary>
	/// Holds at most one loader at a time. Each async call destroys the previous loader's
	/// GameObject before creating a new one, and AsyncApply sets this back to null, so
	/// AsyncIsComplete and AsyncApply always refer to the latest request.
	/// </summary>
	static SceneLoader m_Loading;
	/// <summary>
	/// Most recent scene name is at index 0. The activate setter moves an existing name to the
	/// front instead of adding a second copy.
	/// </summary>
	static List<string> m_SceneStack = new List<string>();
	/// <summary>
	/// Created once and returned by argument. Nothing in this class replaces or clears it, so the
	/// same instance persists across every scene change.
	/// </summary>
	static SceneArgument m_Arguments = new SceneArgument();

	/// <summary>
	/// 取得或設定當前場景
	/// </summary>
	public static string activate
	{
		get
		{
			return m_SceneName;
		}
		set
		{
			// SetActiveScene is called only for a loaded scene, so a scene that is not loaded yet is
			// still recorded as current even though Unity keeps the old active scene.
			if (SceneManager.GetSceneByName(value).isLoaded)
			{
				SceneLevel.ActiveScene(value);
			}
			m_SceneName = value;
			// Remove followed by Insert(0) moves the name to the front: with [B, A], setting A
			// gives [A, B], and setting C gives [C, A, B].
			if(m_SceneStack.Contains(value))
			{
				m_SceneStack.Remove(value);
			}
			m_SceneStack.Insert(0, value);
		}
	}
	/// <summary>
	/// 取得當前場景傳遞的參數
	/// </summary>
	public static SceneArgument argument
	{
		get
		{
			return m_Arguments;
		}
	}
	
	/// <summary>
	/// ApplicationService calls this static method by name through reflection ("Awake", as
	/// registered in ApplicationBehaviour), so Preserve keeps it through code stripping.
	/// </summary>
	[UnityEngine.Scripting.Preserve]
	static void Awake()
	{
		// Awake only inserts and never removes, so it relies on running before any activate
		// assignment to start the list with one entry.
		m_SceneName = SceneLevel.ActiveScene();
		m_SceneStack.Insert(0, m_SceneName);
	}

	/// <summary>
	/// 切換場景
	/// 重組方式：刪除所有物件，然後切換到下一個場景
	/// </summary>
	/// <param name="nextscene">下一個場景</param>
	public static void Reset(string nextscene)
	{
		// Single-mode load replaces every loaded scene. LoadScene finishes in a later frame, so
		// the setter below only records the name here and does not call SetActiveScene.
		SceneLevel.Load(nextscene);
		activate = nextscene;
	}
	/// <summary>
	/// 切換場景
	/// 重組方式：刪除所有物件，讓場景交由下一個場景控制
	/// </summary>
	/// <param name="nextscene">下一個場景</param>
	/// <param name="currentsceneitems">需要刪除的場景物件</param>
	public static void Reset(string nextscene, params GameObject[] currentsceneitems)
	{
		// With no items this behaves like Reset(nextscene). With items, the next scene is added on
		// top of the current one and only the listed objects are removed, skipping null entries.
		if (currentsceneitems == null || currentsceneitems.Length == 0)
		{
			SceneLevel.Load(nextscene);
			activate = nextscene;
		}
		else
		{
			SceneLevel.LoadAdd(nextscene);
			activate = nextscene;
			for (int i = 0; i < currentsceneitems.Length; i++)
			{
				if (currentsceneitems[i] != null)
				{
					// Object.Destroy takes effect at the end of the frame, so the items still
					// exist for the rest of this frame.
					Object.Destroy(currentsceneitems[i]);
				}
			}
		}
	}
	/// <summary>
	/// 非同步：切換場景
	/// 重組方式：刪除所有物件，然後切換到下一個場景
	/// 使用方法：
	///     使用此方法進行切換場景，然後
	///     在Update()持續檢查 AsyncIsComplete() 是否完成，
	///     當出現true時，此時執行 AsyncApply() 即呈現 Scene。
	/// </summary>
	/// <param name="nextscene">下一個場景</param>
	public static void ResetAsync(string nextscene, UnityAction finished = null)
	{
		// Destroying the old loader's GameObject also stops its coroutine, so an earlier pending
		// request is abandoned in favour of this one.
		if (m_Loading != null)
		{
			Object.Destroy(m_Loading.gameObject);
		}
		var o = new GameObject("~SceneLoader");
		m_Loading = o.AddComponent<SceneLoader>();
		// Passing null items sends the loader down its single-mode replace path.
		m_Loading.LoadAsync(nextscene, finished, null);
	}
	/// <summary>
	/// 非同步：切換場景
	/// 重組方式：刪除所有物件，讓場景交由下一個場景控制
	/// 使用方法：
	///     使用此方法進行切換場景，然後
	///     在Update()持續檢查 AsyncIsComplete() 是否完成，
	///     當出現true時，此時執行 AsyncApply() 即呈現 Scene。
	/// </summary>
	/// <param name="nextscene">下一個場景</param>
	/// <param name="currentsceneitems">需要刪除的場景物件</param>
	public static void ResetAsync(string nextscene, UnityAction finished = null, params GameObject[] currentsceneitems)
	{
		if (m_Loading != null)
		{
			Object.Destroy(m_Loading.gameObject);
		}
		var o = new GameObject("~SceneLoader");
		m_Loading = o.AddComponent<SceneLoader>();
		// Null or empty items behave like the other overload. Otherwise the scene is loaded
		// additively, and the items are destroyed when AsyncApply releases activation.
		m_Loading.LoadAsync(nextscene, finished, currentsceneitems);
	}
	/// <summary>
	/// 加場景
	/// 把一個新場景加到目前場景，加入的場景一般只有腳本行為的狀態
	/// </summary>
	/// <param name="callscene"></param>
	public static void Push(string callscene)
	{
		// Adding a scene does not change activate or the scene list.
		SceneLevel.LoadAdd(callscene);
	}
	/// <summary>
	/// 非同步：加場景
	/// 把一個新場景加到目前場景，加入的場景一般只有腳本行為的狀態。
	/// 使用方法：
	///     使用此方法進行載入場景，然後
	///     在Update()持續檢查 AsyncIsComplete() 是否完成，
	///     當出現true時，此時執行 AsyncApply() 即呈現 Scene。
	/// </summary>
	/// <param name="callscene"></param>
	public static void PushAsync(string callscene, UnityAction finished = null)
	{
		if (m_Loading != null)
		{
			Object.Destroy(m_Loading.gameObject);
		}
		var o = new GameObject("~SceneLoader");
		m_Loading = o.AddComponent<SceneLoader>();
		// OverlayAsync sets loader mode 1, so AsyncApply will not record this scene as current.
		m_Loading.OverlayAsync(callscene, finished);
	}
	/// <summary>
	/// 減場景
	/// 從目前載入的場景中卸除某場景
	/// </summary>
	/// <param name="deletescene">要取出的場景</param>
	public static void Pull(string deletescene)
	{
		// Unloading is started asynchronously and not awaited. activate and the scene list are
		// left unchanged, so a pulled name can remain at their front.
		SceneLevel.Unload(deletescene);
	}
	/// <summary>
	/// 是否非同步動作已經完成
	/// </summary>
	/// <returns>true 表示完成場景</returns>
	public static bool AsyncIsComplete()
	{
		if (m_Loading != null)
		{
			// Returns false when there is no loader, including after AsyncApply has finished and
			// cleared it.
			return m_Loading.IsComplete();
		}
		return false;
	}
	/// <summary>
	/// 是否非同步動作已經完成，如果是，那麼呈現場景
	/// </summary>
	/// <returns>true 表示完成場景</returns>
	public static bool AsyncApply()
	{
		// Apply returns false until the loader's coroutine has marked loading ready, and in that
		// case nothing is changed.
		if (m_Loading != null && m_Loading.Apply())
		{
			if (m_Loading.mode == 0)
			{
				// Activation was only just allowed, so the scene is usually not loaded yet; the
				// setter then records the name without calling SetActiveScene.
				activate = m_Loading.scene;
			}
			// DestroyImmediate removes the loader at once, so a second AsyncApply call in the same
			// frame sees no loader and returns false.
			GameObject.DestroyImmediate(m_Loading.gameObject);
			m_Loading = null;
			return true;
		}
		return false;
	}

	public static bool AsyncWasLoaded()
	{
		// SceneManager's scene count includes scenes that are still loading. This returns false
		// while any of them is not loaded, and true when there are no scenes at all.
		var sceneCount = (SceneManager.sceneCount);
		for (var i = 0; i < sceneCount; i++)
		{
			if (!SceneManager.GetSceneAt(i).isLoaded)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// 取得當前場景的根物件
	/// </summary>
	/// <returns></returns>
	public static GameObject GetRoot()
	{
		var scene = SceneManager.GetSceneByName(activate);
		// Takes the first root object in hierarchy order of the scene named by activate. That
		// scene must be loaded and must have at least one root object.
		return scene.GetRootGameObjects()[0];
	}
	/// <summary>
	/// 取得指定場景的根物件
	/// </summary>
	/// <returns></returns>
	public static GameObject GetRoot(string scenename)
	{
		var scene = SceneManager.GetSceneByName(scenename);
		if (scene.IsValid())
		{
			// An unknown scene name gives null instead of a root object.
			return scene.GetRootGameObjects()[0];
		}
		return null;
	}
	/// <summary>
	/// 取得指定場景中，第一個類別符合的根物件
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="scenename"></param>
	/// <returns></returns>
	public static T GetRoot<T>(string scenename) where T : Component
	{
		var scene = SceneManager.GetSceneByName(scenename);
		if (scene.IsValid())
		{
			// Checks only the root objects themselves, in hierarchy order, and not their children.
			var objs = scene.GetRootGameObjects();
			foreach (var o in objs)
			{
				var t = o.GetComponent<T>();
				if (t != null)
				{
					return t;
				}
			}
		}
		return null;
	}
	/// <summary>
	/// 取得所有目前場景的根物件
	/// </summary>
	/// <returns></returns>
	public static GameObject[] GetRoots()
	{
		var roots = new List<GameObject>();
		// Concatenates the root objects of every scene in SceneManager order, including additively
		// loaded ones.
		var sceneCount = SceneManager.sceneCount;
		for (var i = 0; i < sceneCount; i++)
		{
			var scene = SceneManager.GetSceneAt(i);
			roots.AddRange(scene.GetRootGameObjects());
		}
		return roots.ToArray();
	}
	/// <summary>
	/// 取得指定場景的根物件
	/// </summary>
	/// <returns></returns>
	public static GameObject[] GetRoots(string scenename)
	{
		var scene = SceneManager.GetSceneByName(scenename);
		if (scene.IsValid())
		{
			return scene.GetRootGameObjects();
		}
		// An unknown scene name gives an empty array rather than null.
		return new GameObject[0];
	}

	/// <summary>
	/// Provides thin name-based wrappers over SceneManager, which the outer class and SceneLoader
	/// both use.
	/// </summary>
	class SceneLevel
	{
		public static void Load(string scene)
		{
			SceneManager.LoadScene(scene);
		}

		public static AsyncOperation LoadAsync(string scene)
		{
			return SceneManager.LoadSceneAsync(scene);
		}

		public static void LoadAdd(string scene)
		{
			SceneManager.LoadScene(scene, LoadSceneMode.Additive);
		}

		public static AsyncOperation LoadAddAsync(string scene)
		{
			return SceneManager.LoadSceneAsync(scene, LoadSceneMode.Additive);
		}

		public static void Unload(string scene)
		{
			// Starts the unload and discards the returned operation.
			SceneManager.UnloadSceneAsync(scene);
		}

		public static string ActiveScene()
		{
			return SceneManager.GetActiveScene().name;
		}

		public static void ActiveScene(string scene)
		{
			SceneManager.SetActiveScene(SceneManager.GetSceneByName(scene));
		}
	}

	/// <summary>
	/// Each instance serves exactly one request: it starts an async load, holds it just before
	/// activation, and releases it when Apply is called.
	/// </summary>
	class SceneLoader : MonoBehaviour
	{
		AsyncOperation m_Operation;
		string m_NextScene;
		GameObject[] m_SceneItems;
		/// <summary>
		/// Mode 0 replaces the scene, or adds it and destroys m_SceneItems; mode 1 overlays the
		/// scene without touching the current one.
		/// </summary>
		int m_Mode;
		bool m_Complete;
		UnityAction m_Finished;

		public string scene
		{
			get
			{
				return m_NextScene;
			}
		}
		public int mode
		{
			get
			{
				return m_Mode;
			}
		}

		System.Collections.IEnumerator Loading()
		{
			// While allowSceneActivation is false, Unity's load progress stops at 0.9. The loop
			// therefore exits once the data is ready but not yet activated, checking once at the
			// end of each frame.
			while (m_Operation.progress < 0.9f)
			{
				yield return new WaitForEndOfFrame();
			}
			m_Complete = true;
			// finished is raised when the load is ready to apply, not when Apply activates the
			// scene.
			m_Finished.SafeInvoke();
		}

		public void LoadAsync(string nextscene, UnityAction finished, params GameObject[] currentsceneitems)
		{
			m_Mode = 0;
			m_Complete = false;
			m_Finished = finished;
			// Without items the load is a single-mode replace; with items the load is additive so
			// the current scene survives until the items are destroyed.
			if(currentsceneitems == null || currentsceneitems.Length == 0)
			{
				m_SceneItems = null;
				m_NextScene = nextscene;
				m_Operation = SceneLevel.LoadAsync(m_NextScene);
				// Activation is held back immediately after starting, so the scene cannot appear
				// before Apply is called.
				m_Operation.allowSceneActivation = false;
				StartCoroutine(Loading());
			}
			else
			{
				m_SceneItems = currentsceneitems;
				m_NextScene = nextscene;
				m_Operation = SceneLevel.LoadAddAsync(m_NextScene);
				m_Operation.allowSceneActivation = false;
				StartCoroutine(Loading());
			}
		}

		public void OverlayAsync(string callscene, UnityAction finished)
		{
			m_Mode = 1;
			m_Complete = false;
			m_Finished = finished;
			m_SceneItems = null;
			m_NextScene = callscene;
			m_Operation = SceneLevel.LoadAddAsync(m_NextScene);
			m_Operation.allowSceneActivation = false;
			StartCoroutine(Loading());
		}

		public bool IsComplete()
		{
			return m_Complete;
		}

		public bool Apply()
		{
			if(!IsComplete())
			{
				return false;
			}

			if(m_Mode == 0)
			{
				if(m_SceneItems == null)
				{
					m_Operation.allowSceneActivation = true;
					return true;
				}
				else
				{
					// The items are destroyed at the same call that releases activation, and null
					// entries are skipped.
					m_Operation.allowSceneActivation = true;
					for(int i=0; i<m_SceneItems.Length; i++)
					{
						if(m_SceneItems[i] != null)
						{
							Destroy(m_SceneItems[i]);
						}
					}
					return true;
				}
			}
			else if(m_Mode == 1)
			{
				m_Operation.allowSceneActivation = true;
				return true;
			}
			// Any mode other than 0 or 1 leaves activation held and reports failure.
			return false;
		}
	}
  
  
	/// <summary>
	/// 使用工具
	/// </summary>
	public static class Utility
	{
		static PeekList<string> _stack;
		/// <summary>
		/// 實際上是 SceneService 的資料(只讀)
		/// </summary>
		public static PeekList<string> stack
		{
			get
			{
				if(_stack == null)
				{
					// Created on first access over m_SceneStack and reused on every later access.
					_stack = new PeekList<string>(m_SceneStack);
				}
				return _stack;
			}
		}
	}
}
