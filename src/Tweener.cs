using UnityEngine;

[AddComponentMenu("Scripts/Sample and Sandbox/Tweener")]
public class Tweener : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
