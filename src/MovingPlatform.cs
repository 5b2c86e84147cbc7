using UnityEngine;

/// <summary>
/// Moves along a sine wave around its start position, so it swings by amplitdue in both directions.
/// </summary>
public class MovingPlatform : MonoBehaviour {

    Vector3 initialPosition;
    public float amplitdue = 5;        
    public float speed = 5;
    public Vector3 direction = Vector3.right;
	
    void Start()
    {
        initialPosition = transform.position;
    }



    // FixedUpdate is called once per physics frame
    void FixedUpdate()
    {
        // direction is taken as world space and applied directly to the world position.
        transform.position = initialPosition + amplitdue * direction * Mathf.Sin(speed * Time.time);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Parenting the colliding object makes it ride the platform.
        collision.transform.parent = transform;
    }

    void OnCollisionExit(Collision collision)
    {
        collision.transform.parent = null;
    }
}
