using UnityEngine;

public static class ExtensionsAnimator {
	
	// loop = false 
	// normalizedtime = 0.0f ~ 1.0f
	//  normalizedTime 값이 1이면 마지막 프레임이다.
	//  !!! -> loop = false 이면서 normalizedTime이 1이라면, 3f ~ 5f 프레임에서 머문다는 의미.
	// 해당 상태(상태명)인지 확인
	public static bool IsStatement(this Animator anim, string stateName) {
		// Only layer 0 is checked throughout these helpers.
		return anim.GetCurrentAnimatorStateInfo(0).IsName(stateName);
	}

	// 재생이 가능한 상태인지 확인 => 현재 상태가 상태명과 일치하는가 && ( 루프 || 재생중(0f <= normalizedtime <= 1) )
	public static bool IsPlaying(this Animator anim, string stateName) {
		AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
		if( info.IsName ( stateName ) ) {
			// loop인지 확인한다.(상태가 설정(설정된 클립)이 무한 루프인지 체크한다.)
			bool isloop = info.loop;
			// A non-looping state still counts as looping if any current clip has WrapMode.Loop.
			if( isloop == false ) {
				AnimatorClipInfo[]	clips = anim.GetCurrentAnimatorClipInfo(0);
				foreach( AnimatorClipInfo clip in clips ) {
					if( clip.clip.wrapMode == WrapMode.Loop ) {
						isloop = true;
						break;
					}
				}
			}
			if( isloop ) return true;
			// A non-looping state counts as playing only while normalizedTime is between 0 and 1.
			return ( 0f <= info.normalizedTime && info.normalizedTime <= 1f );
		}
		return false;
	}

	// 재생량 반환
	public static float GetPlayAmount(this Animator anim) {
		// Looping states exceed 1 every cycle, so after the first pass this stays at 1.
		return Mathf.Clamp01( anim.GetCurrentAnimatorStateInfo(0).normalizedTime );
	}
	
	// 특정 상태의 재생량 반환
	public static float GetPlayAmount(this Animator anim, string stateName) {
		AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
		if( info.IsName ( stateName ) ) {
			return Mathf.Clamp01( info.normalizedTime );
		}
		return 0.0f;
	}
	
	// 재생 시간 반환.
	public static float GetPlayElapsed(this Animator anim) {
		// 반환은 본도 클립 시간으로 한다.
		AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
		// normalizedTime counts loops, so this keeps growing: a 2s clip at 2.5 gives 5s.
		return info.length * info.normalizedTime;
	}

	// 특정 상태의 재생 시간 반환.
	public static float GetPlayElapsed(this Animator anim, string stateName) {
		AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
		if( info.IsName ( stateName ) ) {
			return info.length * info.normalizedTime;
		}
		return 0.0f;
	}

	// 재생 갱신
	public static void Refresh(this Animator anim) {

		// 강제 업데이터 시키기
		// - Animator의 시간 조작으로 재생량 보정 참고 :
		//   http://answers.unity3d.com/questions/163227/animationgetnormalizedtime-issue.html
		// - Play함수를 건드리기 때문에 약간의 퍼포먼스 저하를 발생시킬 수 있다.
		anim.Update( 0.001f );
	}
	
	// -------------------------------------
	// Play
	// -------------------------------------
	// 해당 상태로 재생을 돌입한다.
	public static void PlayTo(this Animator anim, string stateName) {
		// This does nothing when already in that state, so the current playback is not restarted.
		if( anim.IsStatement(stateName) == false ) {
			// This starts at the beginning. PlayFrom does nothing on a null or inactive animator
			// and steps it once so the new state takes effect now.
			anim.PlayFrom ( stateName, 0f );
		}
    }

	// normal값을 기준으로 해당 상태로 재생을 돌입한다.
	public static void PlayFrom(this Animator anim, string stateName, float normalizedTime = 0f ) {

		// Gets Animator
		if( anim != null && anim.gameObject.activeInHierarchy ) {

			// Play!!!
			anim.Play( stateName, -1, normalizedTime );

			// Play
			anim.Update( ( Time.deltaTime > 0f )? Time.deltaTime : 0.001f );
		}
	}
}
