/*
 * Shows the crown header and up to three tiara slots for the current difficulty and key color.
 * Ready reads the key color and difficulty from GameScene and the tiara bit mask from the scene
 * argument. It then hides every slot and effect and shows the tiaras already earned, dimmed. Gain
 * plays the particle effect and shows a newly earned tiara at full brightness. Ready must run
 * before Gain, since it sets the stage, tint and effect color that Index, Show and Emit use.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Game Main/Game Scene/Puzzle Crown")]
public class PuzzleCrown : MonoBehaviour
{
	// Member

	private int					m_Stage;

	private int					m_TiaColor;

	private Color				m_EffColor;

	// Inspector

	[SerializeField]
	SpriteRenderer				m_Image;

	[SerializeField]
	Sprite[]					m_Header;

	[SerializeField]
	SpriteRenderer[]			m_Tiara;

	[SerializeField]
	ParticleSystem[]			m_Effect;

	[SerializeField]
	Color[]						m_EffectColor;

	// Implementation

	int Index(int tiara)
	{
		// Maps a tiara number to a slot for the stage. Stage 0 always uses slot 0. Stage 1 maps 0
		// to 1 and 1 to 2. Stage 2 maps 0 to 1, 1 to 0 and 2 to 2. Any other pair falls back to
		// slot 0.
		if (m_Stage == 0)
		{
			return 0;
		}
		if (m_Stage == 1)
		{
			if (tiara == 0)
			{
				return 1;
			}
			if (tiara == 1)
			{
				return 2;
			}
		}
		else if (m_Stage == 2)
		{
			if (tiara == 0)
			{
				return 1;
			}
			if (tiara == 1)
			{
				return 0;
			}
			if (tiara == 2)
			{
				return 2;
			}
		}
		return 0;
	}

	void Show(int tiara, bool already)
	{
		var index = Index(tiara);
		m_Tiara[index].gameObject.SetActive(true);
		// A color value outside 0 to 3 leaves the slot's current sprite unchanged.
		if (m_TiaColor == 0)
		{
			m_Tiara[index].sprite = ContentService.drops["crown_red"];
		}
		if (m_TiaColor == 1)
		{
			m_Tiara[index].sprite = ContentService.drops["crown_blue"];
		}
		if (m_TiaColor == 2)
		{
			m_Tiara[index].sprite = ContentService.drops["crown_green"];
		}
		if (m_TiaColor == 3)
		{
			m_Tiara[index].sprite = ContentService.drops["crown_yellow"];
		}
		var director = m_Tiara[index].GetComponent<ScaleDirector>();
		// Already-earned tiaras get a grey 0.75 tint and a director played with 1.0f. New ones are
		// white and use the default Play.
		if (already == true)
		{
			m_Tiara[index].color = new Color(0.75f, 0.75f, 0.75f);
			director.Play(1.0f);
		}
		else
		{
			m_Tiara[index].color = Color.white;
			director.Play();
		}
	}

	void Emit(int tiara)
	{
		var index = Index(tiara);
		m_Effect[index].gameObject.SetActive(true);
		var main = m_Effect[index].main;
		main.startColor = new ParticleSystem.MinMaxGradient(m_EffColor);
		m_Effect[index].Play();
	}

	// Operation

	public void Ready()
	{
		uint tiara = 0;

		var keycolor = SingletonBehaviour<GameScene>.instance.keycolor;
		var difficulty = SingletonBehaviour<GameScene>.instance.difficulty;

		var argument = SceneService.argument["Game"] as GameScene.Argument;
		if (argument != null)
		{
			tiara = argument.tiara;
		}

		m_Stage = difficulty;
		m_TiaColor = keycolor;
		// Key color indexes m_EffectColor and difficulty indexes m_Header, so those arrays need
		// entries for colors 0 to 3 and difficulties 0 to 2.
		m_EffColor = m_EffectColor[keycolor];
		m_Image.sprite = m_Header[difficulty];
		m_Effect.SafeIterate((i, it) => it.gameObject.SetActive(false));
		m_Tiara.SafeIterate((i, it) => it.gameObject.SetActive(false));
		// For example, tiara 5 (bits 0x1 and 0x4) shows tiaras 0 and 2 dimmed.
		if ((tiara & 0x1) != 0)
		{
			Show(0, true);
		}
		if ((tiara & 0x2) != 0)
		{
			Show(1, true);
		}
		if ((tiara & 0x4) != 0)
		{
			Show(2, true);
		}
	}

	public void Gain(int tiara)
	{
		Emit(tiara);
		Show(tiara, false);
	}
}
