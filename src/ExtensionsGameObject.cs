using UnityEngine;

public static class ExtensionsGameObject
{
	// The component of type T on the object, added when there is none.
	public static T RequireComponent<T>(this GameObject gameObject) where T : Component
	{
		T __component = gameObject.GetComponent<T>();
		if (__component == null)
		{
			__component = gameObject.AddComponent<T>();
		}
		return __component;
	}

	// Removes every T on the object at once.
	public static void RemoveComponentImmediate<T>(this GameObject gameObject) where T : Component
	{
		T[] __components = gameObject.GetComponents<T>();
		for (int i = 0; i < __components.Length; ++i)
		{
			Object.DestroyImmediate(__components[i]);
		}
	}

	//! 名前付き参照
	/*!
	 * A reference the object holds under a name (RawObject entries, wired like any inspector
	 * field): a component, a GameObject, or an asset such as a Material or a ScriptableObject.
	 * Without an entry of that name, the descendant of that name stands for it (the GameObject
	 * itself, its component T, or the first entry of its own RawObject that is a T).
	 * With no name, the first entry that is a T, else the first T in the object's children.
	 * null when nothing matches.
	 */
	public static T raw<T>(this GameObject gameObject, string name = null) where T : Object
	{
		RawObject __raw = gameObject.GetComponent<RawObject>();
		if (__raw != null)
		{
			T __held = __raw.Find<T>(name);
			if (__held != null)
			{
				return __held;
			}
		}
		if (name == null)
		{
			if (typeof(Component).IsAssignableFrom(typeof(T)))
			{
				return gameObject.GetComponentInChildren<T>(true);
			}
			return null;
		}
		GameObject __child = HierarchyService.FindObject(gameObject, name);
		if (__child == null)
		{
			return null;
		}
		if (typeof(T) == typeof(GameObject))
		{
			return __child as T;
		}
		if (typeof(Component).IsAssignableFrom(typeof(T)))
		{
			return __child.GetComponent(typeof(T)) as T;
		}
		RawObject __childraw = __child.GetComponent<RawObject>();
		return (__childraw != null) ? __childraw.Find<T>(null) : null;
	}
}
