using UnityEngine;

/// <summary>
/// Inspector: shows the field read-only. No runtime effect.
/// </summary>
public class DisableAttribute : PropertyAttribute
{
	public DisableAttribute()
	{
	}
}
