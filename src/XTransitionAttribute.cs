/*
 * PropertyAttribute whose only state is a mutable selectedValue, which starts at 0.
 */
using UnityEngine;

public class XTransitionAttribute : PropertyAttribute
{
    public int selectedValue;
    public XTransitionAttribute()
    {
    }
}
