// Not a Unity API: the host-side control of the engine stand-in (what the Unity player itself does). It runs
// frames (Start, coroutines, Update, LateUpdate, end-of-frame coroutines, pending destroys, pending scene loads),
// calls Unity's messages by reflection, builds scenes from the host's table, clones objects for Instantiate,
// and takes the host's commands (Find, Send, Touch). Tests and the player call Reset first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineHost
	{
		// Application.Quit was called.
		public static bool quit;

		// Exceptions logged since Reset (Debug.LogException): thrown by messages and coroutines, which Unity logs
		// and goes on, or logged by the game itself.
		public static int exceptions;

		internal static int screenWidth = 1080;
		internal static int screenHeight = 1920;

		// Every object made since Reset, in creation order; destroyed ones are dropped now and then.
		static readonly List<Object> s_All = new List<Object>();
		static int s_Dead;
		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly Dictionary<string, Type[]> s_Scenes = new Dictionary<string, Type[]>();
		static readonly Dictionary<string, int> s_Counts = new Dictionary<string, int>();
		static readonly Dictionary<string, Type[]> s_Prefabs = new Dictionary<string, Type[]>();
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		static readonly Dictionary<string, string> s_Names = new Dictionary<string, string>();
		static readonly Dictionary<string, List<KeyValuePair<string, Type[]>>> s_Parts = new Dictionary<string, List<KeyValuePair<string, Type[]>>>();
		static readonly Dictionary<(Type, string, Type), MethodInfo> s_Methods = new Dictionary<(Type, string, Type), MethodInfo>();
		static int s_EndOfFrameTick;

		static EngineHost() { Reset(); }

		// Forgets every object (all read as destroyed, no messages run), scene, coroutine, scene definition, the
		// time and the input.
		public static void Reset()
		{
			foreach (Object o in s_All) o.m_Destroyed = true;
			s_All.Clear();
			s_Dead = 0;
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Sorted = null;
			s_DestroyQueue.Clear();
			s_Coroutines.Clear();
			s_Scenes.Clear();
			s_Counts.Clear();
			s_Prefabs.Clear();
			s_Values.Clear();
			s_Names.Clear();
			s_Parts.Clear();
			s_EndOfFrameTick = 0;
			quit = false;
			exceptions = 0;
			Time.Reset();
			Resources.Reset();
			SceneManager.Reset();
			Input.HostReset();
			TouchScreenKeyboard.s_Last = null;
		}

		// The data folder (Application.persistentDataPath), the cache folder (temporaryCachePath) and the screen size.
		public static void Configure(string dataPath, string cachePath, int screenWidth, int screenHeight)
		{
			Directory.CreateDirectory(dataPath);
			Directory.CreateDirectory(cachePath);
			Application.s_DataPath = dataPath;
			Application.s_CachePath = cachePath;
			EngineHost.screenWidth = screenWidth;
			EngineHost.screenHeight = screenHeight;
		}

		// A scene's content: one root object per behaviour type, named after the type.
		public static void DefineScene(string name, params Type[] behaviours)
		{
			s_Scenes[name] = behaviours;
		}

		// Where the code indexes a fixed number of wired parts: the array or list field gets that many parts.
		public static void SetCount(Type owner, string field, int count)
		{
			s_Counts[owner.FullName + "." + field] = count;
		}

		// A wired prefab (a GameObject or Component field; each element of an array or list) whose object also
		// holds these components, wired in turn. As a prefab asset it is out of every scene: its behaviours never
		// wake and it is found by no query of the world; Instantiate gives an active copy in the scene that wakes.
		public static void SetPrefab(Type owner, string field, params Type[] components)
		{
			s_Prefabs[owner.FullName + "." + field] = components;
		}

		// The same for one wired part, named by its path (as Find takes it), where parts of one type differ in their
		// scene data (the item prefab of one grid).
		public static void SetPrefab(string path, string field, params Type[] components)
		{
			s_Prefabs["/" + path + "." + field] = components;
		}

		// An inspector value of one wired part, named by its path: the field holds it instead of its default (the
		// column and row counts of a grid whose cells the code indexes); a member of the engine's own parts of that
		// object (its layer, its Transform's localPosition, a collider's size) is set the same way.
		public static void SetValue(string path, string field, object value)
		{
			s_Values["/" + path + "." + field] = value;
		}

		// A part the code reaches by name or path below a wired part ("title", "ID/Input"): the field's blank object
		// (each element's, for an array or list) gets that descendant holding these components, wired in turn.
		public static void SetPart(Type owner, string field, string path, params Type[] components)
		{
			string key = owner.FullName + "." + field;
			if (!s_Parts.ContainsKey(key)) s_Parts[key] = new List<KeyValuePair<string, Type[]>>();
			s_Parts[key].Add(new KeyValuePair<string, Type[]>(path, components));
		}

		// The blank object filled into that field is named so (the code finds it by that name), not after the field.
		public static void SetName(Type owner, string field, string name)
		{
			s_Names[owner.FullName + "." + field] = name;
		}

		// Resources.Load(path) gives this asset (a table the code reads by path).
		public static void SetResource(string path, Object asset)
		{
			Resources.Set(path, asset);
		}

		internal static bool HasScene(string name) { return s_Scenes.ContainsKey(name); }

		public static void Frames(int n)
		{
			for (int i = 0; i < n && !quit; i++) Frame();
		}

		// One frame in Unity's order.
		public static void Frame()
		{
			Time.Advance();
			Input.HostFrame();
			RunStarts();
			RunCoroutines(false);
			MonoBehaviour[] order = Ordered();
			foreach (MonoBehaviour mb in order)
			{
				if (mb.m_Started && Runs(mb)) CallMessage(mb, "Update", null);
			}
			foreach (MonoBehaviour mb in order)
			{
				if (mb.m_Started && Runs(mb)) CallMessage(mb, "LateUpdate", null);
			}
			s_EndOfFrameTick++;
			RunCoroutines(true);
			ProcessDestroys();
			SceneManager.ApplyRequests();
			ProcessDestroys();
		}

		// An object by path from a root ("Control/Content/Builtin", a leading '/' allowed), inactive ones too; else
		// the first object whose path ends with the given one.
		public static GameObject Find(string path)
		{
			string p = path.TrimStart('/');
			foreach (GameObject go in LiveGameObjects())
			{
				if (PathOf(go) == p) return go;
			}
			foreach (GameObject go in LiveGameObjects())
			{
				if (PathOf(go).EndsWith("/" + p)) return go;
			}
			return null;
		}

		// Delivers a message as a wired button response or an animation event would: the method by name on
		// every MonoBehaviour of the object, with the object at argumentPath (or none) as its argument.
		public static bool Send(string path, string method, string argumentPath)
		{
			GameObject target = Find(path);
			if (target == null) return false;
			GameObject argument = null;
			if (!string.IsNullOrEmpty(argumentPath))
			{
				argument = Find(argumentPath);
				if (argument == null) return false;
			}
			return Deliver(target, method, argument);
		}

		// Feeds Input as a touch (and mouse button 0) at that screen point.
		public static void Touch(float x, float y, bool pressed)
		{
			Input.HostTouch(x, y, pressed);
		}

		// Presses a key (the device's back button is Escape) for the next frame.
		public static void Key(KeyCode key)
		{
			Input.HostKey(key);
		}

		// Types the text into the open on-screen keyboard (the last one opened), as the user would; false when none
		// is open.
		public static bool TypeText(string text)
		{
			TouchScreenKeyboard k = TouchScreenKeyboard.s_Last;
			if (k == null || !k.active) return false;
			k.text = text;
			return true;
		}

		// ---- objects ----

		internal static void Register(Object o)
		{
			s_All.Add(o);
			if (o is GameObject) s_GameObjects.Add((GameObject)o);
			else if (o is MonoBehaviour) s_Behaviours.Add((MonoBehaviour)o);
		}

		// In creation order.
		internal static IEnumerable<Object> LiveObjects()
		{
			return s_All.Where(o => !o.m_Destroyed).ToArray();
		}

		static GameObject[] LiveGameObjects()
		{
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			return s_GameObjects.ToArray();
		}

		// Root objects in scenes, in creation order.
		internal static GameObject[] Roots()
		{
			return LiveGameObjects().Where(g => g.transform.m_Parent == null).ToArray();
		}

		static string PathOf(GameObject go)
		{
			string path = go.name;
			for (Transform t = go.transform.m_Parent; t != null; t = t.m_Parent) path = t.gameObject.name + "/" + path;
			return path;
		}

		internal static GameObject FindActive(string name)
		{
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject go in LiveGameObjects())
				{
					if (go.name != parts[0] || !go.activeInHierarchy) continue;
					if (rooted && go.transform.m_Parent != null) continue;
					Transform t = go.transform.FindChild(string.Join("/", parts, 1, parts.Length - 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject go in LiveGameObjects())
			{
				if (go.name == name && go.activeInHierarchy) return go;
			}
			return null;
		}

		internal static Component AddComponent(GameObject go, Type type, bool messages)
		{
			if (go.m_Destroyed || type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent: cannot add " + type);
				return null;
			}
			if (type == typeof(Transform)) return go.transform;
			foreach (RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (go.GetComponent(need.m_Type0) == null) AddComponent(go, need.m_Type0, messages);
			}
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return null;
			}
			go.Attach(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				DefaultExecutionOrder order = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
				mb.m_Order = order != null ? order.order : 0;
				s_Sorted = null;
				if (messages && go.activeInHierarchy) Wake(mb);
			}
			return c;
		}

		static void Wake(MonoBehaviour mb)
		{
			if (!mb.m_Awoken)
			{
				mb.m_Awoken = true;
				CallMessage(mb, "Awake", null);
			}
			if (mb.m_Enabled && !mb.m_OnEnabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
			{
				mb.m_OnEnabled = true;
				CallMessage(mb, "OnEnable", null);
			}
		}

		static void Sleep(MonoBehaviour mb)
		{
			if (!mb.m_OnEnabled) return;
			mb.m_OnEnabled = false;
			CallMessage(mb, "OnDisable", null);
		}

		// The object became active or inactive in the hierarchy (SetActive or a new parent).
		internal static void ActivityChanged(GameObject go, bool active)
		{
			foreach (GameObject g in Subtree(go, true))
			{
				foreach (Component c in g.m_Components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.m_Destroyed) continue;
					if (active && g.activeInHierarchy) Wake(mb);
					if (!active && !g.activeInHierarchy)
					{
						Sleep(mb);
						StopCoroutines(mb);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb.m_Destroyed || mb.gameObject == null || !mb.gameObject.activeInHierarchy) return;
			if (mb.m_Enabled) Wake(mb);
			else Sleep(mb);
		}

		// The object and its descendants, parents first; with activeOnly, the branches under an inactive
		// child (by its own flag) are left out.
		static List<GameObject> Subtree(GameObject go, bool activeOnly)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(go, list, activeOnly, true);
			return list;
		}

		static void AddSubtree(GameObject go, List<GameObject> list, bool activeOnly, bool top)
		{
			if (activeOnly && !top && !go.m_ActiveSelf) return;
			list.Add(go);
			foreach (Transform child in go.transform.m_Children.ToArray()) AddSubtree(child.gameObject, list, activeOnly, false);
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy;
		}

		static MonoBehaviour[] s_Sorted;

		// Behaviours by [DefaultExecutionOrder], then in creation order.
		static MonoBehaviour[] Ordered()
		{
			if (s_Sorted == null || s_Sorted.Any(m => m.m_Destroyed))
			{
				s_Behaviours.RemoveAll(m => m.m_Destroyed);
				s_Sorted = s_Behaviours.OrderBy(m => m.m_Order).ToArray();
			}
			return s_Sorted;
		}

		static void RunStarts()
		{
			bool any = true;
			while (any)
			{
				any = false;
				foreach (MonoBehaviour mb in Ordered())
				{
					if (mb.m_Started || !mb.m_Awoken || !Runs(mb)) continue;
					mb.m_Started = true;
					any = true;
					CallMessage(mb, "Start", null);
				}
			}
		}

		internal static void QueueDestroy(Object obj)
		{
			s_DestroyQueue.Add(obj);
		}

		static void ProcessDestroys()
		{
			while (s_DestroyQueue.Count > 0)
			{
				Object[] batch = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in batch)
				{
					if (!o.m_Destroyed) DestroyNow(o);
				}
			}
		}

		// OnDisable, then OnDestroy (for awoken behaviours), then the object reads as null.
		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				List<GameObject> all = Subtree(go, false);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.m_Destroyed) { Sleep(mb); StopCoroutines(mb); }
					}
				}
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && !mb.m_Destroyed && mb.m_Awoken) CallMessage(mb, "OnDestroy", null);
					}
				}
				if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
				foreach (GameObject g in all)
				{
					foreach (Component c in g.m_Components) Forget(c);
					Forget(g);
				}
				return;
			}
			Component comp = obj as Component;
			if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
					return;
				}
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					Sleep(mb);
					StopCoroutines(mb);
					if (mb.m_Awoken) CallMessage(mb, "OnDestroy", null);
				}
				if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
			}
			Forget(obj);
		}

		static void Forget(Object o)
		{
			o.m_Destroyed = true;
			if (++s_Dead > 1000 && s_Dead > s_All.Count / 2)
			{
				s_All.RemoveAll(x => x.m_Destroyed);
				s_Dead = 0;
			}
		}

		// ---- messages ----

		static MethodInfo FindMethod(Type type, string name, object value)
		{
			var key = (type, name, value == null ? null : value.GetType());
			MethodInfo found;
			if (s_Methods.TryGetValue(key, out found)) return found;
			MethodInfo zero = null, one = null;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0 && zero == null) zero = m;
					if (ps.Length == 1 && one == null && value != null && ps[0].ParameterType.IsInstanceOfType(value)) one = m;
				}
				if (zero != null || one != null) break;
			}
			found = one ?? zero;
			s_Methods[key] = found;
			return found;
		}

		// Calls the named method of the behaviour if it has one (private included). A method returning
		// IEnumerator is started as a coroutine, as Unity does for Start and messages.
		internal static bool CallMessage(MonoBehaviour mb, string name, object value)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, value);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new object[] { value } : null);
				IEnumerator routine = result as IEnumerator;
				if (routine != null) StartCoroutine(mb, routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static bool Deliver(GameObject go, string name, object value)
		{
			bool received = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (CallMessage(mb, name, value)) received = true;
			}
			return received;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) return null;
			if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { m_Owner = owner, m_Routine = routine };
			Step(c);
			if (!c.m_Done) s_Coroutines.Add(c);
			return c;
		}

		static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_Coroutines)
			{
				if (c.m_Owner == (object)owner) c.m_Done = true;
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		static void Step(Coroutine c)
		{
			try
			{
				if (!c.m_Routine.MoveNext())
				{
					c.m_Done = true;
					return;
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				c.m_Done = true;
				return;
			}
			object y = c.m_Routine.Current;
			IEnumerator nested = y as IEnumerator;
			if (nested != null && !(y is CustomYieldInstruction)) y = StartCoroutine(c.m_Owner, nested) ?? (object)new Coroutine { m_Done = true };
			c.m_Current = y;
			c.m_YieldFrame = Time.s_FrameCount;
			c.m_YieldTick = s_EndOfFrameTick;
		}

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object y = c.m_Current;
			if (y is WaitForEndOfFrame) return endOfFrame && c.m_YieldTick < s_EndOfFrameTick;
			if (y is Coroutine) return ((Coroutine)y).m_Done;
			if (endOfFrame) return false;
			if (y is AsyncOperation) return ((AsyncOperation)y).m_Done;
			if (y is CustomYieldInstruction) return !((CustomYieldInstruction)y).keepWaiting;
			// null, a number or anything else: the next frame.
			return c.m_YieldFrame < Time.s_FrameCount;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in s_Coroutines.ToArray())
			{
				if (c.m_Done) continue;
				if (c.m_Owner.m_Destroyed || !c.m_Owner.gameObject.activeInHierarchy)
				{
					c.m_Done = true;
					continue;
				}
				if (Ready(c, endOfFrame)) Step(c);
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		// ---- scenes ----

		// Loads the first scene at once, before the first frame, as the player does; the host's boot objects
		// (made inactive, with their components) are roots of that scene and wake with its content.
		public static void Start(string scene, params GameObject[] boot)
		{
			s_Boot = boot;
			// Out of every scene until the load, so the single load does not unload them.
			foreach (GameObject g in boot) if (g != null) g.m_SceneHandle = 0;
			SceneManager.LoadScene(scene);
			SceneManager.ApplyRequests();
			s_Boot = null;
		}

		static GameObject[] s_Boot;

		// Builds a loaded scene's content: a root per behaviour with its wired parts; then every behaviour of
		// the scene wakes (Awake, OnEnable) in [DefaultExecutionOrder] order.
		internal static void BuildScene(string name, int handle)
		{
			List<GameObject> roots = new List<GameObject>();
			foreach (Type type in s_Scenes[name])
			{
				GameObject go = new GameObject(type.Name);
				go.m_ActiveSelf = false;
				Component c = AddComponent(go, type, false);
				if (c != null) Wire(c, new HashSet<Type> { type }, c);
				roots.Add(go);
			}
			if (s_Boot != null) roots.InsertRange(0, s_Boot.Where(g => g != null));
			List<MonoBehaviour> wake = new List<MonoBehaviour>();
			foreach (GameObject go in roots)
			{
				go.m_SceneHandle = handle;
				go.m_ActiveSelf = true;
				foreach (GameObject g in Subtree(go, true))
				{
					foreach (Component c in g.m_Components) if (c is MonoBehaviour) wake.Add((MonoBehaviour)c);
				}
			}
			foreach (MonoBehaviour mb in wake.OrderBy(m => m.m_Order))
			{
				if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) Wake(mb);
			}
		}

		static bool Serialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
			if (f.IsDefined(typeof(HideInInspector), true)) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		static IEnumerable<FieldInfo> Fields(Type type)
		{
			for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					yield return f;
				}
			}
		}

		// Fills the null wired fields of a scene-made part as the scene data would: a Component (or GameObject)
		// field gets a blank child named after the field holding that component, recursively (a type is not made
		// again below itself); arrays and lists get the host's count of parts (else none); strings and
		// serializable plain classes are made non-null as Unity's serializer does (their parts hang under an object
		// named after the field, below the component that holds them).
		static void Wire(object owner, HashSet<Type> above, Component host)
		{
			Type ownerType = owner.GetType();
			string at = host != null ? "/" + PathOf(host.gameObject) + "." : null;
			foreach (FieldInfo f in Fields(ownerType))
			{
				object value;
				if (at != null && Serialized(f) && s_Values.TryGetValue(at + f.Name, out value)) { f.SetValue(owner, value); continue; }
				// An [ExecuteInEditMode] part woke in the editor too, and the scene keeps the hidden components that its
				// Awake put on its object ([SerializeField, HideInInspector]: a label's TextMesh), before any wake-up here.
				if (at != null && ownerType.IsDefined(typeof(ExecuteInEditMode), false) && f.IsDefined(typeof(HideInInspector), true)
					&& f.IsDefined(typeof(SerializeField), true) && typeof(Component).IsAssignableFrom(f.FieldType) && f.GetValue(owner) == null)
				{
					f.SetValue(owner, host.gameObject.GetComponent(f.FieldType) ?? AddComponent(host.gameObject, f.FieldType, false));
					continue;
				}
				if (!Serialized(f) || f.GetValue(owner) != null) continue;
				Type ft = f.FieldType;
				if (ft == typeof(string))
				{
					f.SetValue(owner, "");
				}
				else if (ft.IsArray && ft.GetArrayRank() == 1)
				{
					int n = Lookup(s_Counts, ownerType, f);
					Type[] prefab = Prefab(ownerType, f);
					Array a = Array.CreateInstance(ft.GetElementType(), n);
					for (int i = 0; i < n; i++) a.SetValue(MakePart(host, ft.GetElementType(), f.Name + i, above, prefab, Lookup(s_Parts, ownerType, f)), i);
					f.SetValue(owner, a);
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
				{
					IList list = (IList)Activator.CreateInstance(ft);
					int n = Lookup(s_Counts, ownerType, f);
					Type[] prefab = Prefab(ownerType, f);
					for (int i = 0; i < n; i++) list.Add(MakePart(host, ft.GetGenericArguments()[0], f.Name + i, above, prefab, Lookup(s_Parts, ownerType, f)));
					f.SetValue(owner, list);
				}
				else
				{
					object part = Ancestor(owner, ft, above, host) ?? MakePart(host, ft, Lookup(s_Names, ownerType, f) ?? f.Name, above, Prefab(ownerType, f, at), Lookup(s_Parts, ownerType, f));
					if (part != null) f.SetValue(owner, part);
				}
			}
		}

		// The host's entry for the field, given on the owner's type or a base type (else the default: no count,
		// no prefab, no named parts, no other name).
		static T Lookup<T>(Dictionary<string, T> table, Type owner, FieldInfo f)
		{
			T value;
			for (Type t = owner; t != null; t = t.BaseType)
			{
				if (table.TryGetValue(t.FullName + "." + f.Name, out value)) return value;
			}
			return default(T);
		}

		// The components the host gave for a prefab field, on that part or the owner's type or a base type (else null).
		static Type[] Prefab(Type owner, FieldInfo f, string at = null)
		{
			Type[] components;
			if (at != null && s_Prefabs.TryGetValue(at + f.Name, out components)) return components;
			return Lookup(s_Prefabs, owner, f);
		}

		// A field typed as a part above it (its own type or a base of it) points at the nearest such component
		// of the owner's object or its parents, as the scene data would wire a part back to its owner.
		static Component Ancestor(object owner, Type type, HashSet<Type> above, Component host)
		{
			if (host == null || !typeof(Component).IsAssignableFrom(type) || !above.Any(a => type.IsAssignableFrom(a))) return null;
			for (Transform t = host.transform; t != null; t = t.m_Parent)
			{
				foreach (Component c in t.gameObject.m_Components)
				{
					if ((object)c != owner && !c.m_Destroyed && type.IsInstanceOfType(c)) return c;
				}
			}
			return null;
		}

		static object MakePart(Component host, Type type, string name, HashSet<Type> above, Type[] prefab = null, List<KeyValuePair<string, Type[]>> parts = null)
		{
			// A table asset field (a palette, a sprite list) holds a blank placeholder asset with the host's count of entries.
			if (host != null && typeof(ScriptableObject).IsAssignableFrom(type) && !above.Contains(type)) return Blank(type, name);
			if (host != null && (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)))
			{
				if (prefab == null && (above.Contains(type) || type.IsAbstract || type.IsInterface)) return null;
				if (prefab != null && (type.IsAbstract || type.IsInterface) && !prefab.Any(p => type.IsAssignableFrom(p))) return null;
				GameObject child = new GameObject(name);
				if (prefab != null)
				{
					// An asset: a root out of every scene (handle -1), out of the world.
					child.m_Asset = true;
					child.m_SceneHandle = -1;
				}
				else child.transform.SetParent(host.transform, false);
				List<Type> types = new List<Type>();
				if (type != typeof(GameObject) && !type.IsAbstract && !type.IsInterface && !above.Contains(type)) types.Add(type);
				// A type is not made again below itself (so a prefab holding its own kind ends).
				if (prefab != null) types.AddRange(prefab.Where(p => !types.Contains(p) && !above.Contains(p)));
				Component made = null;
				foreach (Type ct in types)
				{
					Component c = AddComponent(child, ct, false);
					if (c == null) continue;
					HashSet<Type> below = new HashSet<Type>(above) { ct };
					Wire(c, below, c);
					if (made == null && type.IsInstanceOfType(c)) made = c;
				}
				if (parts != null)
				{
					foreach (KeyValuePair<string, Type[]> part in parts) AddPart(child, part.Key, part.Value, new HashSet<Type>(above.Concat(types)));
				}
				Place(child);
				if (type == typeof(GameObject)) return child;
				return made;
			}
			if (type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false)
				&& type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null && !above.Contains(type))
			{
				object plain = Activator.CreateInstance(type, true);
				HashSet<Type> below = new HashSet<Type>(above) { type };
				if (host == null) { Wire(plain, below, null); return plain; }
				// An object left empty is dropped.
				GameObject holder = new GameObject(name);
				holder.transform.SetParent(host.transform, false);
				Wire(plain, below, holder.transform);
				if (holder.transform.childCount == 0) DestroyNow(holder);
				else Place(holder);
				return plain;
			}
			return null;
		}

		// The descendant at the path below the object (made where missing) with the components, wired in turn.
		static void AddPart(GameObject go, string path, Type[] components, HashSet<Type> above)
		{
			Transform at = go.transform;
			foreach (string step in path.Split('/'))
			{
				Transform next = at.FindChild(step);
				if (next == null)
				{
					GameObject made = new GameObject(step);
					made.transform.SetParent(at, false);
					next = made.transform;
					Place(made);
				}
				at = next;
			}
			foreach (Type type in components)
			{
				if (at.gameObject.GetComponent(type) != null) continue;
				Component c = AddComponent(at.gameObject, type, false);
				if (c != null) Wire(c, new HashSet<Type>(above) { type }, c);
			}
			Place(at.gameObject);
		}

		// The host's values for the engine's own parts of a made object: a property of the GameObject, its Transform
		// or another engine component (the layer, localPosition, a collider's size or radius).
		static void Place(GameObject go)
		{
			string at = "/" + PathOf(go) + ".";
			foreach (KeyValuePair<string, object> value in s_Values.Where(v => v.Key.StartsWith(at)))
			{
				string member = value.Key.Substring(at.Length);
				object target = new object[] { go }.Concat(go.m_Components).FirstOrDefault(o => o.GetType().Assembly == typeof(Object).Assembly && o.GetType().GetProperty(member) != null);
				if (target != null) target.GetType().GetProperty(member).SetValue(target, value.Value);
			}
		}

		// A blank placeholder asset of the type, named after its path (Resources.Load).
		internal static Object Blank(Type type, string name)
		{
			if (typeof(Component).IsAssignableFrom(type) || type == typeof(GameObject) || type.IsAbstract) return null;
			Object o;
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				o = (Object)Activator.CreateInstance(type, true);
			}
			else
			{
				o = (Object)RuntimeHelpers.GetUninitializedObject(type);
				o.SetId();
				Register(o);
			}
			o.name = name;
			// As Unity's serializer leaves them: arrays and lists empty, strings "", serializable classes made.
			if (o is ScriptableObject) Wire(o, new HashSet<Type> { type }, null);
			return o;
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp == null) return original.CloneObject();
			GameObject source = go ?? comp.gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CloneTree(source, null, map);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map.ToArray())
			{
				// A Transform's place and local values are set by CloneTree (a copied m_Parent would tie a clone of a
				// child to the original's parent without being among its children).
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			}
			if (source.m_ActiveSelf) copy.SetActive(true);
			return go != null ? copy : map[comp];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.m_ActiveSelf = parent == null ? false : source.m_ActiveSelf;
			copy.layer = source.layer;
			copy.tag = source.tag;
			copy.hideFlags = source.hideFlags;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.CopyLocal(source.transform);
			if (parent != null) copy.transform.SetParent(parent, false);
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(cc);
				MonoBehaviour mb = cc as MonoBehaviour;
				if (mb != null)
				{
					mb.m_Order = ((MonoBehaviour)c).m_Order;
					s_Sorted = null;
				}
				map[c] = cc;
			}
			foreach (Transform child in source.transform.m_Children) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		// Engine-side fields are all copied; a game script's fields are copied where Unity serializes them.
		static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				if (t == typeof(Behaviour))
				{
					((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
					continue;
				}
				if (t == typeof(MonoBehaviour)) continue;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					// A script keeps its own (constructor) value where Unity does not serialize the field.
					if (!engine && (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)) || !Serializable(f.FieldType))) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, engine, 0));
				}
			}
		}

		// The field types Unity's serializer keeps: plain values, engine objects and structs, [Serializable]
		// types, and arrays or lists of them.
		static bool Serializable(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.Assembly == typeof(Object).Assembly && !typeof(Delegate).IsAssignableFrom(t)) return true;
			return !t.IsGenericType && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, bool shallow, int depth)
		{
			if (value == null) return null;
			Object uo = value as Object;
			if (uo != null)
			{
				Object mapped;
				return map.TryGetValue(uo, out mapped) ? mapped : value;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || depth > 10) return value;
			if (value is Array)
			{
				Array a = (Array)value;
				if (a.Rank != 1) return a.Clone();
				Array b = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, shallow, depth + 1), i);
				return b;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList a = (IList)value, b = (IList)Activator.CreateInstance(t);
				foreach (object o in a) b.Add(CopyValue(o, map, shallow, depth + 1));
				return b;
			}
			if (!shallow && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				{
					foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						f.SetValue(copy, CopyValue(f.GetValue(value), map, false, depth + 1));
					}
				}
				return copy;
			}
			return value;
		}
	}
}
