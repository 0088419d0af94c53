//====================================================================================
// File: HierarchyService.cs
// Desc: A hierarchy class library.
// Data: 2012/05/03
//
// [EN]
// This library is support the models of a hierarchy.
//
// [JP]
// ヒエラルキー向けの機能を提供します。
//
//====================================================================================

using UnityEngine;

using System.Collections.Generic;

using System.Text.RegularExpressions;

//====================================================================================
// 機能
//====================================================================================
/// <summary>
/// ヒエラルキー補助機能が集約されているクラスです。
/// </summary>
/// <remarks>
/// このクラスは、ヒエラルキーに対しての捜査や編集に関した補助を提供する。
/// </remarks>
internal static class HierarchyService
{
	//================================================================================
	// 機能
	//================================================================================
	/// <summary>
	/// 非アクティブも対象にするかどうか。
	/// </summary>
	public static bool findIncludeInactive
	{
		// The backing field starts as true. Only _Find reads this value, so it changes what
		// FindObject and its generic overloads can return, but not what Recursive visits.
		get { return _findincludeinactive; }
		set { _findincludeinactive = value; }
	}
	/// <summary>
	/// ヒエラルキーを出力します。
	/// </summary>
	/// <param name="gameobject">ゲームオブジェクト</param>
	public static void Dump(GameObject gameobject)
	{
		// The object serves both as the label at the head of each line and as the node the walk
		// starts from. Root A with child B holding leaf C logs "/A/B/C". An object with no
		// children logs nothing.
		_Dump(gameobject, gameobject.transform);
	}
	/// <summary>
	/// オブジェクトを複製します。
	/// </summary>
	public static GameObject Duplicate(GameObject source)
	{
		GameObject destination = Object.Instantiate(source);
		// Instantiate without a parent puts the clone at scene root. Assigning transform.parent
		// keeps its world pose, so local position, scale and rotation are copied afterwards to
		// make the clone sit where the source sits under the same parent.
		destination.transform.parent = source.transform.parent;
		destination.transform.localPosition = source.transform.localPosition;
		destination.transform.localScale = source.transform.localScale;
		destination.transform.localRotation = source.transform.localRotation;
		return destination;
	}
	/// <summary>
	/// オブジェクトのパスを返します。
	/// </summary>
	/// <param name="gameobject">ゲームオブジェクト</param>
	/// <remarks>
	/// Unity標準でヒエラルキから文字列でフルパスをサポートしていないため、それを実現する機能となります。
	/// 処理コストが掛かります。毎フレーム呼ばないでください。
	/// </remarks>
	public static string FullPath(GameObject gameobject)
	{
		Transform transform = gameobject.transform;
		string fullpath = string.Empty;
		// Names are prepended while walking up to the scene root, so Button under Panel under
		// Canvas yields "/Canvas/Panel/Button". The result always starts with '/', and each level
		// costs one string concatenation.
		do
		{
			fullpath = "/" + transform.gameObject.name + fullpath;
			transform = transform.parent;
		}
		while ((null != transform));
		return fullpath;
	}
	/// <summary>
	/// オブジェクトを再帰的に辿ります。
	/// </summary>
	/// <param name="gameobject">ゲームオブジェクト</param>
	/// <param name="iteration">再帰方法</param>
	/// <param name="function">callbackイベント</param>
	public static void Recursive(GameObject gameobject, HierarchyIteration iteration, UnityEngine.Events.UnityAction<GameObject> function)
	{
		// This overload visits the start object itself and does not skip inactive objects.
		Recursive(gameobject, iteration, false, false, function);
	}
	/// <summary>
	/// オブジェクトを再帰的に辿ります。
	/// </summary>
	/// <param name="gameobject">ゲームオブジェクト</param>
	/// <param name="iteration">再帰方法</param>
	/// <param name="ignoreself">自分自身を対象から外すかどうか</param>
	/// <param name="ignoreinactive">非アクティブなオブジェクトを対象から外すかどうか</param>
	/// <param name="function">callbackイベント</param>
	public static void Recursive(GameObject gameobject, HierarchyIteration iteration, bool ignoreself, bool ignoreinactive, UnityEngine.Events.UnityAction<GameObject> function)
	{
		// ignoreself only governs the start object. The Childs branch recurses with it set to
		// true, so each child is passed to function once, by its parent's loop, and not again by
		// its own call.
		if (!ignoreself)
		{
			if (!ignoreinactive || (ignoreinactive && gameobject.activeInHierarchy))
			{
				function(gameobject);
			}
		}
		// 再帰対象を探索
		if (iteration == HierarchyIteration.Parents)
		{
			Transform transform = gameobject.transform;
			// Parents walks from the immediate parent up to the scene root. With ignoreinactive,
			// an inactive ancestor is skipped, but the walk goes on to the ancestors above it.
			if (ignoreinactive)
			{
				while (null != (transform = transform.parent))
				{
					if (!transform.gameObject.activeInHierarchy)
					{
						continue;
					}
					function(transform.gameObject);
				}
			}
			else
			{
				while (null != (transform = transform.parent))
				{
					function(transform.gameObject);
				}
			}
		}
		else if (iteration == HierarchyIteration.Flats)
		{
			// The siblings are the children of the same parent, or every scene root when the
			// object is itself a root. The object appears in that list and is skipped below, since
			// its own visit is handled above.
			GameObject[] fellows = _Fellows(gameobject);
			if (ignoreinactive)
			{
				foreach (GameObject fellow in fellows)
				{
					if ((gameobject == fellow) || (!fellow.activeInHierarchy))
					{
						continue;
					}
					function(fellow);
				}
			}
			else
			{
				foreach (GameObject fellow in fellows)
				{
					if (gameobject == fellow)
					{
						continue;
					}
					function(fellow);
				}
			}
		}
		else if (iteration == HierarchyIteration.Childs)
		{
			// Childs is depth-first pre-order: a child is reported before its own children. With
			// ignoreinactive, an inactive child is dropped together with its whole subtree,
			// because continue also skips the recursive call.
			if (ignoreinactive)
			{
				foreach (Transform transform in gameobject.transform)
				{
					if (!transform.gameObject.activeInHierarchy)
					{
						continue;
					}
					function(transform.gameObject);
					Recursive(transform.gameObject, iteration, true, ignoreinactive, function);
				}
			}
			else
			{
				foreach (Transform transform in gameobject.transform)
				{
					function(transform.gameObject);
					Recursive(transform.gameObject, iteration, true, ignoreinactive, function);
				}
			}
		}
	}
	/// <summary>
	/// ゲームオブジェクトのレイヤーを再帰的に設定します。
	/// </summary>
	/// <param name="gameobject">ゲームオブジェクト</param>
	public static void LayerSet(GameObject gameobject)
	{
		// 親オブジェクトから継承させる
		int layer = gameobject.transform.parent.gameObject.layer;
		// This overload inherits the immediate parent's layer, so the object must have a parent.
		// The object and all its descendants get that layer.
		LayerSet(gameobject, layer);
	}
	/// <summary>
	/// ゲームオブジェクトのレイヤーを再帰的に設定します。
	/// </summary>
	/// <param name="gameobject">ゲームオブジェクト</param>
	/// <param name="layername">レイヤー名</param>
	public static void LayerSet(GameObject gameobject, string layername)
	{
		int layer = LayerMask.NameToLayer(layername);
		LayerSet(gameobject, layer);
	}
	/// <summary>
	/// ゲームオブジェクトのレイヤーを再帰的に設定します。
	/// </summary>
	/// <param name="gameobject">ゲームオブジェクト</param>
	/// <param name="layer">レイヤーID</param>
	public static void LayerSet(GameObject gameobject, int layer)
	{
		// The three-argument Recursive is used, so the object itself and every descendant, active
		// or not, receives the layer.
		Recursive(gameobject, HierarchyIteration.Childs, delegate(GameObject o) { o.layer = layer; });
	}
	/// <summary>
	/// The last path segment becomes objname and the whole path, with a leading '/', becomes
	/// objnode. For example, "UI/Panel/Button" gives objname "Button" and objnode
	/// "/UI/Panel/Button" with objtop false, which matches any Button whose full path ends that
	/// way. With a leading '/', the path must run from a scene root. An empty string throws at
	/// objectname[0].
	/// </summary>
	public static GameObject FindObject(string objectname)
	{
		// The node stays empty, so _Find compares against the whole full path from the scene root.
		string node = string.Empty;
		bool objtop = objectname[0] == '/';
		string objnode = string.Empty;
		string objname = string.Empty;
		int slash = objectname.LastIndexOf('/');
		// With no slash, "Button" becomes "/Button" and matches a Button anywhere. With slash 0,
		// "/Button" has objtop true and matches only a root named Button.
		if (slash == -1)
		{
			objnode = "/" + objectname;
			objname = objectname;
		}
		else if (slash == 0)
		{
			objnode = objectname;
			objname = objectname.Substring(1, objectname.Length - 1);
		}
		else
		{
			objnode = objectname;
			objname = objectname.Substring(slash + 1, objectname.Length - (slash + 1));
			if (objnode[0] != '/')
			{
				objnode = "/" + objnode;
			}
		}
		// Roots are tried in the order _Roots returns them, and the first root whose subtree holds
		// a match wins.
		GameObject[] roots = _Roots();
		if (null != roots)
		{
			foreach (GameObject gameobject in roots)
			{
				GameObject result = _Find(ref node, ref objnode, ref objname, objtop, gameobject.transform);
				if (null != result)
				{
					return result;
				}
			}
		}
		return null;
	}
	public static GameObject FindObject(GameObject parent, string objectname)
	{
		// The parent's full path is stripped from each candidate's path by _Find, so paths are
		// relative to the parent. With parent "/Canvas", "/Panel/Button" finds
		// "/Canvas/Panel/Button".
		string node = FullPath(parent);
		bool objtop = objectname[0] == '/';
		string objnode = string.Empty;
		string objname = string.Empty;
		int slash = objectname.LastIndexOf('/');
		if (slash == -1)
		{
			objnode = "/" + objectname;
			objname = objectname;
		}
		else if (slash == 0)
		{
			objnode = objectname;
			objname = objectname.Substring(1, objectname.Length - 1);
		}
		else
		{
			objnode = objectname;
			objname = objectname.Substring(slash + 1, objectname.Length - (slash + 1));
			if (objnode[0] != '/')
			{
				objnode = "/" + objnode;
			}
		}
		// Each direct child starts its own depth-first search, so the parent itself is never
		// returned.
		foreach (Transform transform in parent.transform)
		{
			GameObject result = _Find(ref node, ref objnode, ref objname, objtop, transform);
			if (null != result)
			{
				return result;
			}
		}
		return null;
	}
	/// <summary>
	/// 指定された名前で指定クラスを持つオブジェクトを検索して返します。
	/// </summary>
	/// <param name="objectname">検索対象のオブジェクト名</param>
	public static T FindObject<T>(string objectname) where T : class
	{
		GameObject go = FindObject(objectname);
		if (go)
		{
			// The as-cast yields null when no component of type T is found, so a null result can
			// mean either a missing object or a missing component.
			return go.GetComponent(typeof(T)) as T;
		}
		return null;
	}
	/// <summary>
	/// オブジェクト配下にある子オブジェクトを名前で検索して返します。
	/// </summary>
	/// <param name="objectname">検索対象のオブジェクト名</param>
	public static T FindObject<T>(GameObject parent, string objectname) where T : class
	{
		GameObject go = FindObject(parent, objectname);
		if (go)
		{
			return go.GetComponent(typeof(T)) as T;
		}
		return null;
	}
	/// <summary>
	/// オブジェクトの直下の子オブジェクトを全て破棄する
	/// </summary>
	/// <param name="root">対象のオブジェクト（破棄しない）</param>
	public static bool ClearChild(GameObject root)
	{
		// A null root or one with no children returns false without touching anything. Otherwise a
		// null match selects every direct child.
		if ((null != root) && (root.transform.childCount > 0))
		{
			// デフォルトはワイルドカードと同等の処理
			return ClearChild(root, null);
		}
		return false;
	}
	/// <summary>
	/// オブジェクトの直下の子オブジェクトを全て破棄する
	/// </summary>
	/// <param name="root">対象のオブジェクト（破棄しない）</param>
	/// <param name="match">オブジェクトの名前を探す正規表現</param>
	public static bool ClearChild(GameObject root, string match)
	{
		// Matching children are collected first and destroyed in a second loop, so the hierarchy
		// is not changed while its Transform enumeration runs.
		List<GameObject> destroys = new List<GameObject>();

		// ワイルドカードか名前による正規表現絞り込みか
		bool match_any = string.IsNullOrEmpty(match);

		int matched = 0;
		foreach (Transform child in root.transform)
		{
			// Only direct children are tested. A non-empty match selects a child when its name
			// equals match exactly or when Regex.IsMatch finds the pattern anywhere in the name:
			// "Item" selects "Item", "Item1" and "MyItem". The exact test lets "Item(Clone)"
			// select itself even though its parentheses are regex syntax.
			if (match_any)
			{
				destroys.Add(child.gameObject);
				matched++;
			}
			else if ((child.gameObject.name == match) || (Regex.IsMatch(child.gameObject.name, match)))
			{
				destroys.Add(child.gameObject);
				matched++;
			}
		}

		for (int index = 0; index < destroys.Count; ++index)
		{
			destroys[index].DestoryObject();
		}

		// True means at least one child was selected for destruction.
		return (matched > 0) ? true : false;
	}
	//================================================================================
	/// <summary>
	/// 非アクティブも対象にするかどうか。
	/// </summary>
	private static bool _findincludeinactive = true;
	//================================================================================
	/// <summary>
	/// ヒエラルキーを出力します。
	/// </summary>
	/// <param name="root">出力の基点となるオブジェクト</param>
	/// <param name="transform">辿り始めるノード</param>
	/// <remarks>transformを指定することで任意のノードから辿って出力することができます。</remarks>
	private static void _Dump(GameObject root, Transform transform)
	{
		// Only leaves get a line. An inner node shows up only inside the paths of the leaves below
		// it.
		foreach (Transform child in transform)
		{
			if (0 == child.childCount)
			{
				Transform temp = child;
				string hierarchy = string.Empty;
				// The path is built from the leaf up to, but not including, root, and the root's
				// name is prefixed when logging.
				do
				{
					hierarchy = "/" + temp.name + hierarchy;
					temp = temp.parent;
				}
				while ((null != temp) && (root != temp.gameObject));
				Debug.Log("/" + root.name + hierarchy);
			}
			else
			{
				_Dump(root, child);
			}
		}
	}
	/// <summary>
	/// ヒエラルキの先頭を収集します
	/// </summary>
	private static GameObject[] _Roots()
	{
		List<GameObject> roots = new List<GameObject>();
		// FindObjectsOfTypeAll also returns inactive objects and objects outside any scene.
		// Keeping parentless objects whose scene IsValid leaves the roots of loaded scenes,
		// inactive ones included.
		GameObject[] objects = Resources.FindObjectsOfTypeAll<GameObject>();
		foreach (GameObject go in objects)
		{
			if (go.transform.parent == null)
			{
				if (go.scene.IsValid())
				{
					roots.Add(go);
				}
			}
		}
		return roots.ToArray();
	}
	/// <summary>
	/// ゲームオブジェクトの兄弟を収集します
	/// </summary>
	private static GameObject[] _Fellows(GameObject gameobject)
	{
		List<GameObject> fellows = new List<GameObject>();
		// A root's siblings are the other scene roots. The list includes the object itself, and
		// callers filter it out.
		if (gameobject.transform.parent == null)
		{
			foreach (GameObject root in _Roots())
			{
				fellows.Add(root);
			}
		}
		else
		{
			foreach (Transform transform in gameobject.transform.parent)
			{
				fellows.Add(transform.gameObject);
			}
		}
		return fellows.ToArray();
	}
	/// <summary>
	/// オブジェクトを検索します
	/// </summary>
	/// <param name="node">一致させる対象経路</param>
	/// <param name="objnode">検索したいオブジェクトパス</param>
	/// <param name="objname">検索したいオブジェクト名</param>
	/// <param name="objtop">検索したいオブジェクトパスの先頭が '/' から始まるかどうか</param>
	/// <param name="transform">検索対象の開始点</param>
	private static GameObject _Find(ref string node, ref string objnode, ref string objname, bool objtop, Transform transform)
	{
		// When findIncludeInactive is false, an object with activeSelf false is rejected together
		// with its subtree, since the recursion below is never reached.
		if (!findIncludeInactive && !transform.gameObject.activeSelf)
		{
			return null;
		}
		if (transform.name == objname)
		{
			// Removing node.Length characters makes the path relative to the search parent: with
			// node "/Canvas", "/Canvas/Panel/Button" becomes "/Panel/Button".
			string hier = FullPath(transform.gameObject).Remove(0, node.Length);
			int index = hier.LastIndexOf(objnode);
			// With objtop, the last place objnode occurs in hier must be index 0, so
			// "/Panel/Button" matches "/Panel/Button" but not "/Menu/Panel/Button". Without
			// objtop, objnode must end hier, which is a suffix match.
			if (objtop)
			{
				if (0 == index)
				{
					return transform.gameObject;
				}
			}
			else
			{
				if ((index + objnode.Length) == hier.Length)
				{
					return transform.gameObject;
				}
			}
		}
		// Children are searched in index order after the node itself, so the first match in
		// depth-first pre-order is returned.
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			GameObject go = _Find(ref node, ref objnode, ref objname, objtop, child);
			if (null != go)
			{
				return go;
			}
		}
		return null;
	}
}
