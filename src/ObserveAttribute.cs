using UnityEngine;

/// <summary>
/// Inspector: calls the named method when the field changes in the editor. No runtime effect.
/// </summary>
public class ObserveAttribute : PropertyAttribute
{
	public string method;

	public ObserveAttribute(string method)
	{
		this.method = method;
	}
}
