/*
 * Destroys its GameObject delay seconds after Start; Update is empty.
 */
using UnityEngine;

public class DelayedObjectDestruction : MonoBehaviour 
{
	public float delay;

	void Start () 
	{
		Destroy(gameObject, delay);
	}
	
	void Update () 
	{
	
	}
}
