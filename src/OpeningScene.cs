/*
 * Plays the opening page by page: each frame a step machine activates a page, takes its entries
 * one at a time (animation, text or timed stop), waits on each, then moves to the next page once
 * the page's end animation finishes. Skip, or the end of the last page, leads to Myroom, or to the
 * tutorial game when the tutorial stage is below 1.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game Main/Opening Scene/Opening Scene")]
public class OpeningScene : BaseBehaviour
{
	const string SceneID = "Opening";

	StateMachine m_State;
	int m_Idx;
	bool m_IsWait;
	float m_Stop;
	bool m_Push;
	[SerializeField]
	ClippingMask m_Mask;
	[SerializeField]
	LabelText2D m_Text;
	[SerializeField]
	OpeningPage[] m_Page;

	protected override void OnStart()
	{
		UIController.Hide();

		if (!GlobalInstance.user.opening)
		{
			GlobalInstance.user.opening = true;
			SaveService.Save(SaveType.Profile);
		}

		m_Mask.Apply();
		m_Text.text = string.Empty;
		for (int i = 0; i < m_Page.Length; i++)
			m_Page[i].Ready();

		m_State = new StateMachine();
		m_Idx = 0;
	}

	protected override void OnUpdate()
	{
		if (m_State.step == 0)
		{
			if (m_Idx < m_Page.Length)
			{
				m_State.step = 1;
				m_Page[m_Idx].gameObject.SetActive(true);
				m_Page[m_Idx].Play();
				// The following page is activated too, while this one plays.
				if (m_Idx + 1 < m_Page.Length)
					m_Page[m_Idx + 1].gameObject.SetActive(true);
			}
			else
			{
				m_State.step = 10000;
			}
		}

		if (m_State.step == 1)
		{
			var page = m_Page[m_Idx];
			if (page.Next())
			{
				var sequence = page.current;
				if (sequence.isAnime)
				{
					page.anime.PlayFrom(sequence.asAnime);
					m_IsWait = sequence.isWait;
					m_State.step = 3;
					m_State.timer = 0.0f;
				}
				else
				if (sequence.isText)
				{
					m_Text.director.Play(sequence.asText);
					m_IsWait = sequence.isWait;
					m_State.step = 4;
					m_State.timer = 0.0f;
				}
				else
				if (sequence.isStop)
				{
					m_Stop = sequence.asStop;
					m_State.step = 5;
					m_State.timer = 0.0f;
				}
			}
			else
			{
				m_State.step = 2;
			}
		}
		
		if (m_State.step == 2)
		{
			if (m_Page[m_Idx].Wait())
				return;

			m_Idx++;
			m_State.step = 0;
			m_State.timer = 0.0f;
		}

		if (m_State.step == 3)
		{
			if (m_IsWait && m_Page[m_Idx].Wait())
				return;

			m_State.step = 1;
		}

		if (m_State.step == 4)
		{
			// 標準の文字送り速さからすると実質的に無敵時間
			m_State.timer += TimeService.deltaTime;
			// A tap counts only after 0.5 seconds: the first completes the text, and the next
			// moves on. m_Push is cleared every frame of this step, so earlier taps are dropped.
			if (m_State.timer >= 0.5f && m_Push)
			{
				var director = m_Text.director;
				if (!director.finish)
					director.finish = true;
				else
					m_State.step = 1;
			}
			m_Push = false;
		}

		if (m_State.step == 5)
		{
			// Holds until the page's play time reaches the stop value.
			if (m_Stop > m_Page[m_Idx].Time())
				return;

			m_State.step = 1;
		}

		if (m_State.step == 10000)
		{
			// Step -1 keeps the transition from being requested again.
			m_State.step = -1;

			TransisionController.Show(
				delegate()
				{
					if (GlobalInstance.user.tutorial >= 1)
						MyroomScene.Change();
					else
						GameScene.ChangeTutorial();
					TransisionController.Hide();
				}
			);
		}
	}

	void OnClickNext(GameObject item)
	{
		m_Push = true;
	}

	void OnClickSkip(GameObject item)
	{
		m_State.step = 10000;
	}

	public static bool IsActive() { return SceneService.activate == SceneID; }

	public static void Change()
	{
		SceneService.Reset(SceneID);
	}
}
