using UnityEngine;

/// <summary>
/// Tells the receiver (else the nearest ancestor that handles it) that the animation of this
/// object ended: it sends OnAnimatedLabel(this) once per activation, when the Animator's state has
/// played through (at once when there is no Animator). symbol tells the labels apart.
/// </summary>
[AddComponentMenu("GameFramework/Animation/AnimationHandling")]
public class AnimationHandling : MonoBehaviour
{
	[SerializeField] private string m_Symbol;
	private Animator m_Animator;
	private bool m_Sent;

	// Unset, the symbol is the object's name (the scene data names a label's part after its symbol).
	public string symbol { get { return string.IsNullOrEmpty(m_Symbol) ? name : m_Symbol; } }

	void OnEnable()
	{
		// Each activation plays the label again and reports its end again.
		m_Sent = false;
		m_Animator = GetComponent<Animator>();
	}

	void Update()
	{
		if (m_Sent)
		{
			return;
		}
		if (m_Animator != null && m_Animator.enabled)
		{
			AnimatorStateInfo __info = m_Animator.GetCurrentAnimatorStateInfo(0);
			if (__info.loop || __info.normalizedTime < 1.0f)
			{
				return;
			}
		}
		m_Sent = true;
		GameObject __receiver = Receiver();
		if (__receiver != null)
		{
			__receiver.SendMessage("OnAnimatedLabel", this);
		}
	}

	/// <summary>
	/// The nearest object above this one holding a behaviour with an OnAnimatedLabel method, as
	/// SendMessageUpwards would reach it.
	/// </summary>
	GameObject Receiver()
	{
		const System.Reflection.BindingFlags __flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
		for (Transform __t = transform.parent; __t != null; __t = __t.parent)
		{
			foreach (MonoBehaviour __behaviour in __t.GetComponents<MonoBehaviour>())
			{
				if (__behaviour != null && __behaviour.GetType().GetMethod("OnAnimatedLabel", __flags) != null)
				{
					return __t.gameObject;
				}
			}
		}
		return null;
	}
}
