/*
 * Keeps a single static handle to the Present scene, set on awake and cleared on terminate.
 * activate loads or unloads the scene by comparing against that handle, and Show and Hide toggle
 * its root only while it is loaded.
 */
using UnityEngine;

using static ContentService;

[AddComponentMenu("Scripts/Game Main/Sub Scene/Present Controller")]
public class PresentController : BaseBehaviour
{
	private static PresentController instance;
	private static string scene = "Present";

	[SerializeField]
	private GameObject			m_Root;

	public static bool activate {
		get {
			return null != instance;
		}
		// Push runs only when no instance exists and Pull only when one does, so repeated sets do
		// nothing until OnAwake or OnTerminate updates instance.
		set {
			if (value) {
				if (null == instance) {
					SceneService.Push (scene);
				}
			} else {
				if (null != instance) {
					SceneService.Pull (scene);
				}
			}
		}
	}

	protected override void OnAwake ()
	{
		instance = this;
		m_Root.SetActive (true);
	}

	protected override void OnTerminate ()
	{
		instance = null;
	}

	private void OnClickClose(GameObject arg)
	{
		PresentController.activate = false;
	}

	//------------------

	public static void Show()
	{
		// A call made while the scene is not loaded is ignored.
		if (PresentController.activate) {
			instance.m_Root.SetActive (true);
		}
	}

	public static void Hide()
	{
		if (PresentController.activate) {
			instance.m_Root.SetActive (false);
		}
	}
}
