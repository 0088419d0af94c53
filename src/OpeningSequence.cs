/*
 * Describes one step of an opening page: an AnimationClip or LabelResource action, tested with
 * as-casts that give false for null or another type, plus a wait flag and a stop time that counts
 * only when positive.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GameMain/OpeningSequence")]
public class OpeningSequence : MonoBehaviour
{
	[SerializeField]
	Object m_Action;
	[SerializeField]
	bool m_IsWait = false;
	[SerializeField]
	float m_Stop = 0.0f;

	public bool isAnime { get { return m_Action as AnimationClip; } }
	public string asAnime { get { return (m_Action as AnimationClip).name; } }
	public bool isText { get { return m_Action as LabelResource; } }
	public string asText { get { return (m_Action as LabelResource).GetText(); } }
	public bool isWait { get { return m_IsWait; } }
	public bool isStop { get { return 0.0f < m_Stop; } }
	public float asStop { get { return m_Stop; } }
}
