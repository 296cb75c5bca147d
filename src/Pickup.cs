/*
 * Eases the object toward a transform set by moveTo, and on every frame where the player color is
 * 3 and x is below 4.5 calls shootLazor on itself.
 */
using Parse;
using UnityEngine;
public class Pickup : MonoBehaviour
{
    public int id;
    public int points = 10;
    Transform target;
    Transform _transform;
    bool moving;
    void Awake()
    {
        _transform = transform;
    }
    void Update()
    {
        if (moving)
        {
            // Each frame closes deltaTime*10 of the remaining gap, so motion slows near the
            // target.
            _transform.position = Vector3.Lerp(_transform.position, target.position, Time.deltaTime * 10);
        }
        if (PlayerController.instance.color == 3 && (_transform.position.x < 4.5f))
        {
            PlayerController.instance.shootLazor(this);
        }
    }
    public void moveTo(Transform t)
    {
        moving = true;
        target = t;
    }
}
