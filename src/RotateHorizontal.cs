/*
 * Spins the object about its Y axis at horizontalRotationSpeed degrees per second, using the
 * transform cached in Awake.
 */
using UnityEngine;

public class RotateHorizontal : MonoBehaviour
{
    Transform _transform;
    public float horizontalRotationSpeed = 30;
    void Awake()
    {
        _transform = transform;
    }
    void Update()
    {
        _transform.eulerAngles = new Vector3(_transform.eulerAngles.x, _transform.eulerAngles.y + horizontalRotationSpeed*Time.deltaTime, _transform.eulerAngles.z);
    }
}
