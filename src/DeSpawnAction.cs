/*
 * Despawns tracked actors inside this box when any linked trigger switches off. The trigger
 * collider keeps a list of actors in the zone whose exact type is one of validActorTypes and that
 * implement ISpawnable. When a trigger reports off, each listed actor still active at its spawn
 * point is despawned through that spawn point and the list is emptied. DoReset empties the list
 * and raises OnReset.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[RequireComponent(typeof(BoxCollider))]
public class DeSpawnAction : MonoBehaviour, IResetable 
{
	public List<Trigger> triggers = new List<Trigger>();
	public List<ActorType> validActorTypes = new List<ActorType>();
    /// <summary>
    /// Filled in Start from Actor.actorTypeMap; matching compares the exact runtime type, so
    /// subclasses of a listed type are not accepted.
    /// </summary>
    protected List<Type> validTypes = new List<Type>();

	protected Actor a;
    protected List<Actor> spawnablesInZone = new List<Actor>();

    public event ResetEventDel OnReset;

	public int resetPriority { get { return 0; } }
    
    void Awake()
    {
        foreach(Trigger t in triggers)
        {
            t.OnTriggerTouchChange += TriggerHandler;
        }
        // The BoxCollider is forced to be a trigger so actors pass through and raise enter and
        // exit events.
        GetComponent<Collider>().isTrigger = true;
    } // end Awake

    void Start()
    {
        foreach(ActorType t in validActorTypes)
        {
            validTypes.Add( Actor.actorTypeMap[t] );
        }
    }

    public void DoReset()
    {
        spawnablesInZone.Clear();
        if (OnReset != null) OnReset( );
    }// end DoReset

    void TriggerHandler(Trigger t)
    {
        if (t.state == TriggerState.off)
        {
            foreach (Actor a in spawnablesInZone)
            {
                ISpawnable s = a as ISpawnable;

                if (s.spawnPoint.GetObjectActive(a.gameObject))
                {
                    s.spawnPoint.DeSpawnObject(a.gameObject);
                } // end if
            } // end foreach
            spawnablesInZone.Clear();
        } // end if
    } // end TriggerHandler

	void OnTriggerEnter(Collider other) 
	{
		a = other.GetComponent<Actor>();
        if(a != null && validTypes.Contains(a.GetType()) && a is ISpawnable && !spawnablesInZone.Contains(a))
        {
            spawnablesInZone.Add(a);
        }
    } // end OnTriggerEnter

    void OnTriggerExit(Collider other)
    {
        a = other.GetComponent<Actor>();
        if (a != null && spawnablesInZone.Contains(a))
        {
            spawnablesInZone.Remove(a);
        }
    } // end OnTriggerExit

	void OnDrawGizmos()
	{
		Gizmos.color = Color.red * 0.5f;
		Gizmos.DrawCube(transform.position, Vector3.one);
		Gizmos.DrawWireCube(transform.position, GetComponent<Collider>().bounds.size);		
	} // end OnDrawGizmos
} // end DespawnAction
