/*
 * Pulls the camera toward the target's height after every frame's movement, holding x at offset.x
 * and z near -10.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform target;
    public Vector3 offset;
    float smoothSpeed = .725f;

    void LateUpdate()
    {
        if (target)
        {
            Vector3 desiredPosition = new Vector3(0, target.position.y, -10) + offset;
            // Each frame covers 72.5% of the remaining gap: 10 units behind, the camera moves
            // 7.25.
            Vector3 position = Vector3.Lerp(new Vector3(transform.position.x, transform.position.y, -10), desiredPosition, smoothSpeed);
            transform.position = position;
        }
    }
}
