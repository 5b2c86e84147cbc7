/*
 * Starts or stops two lists of particle systems when triggered, and each frame moves every system
 * in the start list onto this action's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleAction : Action {

	public List<ParticleSystem>	activeParticleSystemList	= new List<ParticleSystem>();
	public List<ParticleSystem>	deactiveParticleSystemList	= new List<ParticleSystem>();
	
	void Update()
	{
		foreach(ParticleSystem ps in activeParticleSystemList)
		{
			ps.transform.position = transform.position;
		}
	}
	
	public override void TakeAction (Trigger t)
	{
		foreach(ParticleSystem ps in activeParticleSystemList)
		{
			if(ps == null)
			{
				Debug.LogError(this + " has null particle link - PLEASE FIX");
				// A null entry ends processing of the rest of this list, but the stop list below
				// is still handled.
				break;
			}

			ParticleSystem.EmissionModule em = ps.emission;
			em.enabled = true;
			ps.Play();
		}

		foreach(ParticleSystem ps in deactiveParticleSystemList)
		{
			if(ps == null)
			{
				Debug.LogError(this + " has null particle link - PLEASE FIX");
				break;
			}
			
			ps.Stop ();
			ParticleSystem.EmissionModule em = ps.emission;
			em.enabled = false;
		}
	}
}
