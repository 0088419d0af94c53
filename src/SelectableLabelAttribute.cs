/*
 * Stores a text string, supplied through the constructor, for the tagged field.
 */
using UnityEngine;

public class SelectableLabelAttribute : PropertyAttribute
{
    public string text;
    public SelectableLabelAttribute(string text)
    {
        this.text = text;
    }
}
