/*
 * Holds one shared, writable float, lifetime, which starts at 4.0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;


public static class BaloonParameter
{
	public static float lifetime = 4.0f;
}
