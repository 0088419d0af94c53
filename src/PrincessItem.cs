using UnityEngine;

/// <summary>
/// The princess shown in the Chara scene (its model is placed under CharaScene's princess root).
/// </summary>
[AddComponentMenu("Scripts/GameMain/PrincessItem")]
public class PrincessItem : MonoBehaviour
{
}
