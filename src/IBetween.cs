/*
 * Describes a generic pair of endpoints that can give a blended value at a given amount.
 */
using UnityEngine;

public interface IBetween<T> {
	T from { get; set; }
	T to { get; set; }
	T Lerp(float amount);
}
