/*
 * Counts filtered hits taken by the listed actors and touches the trigger once a count reaches
 * amountToHit. OnStart subscribes to each IDamageable actor's hit event and seeds hitCounts with
 * zero per actor. Each hit is matched against hitFilters. Then either the victim's own count or
 * the sum over all actors is compared with the threshold.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerByHit: Trigger
{
	public Actor[] triggeringActors;
	
	public HitFilter[] hitFilters;
	
	public bool clearAfterTouch;																// Clear hits when touched for a new iteration
	
	public bool combinedActor;																	// Combine hits among all actors to determine if the threshold is passed
	
	public int amountToHit;																		// How many hits are the threshold for trigger touching.
	
	protected Dictionary<Actor, int> hitCounts = new Dictionary<Actor, int>();				// Hit counts for each actor
	
	public TriggerByHit()
	{
		
	}
	
	public override void OnStart()
	{
		base.OnStart();
		foreach (Actor act in triggeringActors)
		{		
			if (act is IDamageable)
			{
				(act as IDamageable).OnHitTaken += TakeHitHandler;
			}
			
			if (!hitCounts.ContainsKey(act))
			{
				hitCounts.Add(act, 0);
			}
		}
		
		for (int i = 0; i < hitFilters.Length; i++)
		{
			hitFilters[i].Init(i);
		}
	}
	
	void TakeHitHandler(ref HitInfo hit)
	{
		if (isActive)
		{
			if (hit.attacker!=null)
			{
				bool isValid = false;
				foreach (HitFilter hitFilter in hitFilters)
				{
					// A hit is valid if any one filter matches on all four parts. The attacker
					// type must be listed. The hit effect masks must overlap, or the filter mask
					// must be 0; the other-effect masks follow the same rule. Damage must be
					// strictly above the filter damage, or the filter damage must be 0, so filter
					// damage 5 rejects a hit of exactly 5.
					isValid |= (hitFilter.actorTypeList.Contains(hit.attacker.GetType()) && (Masks.MaskContainsAny(hitFilter.hitEffectMask, hit.hitEffectMask) || hitFilter.hitEffectMask==0) && (Masks.MaskContainsAny(hitFilter.hitOtherEffectMask, hit.hitOtherEffectMask) || hitFilter.hitOtherEffectMask==0) && (hit.damage > hitFilter.damage || hitFilter.damage==0));
				}
				if (isValid)
				{
					// The victim is expected to be one of the actors seeded into hitCounts in
					// OnStart.
					hitCounts[hit.victim]++;
				}
				
				// The threshold is checked on every hit with an attacker, even an invalid one.
				// With clearAfterTouch off, a count already at amountToHit touches again on each
				// later hit.
				int totalCount = 0;
				if (combinedActor)
				{
					foreach (Actor a in hitCounts.Keys)
					{
						totalCount+=hitCounts[a];
					}
				}
				else
				{
					totalCount = hitCounts[hit.victim];
				}
				
				
				if (totalCount>=amountToHit)
				{
					Touch();
					
					if (clearAfterTouch)
					{
						// Keys are copied first because assigning entries while enumerating the
						// dictionary's own key collection invalidates the enumerator.
						foreach (Actor a in new List<Actor>(hitCounts.Keys))
						{
							hitCounts[a]=0;	
						}
					}
				}
			}	
		}
	}
	
	public override void DoReset()
	{
		base.DoReset();
		foreach (Actor a in new List<Actor>(hitCounts.Keys))
		{
			hitCounts[a] = 0;	
		}
	}
	
	public override void OnGizmosAll()
	{
		Gizmos.DrawIcon(transform.position, "HitTriggerIcon.png");
	}
}
