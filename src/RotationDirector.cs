using UnityEngine;

// #RotationDirector
// 회전 연출을 할 수 있는 컴포넌트.
// 오브젝트 풀에 꼭 필요한 기본 컴포넌트로 생각할 것.
[AddComponentMenu("GameFramework/Director/RotationDirector")]
public class RotationDirector : MonoBehaviour {
	
	private float			m_Time;

	[SerializeField]
	private Vector3			m_From;
	[SerializeField]
	private Vector3			m_To;
	[SerializeField]
	private AnimationCurve	m_Curve;

	// OnEnable
	void OnEnable() {
		// Enabling restarts from time 0, so a pooled object replays each time it is activated.
		m_Time = 0.0f;
		Direction();
	}
	
	// Update
	void Update() {
		m_Time += TimeService.deltaTime;
		Direction();
	}
	
	// Direction
	void Direction() {
		// Euler angles are lerped per axis. From 350 to 10 therefore turns through 180 rather than
		// the short 20 degrees.
		transform.localEulerAngles = Vector3.Lerp( m_From, m_To, m_Curve.Evaluate(m_Time) );
	}
	
	// - Method
	public void Play() {
		m_Time = 0.0f;
		Direction();
	}
	
	public void Play( float amount ) {
		// This jumps to a fraction of the last key's time, which needs at least one key. A last
		// key at 2s with amount 0.25 gives 0.5s.
		m_Time = m_Curve.keys[ m_Curve.length - 1 ].time * MathHelper.Clamp01( amount );
		Direction();
	}
}
