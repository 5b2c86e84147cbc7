/*
 * Spins the object about its local z axis by speed degrees per second, once per LateUpdate.
 */
using UnityEngine;

public class RotationOvertime : MonoBehaviour 
{
    public Rigidbody _rigid;
    public float speed;

    void LateUpdate()
    {
        transform.Rotate(new Vector3(0, 0, speed * Time.deltaTime));
    }
}
