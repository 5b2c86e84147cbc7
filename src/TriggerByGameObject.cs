/*
 * Touches when one of the listed GameObjects enters the trigger collider and untouches when it
 * leaves. With repeatTouch on, it touches again every frame while one is inside.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof (BoxCollider))]
public class TriggerByGameObject: Trigger
{
	public List<GameObject> validGameObjects = new List<GameObject>();
	
	public bool repeatTouch;
	
	protected bool actorInVolume;
	
	bool valid;
	
	public override void Update ()
	{
		base.Update();
		if (isActive && repeatTouch)
		{
			// valid is set on enter and cleared on exit, so repeat touching stops once a listed
			// object leaves.
			if (valid)
			{
				Touch();
			}
		}
	}
	
	public virtual void OnTriggerEnter(Collider other)
	{
		if (validGameObjects!=null)
		{
			// Matching is by object identity. The enter path touches without checking isActive;
			// the exit path checks it.
			if (validGameObjects.Contains(other.gameObject))
			{
				Debug.Log("VALID");
				valid = true;
				Touch();
			}
		}
	}
	
	public virtual void OnTriggerExit(Collider other)
	{
		if (validGameObjects!=null)
		{
			if (validGameObjects.Contains(other.gameObject))
			{
				valid = false;
				if(isActive)
				{
					Debug.Log("NotValid");
					UnTouch();
				}
			}
		}
	}
	
	public override void DoReset()
	{
		actorInVolume = false;
		base.DoReset();
	}
	
	public override void OnActiveChange()
	{		
		if (isActive && actorInVolume)
		{
			Touch();
		}
	}	
	
	public override void OnGizmosAll()
	{
		base.OnGizmosAll();
		// Draws the collider bounds as a wire box in the editor.
		Gizmos.DrawWireCube(GetComponent<Collider>().bounds.center,GetComponent<Collider>().bounds.size);
	}

}
