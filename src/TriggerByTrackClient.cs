/*
 * Listens for each listed track client reaching a node and touches while active when that node is
 * in triggeringNodes; null clients are logged and skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerByTrackClient: Trigger
{
	public List<TrackClient> clients = new List<TrackClient>();
	
	public List<TrackNode> triggeringNodes = new List<TrackNode>();

	public override void OnStart()
	{
		base.OnStart();
		
		foreach (TrackClient tc in clients)
		{
			if (tc==null)
			{
				Debug.LogError(this+" has a null track client");
				continue;
			}
		
			tc.OnTrackNodeReached += TrackNodeReachedHandler;
		}
	}
	
	void TrackNodeReachedHandler(TrackNode node)
	{
		if (isActive)
		{
			if (triggeringNodes.Contains(node))
			{
				Touch();
			}
		}
	}
}
