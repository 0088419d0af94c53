/*
 * Fires one AnimationEvent by polling an Animator instead of relying on clip events. SetEvent
 * registers the animator, state name and event. Update clears the fired flag whenever IsStatement
 * reports the state inactive. LateUpdate sends the event's function name once elapsed time crosses
 * the event time in the playing direction, then removes this component if once is set.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Sample and Sandbox/EventBehaviour")]
public class EventBehaviour : MonoBehaviour {

	[SerializeField]
	[Disable]
	string m_Symbol;
	[SerializeField]
	[Disable]
	bool m_Once;

	public string symbol{
		get{ return m_Symbol;}
		set{ m_Symbol = value;}
	}
	public bool once{
		get{ return m_Once;}
		set{ m_Once = value;}
	}

	class internalAnimationEvent{
		public Animator animator;
		public string stateName;
		public AnimationEvent animationEvent;

		public bool fired;
		public float time;
	};
	internalAnimationEvent	animEvent = null;

	/// <summary>
	/// Clearing fired lets the event fire again after the component is re-enabled.
	/// </summary>
	void OnDisable(){
		if (animEvent != null)
			animEvent.fired = false;
	}

	void Update(){
		if (animEvent != null){
			if(animEvent.animator.IsStatement(animEvent.stateName))
				animEvent.time = animEvent.animator.GetPlayElapsed(animEvent.stateName);
			else
			{
				// Resetting here lets the event fire again on the next entry into the state.
				animEvent.fired = false;
				animEvent.time = 0;
			}
		}
	}

	void LateUpdate(){
		if (animEvent != null && !animEvent.fired && animEvent.animator.IsStatement(animEvent.stateName))
		{
			float time = animEvent.animator.GetPlayElapsed(animEvent.stateName);
			// With speed 0.5 and event time 0.5, an elapsed time of 0.6 fires; with negative speed
			// it fires once elapsed drops to 0.5 or less; speed 0 never fires.
			if ((animEvent.animator.speed > 0 && animEvent.animationEvent.time <= time)
				|| (animEvent.animator.speed < 0 && animEvent.animationEvent.time >= time))
			{
				gameObject.SendMessage(animEvent.animationEvent.functionName);
				animEvent.fired = true;

				if (once)
					Destroy(this);
			}
		}
	}

	public void SetEvent(Animator animator, string stateName,  AnimationEvent animationEvent)
	{
		// Each call replaces any earlier registration, so only one event is tracked.
		animEvent = new internalAnimationEvent();
		animEvent.animator = animator;
		animEvent.stateName = stateName;
		animEvent.animationEvent = animationEvent;
		animEvent.fired = false;
		animEvent.time = 0;
		if(animEvent.animator.IsStatement(animEvent.stateName))
			animEvent.time = animEvent.animator.GetPlayElapsed(animEvent.stateName);
	}
}
