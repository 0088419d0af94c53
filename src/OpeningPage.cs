/*
 * Drives one page of the opening: its OpeningSequence components are taken one by one through
 * Next, while animation events pause the Animator until enough of them have been taken. When none
 * remain, "end" plays on layer 1, and Wait reports true until it completes.
 */
using UnityEngine;

[AddComponentMenu("Scripts/GameMain/OpeningPage")]
public class OpeningPage : MonoBehaviour
{
	int m_Index;
	OpeningSequence[] m_Sequence;
	OpeningSequence m_Current;
	[SerializeField]
	Animator m_Anime;
	[SerializeField]
	AnimationClip m_Play;
	
	public bool finish { get { return m_Sequence == null || m_Sequence.Length <= m_Index; } }
	public OpeningSequence current { get { return m_Current; } }
	public Animator anime { get { return m_Anime; } }

	/// <summary>
	/// Trigger N pauses the animator while at most N entries have been taken: trigger 3 pauses at
	/// index 3 but not at index 4. Next sets the speed back to 1.
	/// </summary>
	void OnAnimeTrigger1()
	{
		if (m_Index <= 1)
			m_Anime.speed = 0.0f;
	}

	void OnAnimeTrigger2()
	{
		if (m_Index <= 2)
			m_Anime.speed = 0.0f;
	}

	void OnAnimeTrigger3()
	{
		if (m_Index <= 3)
			m_Anime.speed = 0.0f;
	}

	void OnAnimeTrigger4()
	{
		if (m_Index <= 4)
			m_Anime.speed = 0.0f;
	}

	void OnAnimeTrigger5()
	{
		if (m_Index <= 5)
			m_Anime.speed = 0.0f;
	}

	void OnAnimeTrigger6()
	{
		if (m_Index <= 6)
			m_Anime.speed = 0.0f;
	}

	void OnAnimeTrigger7()
	{
		if (m_Index <= 7)
			m_Anime.speed = 0.0f;
	}

	void OnAnimeTrigger8()
	{
		if (m_Index <= 8)
			m_Anime.speed = 0.0f;
	}

	void OnAnimeTrigger9()
	{
		if (m_Index <= 9)
			m_Anime.speed = 0.0f;
	}
	
	public void Ready()
	{
		gameObject.SetActive(false);
		m_Index = 0;
		m_Sequence = GetComponents<OpeningSequence>();
		m_Current = null;
	}

	public void Play()
	{
		m_Anime.PlayFrom(m_Play.name);
		m_Anime.SetLayerWeight(0, 1.0f);
		m_Anime.SetLayerWeight(1, 0.0f);
	}

	public bool Wait()
	{
		var state = m_Anime.GetCurrentAnimatorStateInfo(1);
		float t = state.normalizedTime;
		return t < 1.0f;
	}

	public float Time()
	{
		return m_Anime.GetPlayElapsed();
	}

	public bool Next()
	{
		while (true)
		{
			if (finish)
			{
				m_Current = null;
				m_Anime.speed = 1.0f;
				m_Anime.SetLayerWeight(1, 1.0f);
				m_Anime.Play("end", 1, 0.0f);
				// Advances the animator by a tiny step so the end state takes effect right away.
				m_Anime.Update(0.001f);
				return false;
			}

			m_Current = m_Sequence[m_Index++];
			if (!m_Current.isAnime)
			{
				m_Anime.speed = 1.0f;
				break;
			}
		}
		return true;
	}
}
