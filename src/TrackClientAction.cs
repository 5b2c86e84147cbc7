/*
 * When triggered, sets speed and track on the listed track clients, and optionally on the
 * instigator's TrackClient, then starts the configured movement on each. Each change depends on
 * its own flag, and the movement starts only after speed and track are assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackClientAction : Action {
	public bool 						includeInstigator;
	public bool							modifySpeed;
	public float 						speed;
	public bool 						modifyTrack;
	public Track						track;
	public bool							doMovement;
	public TrackNodeMove				movement;

	public List<TrackClient>			affectedTrackClients	= new List<TrackClient>();

	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);

		if(includeInstigator && instigator != null)
		{

			// Instigators without a TrackClient are skipped.
			TrackClient trackClient		= instigator.GetComponent<TrackClient>();
			
			if(trackClient != null)
			{
				if(modifySpeed)
				{
					trackClient.speed			= speed;
				}

				if(modifyTrack)
				{
					trackClient.track			= track;
				}

				if(doMovement)
				{
					// A missing movement is logged once for each client it would apply to, and the
					// other changes still go through.
					if(movement == null)
					{
						Debug.LogError(ToString() + " is set to do a movement, but the movement is null");
					}
					else
					{
						trackClient.DoMovement(movement);
					}
				}
			}

		}

		foreach(TrackClient tc in affectedTrackClients)
		{
			if(modifySpeed)
			{
				tc.speed			= speed;
			}

			if(modifyTrack)
			{
				tc.track			= track;
			}

			if(doMovement)
			{
				if(movement == null)
				{
					Debug.LogError(ToString() + " is set to do a movement, but the movement is null");
				}
				else
				{
					tc.DoMovement(movement);
				}
			}
		}
	}
	
	public override void OnGizmos()
	{
		Gizmos.DrawIcon(transform.position, "TrainIcon.png");
	}

}
