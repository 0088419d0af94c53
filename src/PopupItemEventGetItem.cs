using UnityEngine;

/// <summary>
/// イベント宝箱獲得用アイテム.
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sub Scene/Popup Item EventGet Item")]
public class PopupItemEventGetItem : MonoBehaviour
{
	/// <summary>
	/// 宝箱アニメーション.
	/// </summary>
	[SerializeField]
	private Animator m_Anime;

	/// <summary>
	/// 識別番号.
	/// </summary>
	public int identity { get; set; }

	/// <summary>
	/// ポイント.
	/// </summary>
	public int point { get; set; }

	/// <summary>
	/// プレゼントID.
	/// </summary>
	public int present { get; set; }

	/// <summary>
	/// プレゼント個数.
	/// </summary>
	public int presentcount { get; set; }

	/// <summary>
	/// 開封済み.
	/// </summary>
	public bool opened { get; set; }

	/// <summary>
	/// 初期化.
	/// </summary>
	public void Ready(int present, int presentcount, int point, int gaugenow, int gaugemax)
	{
		// The chest is placed along the gauge by its share of the max. For example, point 50 of
		// max 100 gives r 0.5 and x = -313 + 0.5 * 593 = -16.5.
		float r = MathHelper.Amount01(point, 0, gaugemax);
		float x = MathHelper.Lerp(r, -313, 280);

		this.present = present;
		this.presentcount = presentcount;
		this.point = point;

		ExtensionsTransform.localPositionSetX(this.transform, x);
		// Chests at or below the current points start already open.
		if (point <= gaugenow)
		{
			this.Open(true);
		}
		else
		{
			this.Close();
		}
	}

	/// <summary>
	/// 開封.
	/// </summary>
	public void Open(bool already = false)
	{
		// With already set, the open clip starts at its end, so the chest appears open without
		// replaying the animation.
		ExtensionsAnimator.PlayFrom(m_Anime, "jewelbox_open", already ? 1f : 0f);
		m_Anime.enabled = true;
		this.opened = true;
	}

	/// <summary>
	/// 閉じる.
	/// </summary>
	public void Close()
	{
		// The clip is rewound and the Animator is stopped, which holds the closed first frame.
		ExtensionsAnimator.PlayFrom(m_Anime, "jewelbox_open", 0f);
		m_Anime.enabled = false;
		this.opened = false;
	}
}
