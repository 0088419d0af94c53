/*
 * PropertyAttribute with no data, marking a serialized field for an editor property drawer.
 */
using UnityEngine;

public class InstantiateResourceAttribute : PropertyAttribute
{
	public InstantiateResourceAttribute()
	{
	}
}
