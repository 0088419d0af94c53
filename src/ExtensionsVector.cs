/*
 * Component-wise helpers for Vector3: dropping z, multiplying, dividing and picking the shorter of
 * two vectors.
 */
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public static class ExtensionsVector
{
    public static Vector2 ToVector2(this Vector3 vec)
    {
        return new Vector2(vec.x, vec.y);
    }
    public static Vector3 Mul(this Vector3 vec, Vector3 entry)
    {
        return new Vector3(vec.x * entry.x, vec.y * entry.y, vec.z * entry.z);
    }
    public static Vector3 Div(this Vector3 vec, Vector3 entry)
    {
        // This is float division, so a zero component in entry gives an infinite or NaN component.
        return new Vector3(vec.x / entry.x, vec.y / entry.y, vec.z / entry.z);
    }
    public static Vector3 Short(this Vector3 lhs, Vector3 rhs)
    {
        // Compares squared lengths; on a tie, rhs is returned.
        return (lhs.sqrMagnitude < rhs.sqrMagnitude) ? lhs : rhs;
    }
}
