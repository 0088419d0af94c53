using UnityEngine;

/// <summary>
/// ランク要素.
/// </summary>
[AddComponentMenu("Scripts/GameMain/MyroomRanker")]
public class MyroomRanker : MonoBehaviour
{
	/// <summary>
	/// フレームボタン.
	/// </summary>
	[SerializeField]
	private ButtonSprite2D m_Frame;

	/// <summary>
	/// 自分の枠情報.
	/// </summary>
	[SerializeField]
	private GameObject m_MyFrame;

	/// <summary>
	/// 背景.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_Background;

	/// <summary>
	/// 薔薇.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_Rose;

	/// <summary>
	/// キャラクター.
	/// </summary>
	[SerializeField]
	private SpriteRenderer m_Chara;

	/// <summary>
	/// ユーザ名.
	/// </summary>
	[SerializeField]
	private LabelText2D m_UserName;

	/// <summary>
	/// ユーザスコア.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_UserScore;

	/// <summary>
	/// ユーザ順位.
	/// </summary>
	[SerializeField]
	private NumberSprite2D m_UserRanking;

	/// <summary>
	/// 背景色.
	/// </summary>
	[SerializeField]
	private Color[] m_BgColors;

	/// <summary>
	/// 薔薇の色.
	/// </summary>
	[SerializeField]
	private Color[] m_RoseColors;

	/// <summary>
	/// 使用中のキャラ.
	/// </summary>
	private int _princess;

	/// <summary>
	/// 識別IDを操作する.
	/// </summary>
	public int identity { get; set; }
	
	/// <summary>
	/// 自分の枠操作する.
	/// </summary>
	public bool myframe { set { if (m_MyFrame != null) m_MyFrame.SetActive(value); } }

	/// <summary>
	/// テーマを操作する.
	/// </summary>
	public int theme { set { m_Background.color = m_BgColors[value]; m_Rose.color = m_RoseColors[value]; } }

	/// <summary>
	/// 使用中のキャラを操作する.
	/// </summary>
	public int princess { get { return _princess; } set { _princess = value; m_Chara.sprite = AssetBundleService.Utility.PriformFaceIcon(value); } }

	/// <summary>
	/// ユーザ名を操作する.
	/// </summary>
	public string username { set { m_UserName.text = value; } }
	
	/// <summary>
	/// ユーザスコアを操作する.
	/// </summary>
	public int userscore { set { m_UserScore.value = value; } }

	/// <summary>
	/// ユーザ順位を操作する.
	/// </summary>
	public int userrank { set { m_UserRanking.value = value; } }
}
