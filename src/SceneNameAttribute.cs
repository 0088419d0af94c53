/*
 * Stores enableOnly, which defaults to true, plus a mutable selectedValue that the constructor
 * leaves at 0.
 */
using UnityEngine;

public class SceneNameAttribute : PropertyAttribute
{
    public int selectedValue;
    public bool enableOnly = true;
    public SceneNameAttribute(bool enableOnly = true)
    {
        this.enableOnly = enableOnly;
    }
}
