/*
 * Keeps this GameObject alive across scene loads, calling DontDestroyOnLoad only once even though
 * Awake and Unity's later OnEnable both reach it.
 */
using System;
using UnityEngine.Events;
using UnityEngine;

[AddComponentMenu("GameFramework/Attribute/DontDestroy Object")]
public class DontDestroyObject : MonoBehaviour
{
    /// <summary>
    /// Set after the first call so later enables skip it.
    /// </summary>
    private bool isdontdestroy = false;
    void OnEnable()
    {
        if (isdontdestroy)
        {
            return;
        }
        DontDestroyOnLoad(gameObject);
        isdontdestroy = true;
    }
    void OnDisable() { }
    void Awake()
    {
        OnEnable();
    }
}
