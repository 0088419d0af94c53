using UnityEngine;

//! Core/RawObject
/*!
 * \class RawObject
 * The named references an object holds (wired in the inspector; the start or a test fills them
 * where no scene data exists), read through GameObject.raw<T>(name).
 */
[AddComponentMenu("GameFramework/Module/RawObject")]
public class RawObject : MonoBehaviour
{
	[System.Serializable]
	public class Items
	{
		public string symbol;
		public Object reference;
	}

	public Items[] items = new Items[0];

	// The entry of that symbol when it is a T (a component entry also answers for its GameObject
	// and a GameObject entry for its component),
	// or with no symbol the first entry that is a T.
	public T Find<T>(string symbol) where T : Object
	{
		for (int i = 0; i < items.Length; ++i)
		{
			Items __item = items[i];
			if (__item == null || (symbol != null && __item.symbol != symbol))
			{
				continue;
			}
			T __reference = __item.reference as T;
			if (__reference == null && typeof(T) == typeof(GameObject) && __item.reference is Component)
			{
				__reference = ((Component)__item.reference).gameObject as T;
			}
			if (__reference == null && typeof(Component).IsAssignableFrom(typeof(T)) && __item.reference is GameObject)
			{
				__reference = ((GameObject)__item.reference).GetComponent(typeof(T)) as T;
			}
			if (__reference != null)
			{
				return __reference;
			}
		}
		return null;
	}
}
