/*
 * Holds one gacha prize panel. SetIdentity records kind, id and count, shows the item image looked
 * up by id and shows the count as a number, and focus shows the mask only while the panel is
 * unfocused.
 */
using UnityEngine;

/// <summary>
/// ガチャアイテムパネルクラス
/// </summary>
[AddComponentMenu("Scripts/Game Main/Gacha Scene/Gacha Item Panel")]
public class GachaItemPanel : MonoBehaviour {
    /// <summary>
    /// 数値１コンポーネント
    /// </summary>
    [SerializeField]
    NumberSprite2D m_Count;
    /// <summary>
    /// アイテム画像コンポーネント
    /// </summary>
    [SerializeField]
    SpriteRenderer m_Prize;
    /// <summary>
    /// マスク画像コンポーネント
    /// </summary>
    [SerializeField]
    SpriteRenderer m_Mask;

    bool _focus = false;
    /// <summary>
    /// フォーカス
    /// </summary>
    public bool focus {
        get { return _focus; }
        set {
            _focus = value;
            m_Mask.gameObject.SetActive(!value);
        }
    }
    /// <summary>
    /// GachaScene.LotGacha reads kind, id and count back to find the panel that matches the
    /// server's drawn prize.
    /// </summary>
    public int kind {
        get; private set;
    }
    public int id {
        get; private set;
    }
    public int count {
        get; private set;
    }

    /// <summary>
    /// 情報セット
    /// </summary>
    public void SetIdentity(int kind, int id, int count) {
        this.kind = kind;
        this.id = id;
        this.count = count;
        m_Prize.sprite = ContentService.Utility.ItemImage(id);
        m_Count.value = count;
    }
}
