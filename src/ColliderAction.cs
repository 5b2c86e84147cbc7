/*
 * Changes physic materials and collision-ignore pairs for the instigator's collider and a list of
 * colliders when triggered. For each, modifyPhysicMaterial replaces the material, and
 * modifyIgnoreOtherColliders calls Physics.IgnoreCollision with each of otherColliders using
 * ignoreState, so false restores collisions.
 */
using UnityEngine;
using System.Collections.Generic;

public class ColliderAction : Action
{
    public List<Collider> affectedColliders = new List<Collider>();
    public bool includeInstigator = false;
    public bool modifyPhysicMaterial = false;
    public PhysicMaterial physicMaterial = null;
    public bool modifyIgnoreOtherColliders = false;
    public bool ignoreState = true;
    public List<Collider> otherColliders = new List<Collider>();

    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);
        // The instigator group needs a Collider on the instigator object itself; GetComponent does
        // not look at its children.
        if (includeInstigator && instigator != null && instigator.GetComponent<Collider>() != null)
        {   
            if (modifyPhysicMaterial) 
            { 
                instigator.GetComponent<Collider>().material = physicMaterial;
            }

            // Pairs are only set when both objects are active in the hierarchy; inactive ones are
            // skipped.
            if (modifyIgnoreOtherColliders && instigator.activeInHierarchy)
            {
                foreach (Collider otherCollider in otherColliders)
                {
                    if (otherCollider.gameObject.activeInHierarchy == true)
                        Physics.IgnoreCollision(instigator.GetComponent<Collider>(), otherCollider, ignoreState);
                }
            }
        }

        foreach (Collider affectedCollider in affectedColliders)
        {
            if (modifyPhysicMaterial)
            {
                affectedCollider.material = physicMaterial;
            }

            if (modifyIgnoreOtherColliders && affectedCollider.gameObject.activeInHierarchy)
            {
                foreach (Collider otherCollider in otherColliders)
                {
                    if (otherCollider.gameObject.activeInHierarchy == true)
                        Physics.IgnoreCollision(affectedCollider, otherCollider, ignoreState);
                }
            }
        }

    }// end TakeAction

}
