/*
 * Declares two small contracts: one for anything that exposes a Unity Bounds, and one for a
 * handler that takes a handle of type T.
 */
using UnityEngine;

public interface IBounds {
	Bounds bounds { get; }
}

public interface IHandler<T> {

	object Handling(T handle);

	/// <summary>
	/// Takes the same handle as the other overload, plus a variable number of extra arguments; both
	/// overloads return an untyped object.
	/// </summary>
	object Handling(T handle, params object[] arguments);

}
