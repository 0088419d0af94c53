/*
 * Copies the hit object, distance, surface normal and contact point from a 3D or 2D physics
 * raycast into one shape, so callers can handle both alike.
 */
using UnityEngine;
using UnityEngine.UI;

public class PickupHit
{

    public GameObject collide;
    public float distance;
    public Vector3 normal;
    public Vector3 point;

    public PickupHit(RaycastHit hit)
    {
        collide = hit.collider.gameObject;
        distance = hit.distance;
        normal = hit.normal;
        point = hit.point;

    }

    public PickupHit(RaycastHit2D hit)
    {
        collide = hit.collider.gameObject;
        distance = hit.distance;
        // The 2D normal and point are Vector2 values, which Unity's implicit conversion widens to
        // Vector3 with z set to zero.
        normal = hit.normal;
        point = hit.point;

    }
}
