/*
 * A Unity component whose Start and Update methods are empty.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Sample and Sandbox/TweenGroup")]
public class TweenGroup : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
