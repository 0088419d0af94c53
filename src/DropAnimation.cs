using UnityEngine;

/// <summary>
/// Lists the component under this path in the Unity editor's Add Component menu.
/// </summary>
[AddComponentMenu("Scripts/GameMain/DropAnimation")]
public class DropAnimation : MonoBehaviour {
    /// <summary>
    /// Unity serializes these public fields so they can be assigned in the Inspector; the class
    /// only holds the references and runs no code of its own.
    /// </summary>
    public GameObject lost;		// ロストヒイルドロップ時
    public GameObject pierce;	// ピアシング状態付与時
    public GameObject explode;	// 爆発状態付与時
    public GameObject burn;		// 猛火状態付与時
    public GameObject flash;	// 閃光状態付与時
    public GameObject rock;		// 限界突破時のロック外れ
    public GameObject clowd;	// 浄化雲出現時
    public GameObject bumper;	// バウンドが発生した時に表示
    public GameObject change;	// 属性付与スキル
    public GameObject strom;
    public GameObject down;
    public GameObject fire01;
    public GameObject fire02;
    public GameObject bomb01;
    public GameObject light01;
    public GameObject light02;
    public GameObject maelstromlost;
    public GameObject tiaralost;
}
