/*
 * Stores a replacement string for the tagged field, set once through the constructor.
 */
using UnityEngine;

public class RenameAttribute : PropertyAttribute
{
    public string rename;
    public RenameAttribute(string rename)
    {
	this.rename = rename;
    }
}
