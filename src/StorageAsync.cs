/*
 * Holds a MonoBehaviour and an object callback as plain data, with no methods.
 */
using UnityEngine;
using UnityEngine.Events;

public class StorageAsync {
	public MonoBehaviour coroutine = null;
	public UnityAction<object> finished = null;
}
