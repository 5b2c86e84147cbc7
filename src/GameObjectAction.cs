/*
 * Applies a set of edits (layer, scale, position, active state) to a list of scene objects, and
 * optionally to the trigger's instigator, when the action fires. OnStart resolves the layer once
 * and logs empty list slots. TakeAction then applies each enabled edit, with activation last.
 * Setting applyMove also starts a per-frame move that Update runs on this action's own transform,
 * not on the listed objects.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameObjectAction : Action {
	public bool 				includeInstigator;
	public bool					alterActiveState;
	public bool					alterLayer;

	public bool					modifyScale;
	public Vector3				scale;
	public bool 				modifyPosition;
	public bool					useLocalPosition;
	public Vector3				position;
	public bool					applyMove;
	public Vector3				moveFrom;
	public Vector3				moveTo;
	public float 				moveTime;
	private float				moveProgress;
	private bool 				startMove;
	

	public List<GameObject>		affectedObjects = new List<GameObject>();

	public bool					activeState = true;
	public string				layerName = "Default";
	protected int				newLayer;

	// Debug
	public bool					showPosGizmo;

	// Use this for initialization
	public override void OnStart ()
	{
		base.OnStart ();

		// The layer index is looked up only here, so a later change to layerName is not seen by
		// TakeAction.
		newLayer 	= LayerMask.NameToLayer(layerName);

		foreach(GameObject go in affectedObjects)
		{
			if(go == null)
			{
				Debug.LogError(ToString() + " has a null affected object");
			}
		}
	}

	void Update()
	{
		if(startMove)
		{
			moveProgress += Time.deltaTime;

			// Each frame lerps from the current position, not from a fixed start. Lerp clamps the
			// ratio at 1, so once moveProgress reaches moveTime the transform sits on moveTo. With
			// moveTime 2, a frame at 1 s moves halfway from wherever the transform is.
			transform.position = Vector3.Lerp(transform.position, moveTo, moveProgress / moveTime);
		}
	}
	
	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);

		Debug.Log(ToString() + " taking action at " + Time.time);

		// The instigator gets the same edits as the listed objects, except for the move.
		if(includeInstigator && instigator != null)
		{
			if(alterLayer)
			{
				instigator.layer	= newLayer;
			}

			if(modifyScale)
			{
				instigator.transform.localScale = scale;
			}

			if(modifyPosition)
			{
				if(useLocalPosition)
				{
					instigator.transform.localPosition	= position;
				}
				else
				{
					instigator.transform.position		= position;
				}
			}

			// Toggle activation
			if(alterActiveState)
			{
				instigator.SetActive(activeState);
			}
		}

		// Update all other affected objects
		foreach(GameObject go in affectedObjects)
		{
			if(go != null)
			{
				// Toggle layer
				if(alterLayer)
				{
					go.layer	= newLayer;
				}

				// Set scale
				if(modifyScale)
				{
					go.transform.localScale	= scale;
				}

				// Set position
				if(modifyPosition)
				{
					if(useLocalPosition)
					{
						go.transform.localPosition	= position;
					}
					else
					{
						go.transform.position		= position;
					}
				}

				// Toggle activation
				if(alterActiveState)
				{
					go.SetActive(activeState);
				}

				if(applyMove)
				{
					// Raised when any non-null listed object is handled with applyMove on; it
					// stays set, so Update keeps driving the move.
					startMove = true;
				}
			}
		}
	}

	public override void OnGizmos()
	{
		base.OnGizmos();
		
		if(showPosGizmo)
		{
			Gizmos.color = Color.red;
			
			// Position to use
			Vector3 pos;
			if(useLocalPosition)
			{
				pos	= transform.localToWorldMatrix.MultiplyPoint3x4(position);
			}
			else
			{
				pos	= position;
			}
			
			Gizmos.DrawWireSphere(pos, 0.2f);
			Gizmos.DrawLine(transform.position, pos);
		}

	}
}
