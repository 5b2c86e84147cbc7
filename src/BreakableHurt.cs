/*
 * Trigger on a breakable object that damages an enemy it touches, but only when the object is
 * moving fast enough.
 */
using UnityEngine;
using I2.Loc;
 
public class BreakableHurt : MonoBehaviour {

	public int damage;
	public GameObject breakableObject;

	void OnTriggerEnter(Collider collided){
		if (collided.tag == "Character") {
			Enemy enemy = collided.gameObject.GetComponent<Enemy> ();
			if(enemy != null){
				BoxCollider rd = GetComponent<BoxCollider>();
				Vector3 velocity = breakableObject.GetComponent<Rigidbody> ().velocity;
				if (rd) {
					if (velocity.x != 0 || velocity.y != 0) {
						// Needs a speed of at least 8. The box collider is destroyed first, so the
						// rd check fails afterwards and this piece can hurt an enemy only once.
						if (velocity.magnitude >= 8) {
							Destroy (rd);			
							Debug.Log ("Hurt");						
								enemy.TakeHitBreakable(velocity, damage);
						}
					}
				}
			}
		}

	}
}
