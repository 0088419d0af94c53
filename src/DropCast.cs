/*
 * Copies a DropBehaviour's unique, identity and option numbers and its world position into a plain
 * object. Only gear drops get a rotation, the negated gearspin of their hex; other drops and the
 * parameterless constructor keep 0.
 */
using UnityEngine;

/// <summary>
/// ドロップキャストクラス
/// </summary>
public class DropCast {
    public int unique;
    public int identity;
    public int option;
    public Vector3 position;
    public float rotate;

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DropCast() {
        unique = 0;
        identity = 0;
        option = 0;
        position = Vector3.zero;
        rotate = 0.0f;
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DropCast(DropBehaviour drop) {
        unique = drop.unique;
        identity = drop.identity;
        option = drop.option;
        position = drop.transform.position;
        rotate = 0f;
        if(drop.identity == (int)DropBehaviour.Identity.Gear) {
            rotate = -(drop.hex.gearspin);
        }
    }
}
