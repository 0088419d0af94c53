using UnityEngine;

public static class ExtensionsMaterial
{
	// The tint of the sprite and particle shaders ("_TintColor").
	public static void SetTintColor(this Material material, Color color)
	{
		material.SetColor("_TintColor", color);
	}
}
