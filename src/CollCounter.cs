/*
 * Tracks what this physics object is touching: solid colliders use the collision callbacks, and
 * trigger colliders use the trigger callbacks but skip layer pairs set to ignore each other. Each
 * enter calls AddContact and each exit calls RemoveContact, which keep cc, contactObjs and the
 * contacts time map in step and raise OnContactEvent.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollCounter : PhysicsActor {

	public event ContactEventDel OnContactEvent;

	protected bool isTrigger;
    /// <summary>
    /// Unsigned; RemoveContact decrements only when the object is in contactObjs, so an exit after
    /// Clear leaves it at zero instead of wrapping.
    /// </summary>
    protected uint cc = 0;
	protected List<GameObject> contactObjs = new List<GameObject>();

    public Dictionary<GameObject, float> contacts = new Dictionary<GameObject, float>();
    public Dictionary<GameObject, ContactPoint> contactPts = new Dictionary<GameObject, ContactPoint>();



	public override void OnStart(){
		base.OnStart();
		contactObjs = new List<GameObject>();
		isTrigger = collider.isTrigger;
        cc = 0;
	}


	protected override void OnCollisionEnter(Collision col){
		if (!collider.isTrigger){
			// Earlier entries are dropped first, so if no contact point below belongs to the other
			// object, no stale point or time stays for it.
			if (contacts.ContainsKey(col.gameObject)){
				contacts.Remove(col.gameObject);
			}

			if (contactPts.ContainsKey(col.gameObject)){
				contactPts.Remove(col.gameObject);
			}

			foreach (ContactPoint cp in col.contacts){
				// Only the first contact point on the other object adds a contact, so one collision
				// raises cc by one, matching the one removed on exit.
				if (cp.otherCollider.gameObject == col.gameObject){
					contactPts[col.gameObject] = cp;
					AddContact(col.gameObject, cp.point, cp.normal, col.relativeVelocity);
					break;
				}
			}
		}
    }

    protected override void OnCollisionExit(Collision col)
    {
        if (!collider.isTrigger)
        {
            RemoveContact(col.gameObject);
			contactPts.Remove(col.gameObject);
        }
	}

	protected override void OnTriggerEnter(Collider col){
		if (collider.isTrigger && !Physics.GetIgnoreLayerCollision(col.gameObject.layer, gameObject.layer)){
			AddContact(col.gameObject);
		}
	}

	protected override void OnTriggerExit(Collider col){
		if (collider.isTrigger && !Physics.GetIgnoreLayerCollision(col.gameObject.layer, gameObject.layer)){
			RemoveContact(col.gameObject);
		}
	}

	public uint GetContactCount(){
		return cc;
	}

	public void Clear(){
		cc = 0;
		contacts.Clear();
		contactPts.Clear();
		contactObjs.Clear();
	}

	public void AddContact(GameObject go){
        // contacts keeps one entry per object with the time of its last add, but contactObjs grows
        // on every call, so cc counts additions, not distinct objects.
        contacts[go] = Time.time;
		contactObjs.Add(go);
        cc++;

		if (OnContactEvent != null){
			OnContactEvent(ContactEventType.add, go, Vector3.zero, Vector3.zero);
		}
	}

	public void AddContact(GameObject go, Vector3 point, Vector3 normal, Vector3 relativeVel){
        contacts[go] = Time.time;
		contactObjs.Add(go);
        cc++;

		if (OnContactEvent != null){
			OnContactEvent(ContactEventType.add, go, point, normal);
		}
	}

    public void RemoveContact(GameObject go)
    {
		// Removes one occurrence from contactObjs but the whole contacts entry, so an object added
		// twice stays listed after one exit.
		if (contactObjs.Contains(go)) {

	        contacts.Remove(go);
			contactObjs.Remove(go);
	        cc--;

            if ( OnContactEvent != null )
            {
				OnContactEvent(ContactEventType.remove, go, Vector3.zero, Vector3.zero);
            }

		}
    }

	public int GetNumContactsByType<T>() where T : Actor
    {
        int num = 0;
		T tScript;
		foreach (GameObject contactGo in contacts.Keys)
		{
			tScript = contactGo.GetComponent<T>();
			if (tScript != null) num++;
		}
        return num;
    }

	public T[] GetContactsByType<T>() where T : Actor 
    {
		// Counts first to size the array exactly, then fills it in the same key order. Each object
		// appears once because the keys are unique, so three touching objects with two carrying a
		// T give length 2.
		T[] theContacts = new T[GetNumContactsByType<T>()];
		T tScript;
		int current = 0;
		foreach (GameObject contactGo in contacts.Keys){
			tScript = contactGo.GetComponent<T>();
			if (tScript != null){
				theContacts[current] = tScript;
				current++;
			}
		}
        return theContacts;
    }
}
