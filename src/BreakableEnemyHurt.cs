/*
 * Passes a breakable object's hit to the enemy assigned in hurtEnemy, handing its breakable-hit
 * handler the impact velocity and damage.
 */
using UnityEngine;
using I2.Loc;

public class BreakableEnemyHurt : MonoBehaviour {


	public GameObject hurtEnemy;

	void Start () {
	
	}
	
	void Update () {
	
	}

	void OnTriggerEnter(Collider collided){
		if(collided.tag == "BreakableHurt"){
		}
	}

	public void hurtTheEnemy(Vector3 velocity, int damage){
		Debug.Log (hurtEnemy);
		Enemy enemy = hurtEnemy.GetComponent<Enemy> ();
		enemy.TakeHitBreakable(velocity, damage);
	}
}
