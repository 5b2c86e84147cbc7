/*
 * Disables its collider at Start and turns it back on after delay seconds.
 */
using UnityEngine;
using System.Collections;

public class DelayedColliderActivation : MonoBehaviour 
{
	public float delay;

	Collider coll;

	void Start () 
	{
		coll = GetComponent<Collider>();
		coll.enabled = false;
		StartCoroutine(Waiter());
	}

	IEnumerator Waiter()
	{
		yield return new WaitForSeconds(delay);
		coll.enabled = true;
	}
}
