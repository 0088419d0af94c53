/*
 * Each touch push clones the object at path Sandbox/debug/sprite and places the clone where
 * PickupService maps the touch point, using the main camera and a distance of 10. If the object is
 * missing, nothing happens.
 */
using UnityEngine;

/// <summary>
/// サンドボックスクラス。
/// </summary>
[AddComponentMenu("Scripts/Game Main/Sandbox")]
public class Sandbox : BaseBehaviour {
    protected override void OnStart() {
    }

    protected override void OnUpdate() {
        if(TouchpadService.state == InputState.Push) {
            GameObject go = GameObject.Find("Sandbox/debug/sprite");
            if(go != null) {
                var clone = GameObject.Instantiate(go);
                clone.transform.position = PickupService.ToWorldFromLCD(Camera.main, TouchpadService.position, 10.0f);
            }
        }
    }
}
