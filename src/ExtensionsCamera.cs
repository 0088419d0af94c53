using UnityEngine;

public static class ExtensionsCamera
{
	// The camera's Viewport, or null (also for a null camera).
	public static Viewport viewport(this Camera camera)
	{
		if (camera == null)
		{
			return null;
		}
		return camera.GetComponent<Viewport>();
	}
}
