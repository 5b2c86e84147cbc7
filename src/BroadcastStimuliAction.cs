/*
 * Emits AI stimuli at points around this object when triggered, up to a broadcast limit. OnStart
 * ORs the chosen StimulusType flags into one mask; each broadcast sends one Stimulus per location
 * to AiManager, carrying that mask, stimuliAge, the world point and a radius.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BroadcastStimuliAction : Action
{
    public float stimuliAge = 0;
    public int maxBroadcasts = 0;
    protected int _stimulusTypeMask;
    public List<StimulusType> stimuliTypes = new List<StimulusType>();
    /// <summary>
    /// xyz is an offset in this object's local space; w is the radius passed with the stimulus and
    /// drawn as a gizmo.
    /// </summary>
    public List<Vector4> locations = new List<Vector4>();
    protected int numBroadcasts = 0;

    public int stimulusTypeMask { get { return _stimulusTypeMask; } }

    public override void DoReset()
    {
        numBroadcasts = 0;
        triggerTime = -1f;
        base.DoReset();
    } // end DoReset

    public override void OnStart()
    {
        base.OnStart();
        _stimulusTypeMask = 0;
        foreach(StimulusType stimTypes in stimuliTypes)
        {
            _stimulusTypeMask |= (int)stimTypes;    
        }
    } // end OnStart

    public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);

       
        // A negative maxBroadcasts means unlimited, while the default 0 never broadcasts; DoReset
        // sets the count back to zero.
        if (maxBroadcasts < 0 || numBroadcasts < maxBroadcasts)
        {
            numBroadcasts++;
            foreach (Vector4 location in locations)
            {
                Stimulus stim = new Stimulus( null, Time.time, stimulusTypeMask, stimuliAge,
                    transform.localToWorldMatrix.MultiplyPoint3x4(new Vector3(location.x, location.y, location.z)), location.w);
                AiManager.BroadcastStimulus( ref stim );
            }
        }
	} // end TakeAction

    public override void OnGizmos()
    {
        base.OnGizmos();
        Gizmos.color = Color.red;
        foreach(Vector4 location in locations)
        {
            Gizmos.DrawWireSphere(transform.localToWorldMatrix.MultiplyPoint3x4(new Vector3(location.x, location.y, location.z)), location.w);
        }
    }
}
