using UnityEngine;

/// <summary>
/// ハイスコア表示ポップアップ.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item HighScore")]
public class PopupItemHighScore : PopupItem
{
	/// <summary>
	/// ハイスコア.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_HighScore;

	/// <summary>
	/// ハイスコア.
	/// </summary>
	public int score
	{
		// The score is write-only and goes straight to the number sprite.
		set
		{
			m_HighScore.value = value;
		}
	}
}
