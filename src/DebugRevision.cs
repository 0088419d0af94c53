using UnityEngine;

// DebugRevision
// 개발 버전을 표시하기 위한 객체.
[AddComponentMenu("GameFramework/Debug/Debug Revision")]
public class DebugRevision : MonoBehaviour {

	[SerializeField]
	[Observe("ObserveRevision")]
	private int			m_Revision;

	[SerializeField]
	[Disable]
	private string		m_Build;					// 빌드날짜

	// 프로퍼티
	public int revision {
		// Both values are serialized and exposed read-only at runtime.
		get { return m_Revision; }
	}
	public string build {
		get { return m_Build; }
	}
}
