/*
 * Invokes a UnityAction with no argument, an Object or a GameObject only when the delegate is not
 * null, so callers can fire optional callbacks without their own null check.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public static class ExtensionsUnityAction
{
    public static void SafeInvoke(this UnityAction action)
    {
        // A null delegate means no listener was assigned, and the call is skipped.
        if (action != null)
        {
            action.Invoke();
        }
    }
    public static void SafeInvoke(this UnityAction<UnityEngine.Object> action, UnityEngine.Object argument)
    {
        if (action != null)
        {
            action.Invoke(argument);
        }
    }
    public static void SafeInvoke(this UnityAction<GameObject> action, GameObject argument)
    {
        if (action != null)
        {
            action.Invoke(argument);
        }
    }
}
