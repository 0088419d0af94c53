using UnityEngine;

/// <summary>
/// A note left on an object in the editor; it has no part in play and removes itself.
/// </summary>
[AddComponentMenu("GameFramework/Note")]
public class Note : MonoBehaviour
{
	[SerializeField, TextArea] private string m_Text;

	void Awake()
	{
		if (Application.isPlaying)
		{
			Destroy(this);
		}
	}
}
