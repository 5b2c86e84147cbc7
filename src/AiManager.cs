/*
 * Keeps a registry of actors that can receive stimuli, plus one shared queue of ability requests
 * sorted by rank. Awake sets the static instance that every static method goes through. Init must
 * then run to fill the agent list and the per-state timing tables. BroadcastStimulus delivers a
 * stimulus to each active agent that accepts its type, can see a visual sender and is within
 * range. CheckTopRequest and UseAbilityRequest decide which character may enter a state and start
 * that state's cooldown, and DoReset empties the queue and the last-use times.
 */
using System.Collections.Generic;
using UnityEngine;

//Contains a list of all AI Actors and lets you broadcast stimuli
public class
	AiManager : MonoBehaviour, IResetable
{
    #region vars
    public static AiManager instance;

	/// <summary>
	/// Filled only by Init, and only with actors that implement IStimulusAgent.
	/// </summary>
	protected List<Actor> agents = new List<Actor>();

	/// <summary>
	/// Layer mask for the sender's line-of-sight check; Init copies it into lm as an int.
	/// </summary>
	public LayerMask broadcastLayers = (LayerMask)(-2147475456);

	/// <summary>
	/// Inspector list; Init copies each entry into minTimeBetweenStates, so a later entry for the
	/// same state overwrites an earlier one.
	/// </summary>
	public List<TimeBetweenCharState> timeBetweenStates = new List<TimeBetweenCharState>();

	/// <summary>
	/// Cooldown in seconds for each state; Init sets it to 0 for every defined CharState before
	/// applying the inspector entries.
	/// </summary>
	private Dictionary<CharState, float> minTimeBetweenStates = new Dictionary<CharState, float>();
	/// <summary>
	/// Time.time when a request for the state was last used. A value of -1 means never used since
	/// Init or DoReset, and CheckTopRequest treats that as no cooldown.
	/// </summary>
	private Dictionary<CharState, float> lastTimeStateUsed = new Dictionary<CharState, float>();

	/// <summary>
	/// Kept sorted by AbilityRequestComparer: higher priority first, then earlier timeAdded.
	/// </summary>
	private List<AbilityRequest> abilityRequests = new List<AbilityRequest>();

	public event ResetEventDel OnReset;
    public int resetPriority{ get{return 1000;}}

	private static AbilityRequestComparer abilityRequestComparer = new AbilityRequestComparer();


	#endregion

	#region Unity Default Methods

	private void Awake()
	{
		instance = Object.FindObjectOfType(typeof(AiManager)) as AiManager;
	}

	/// <summary>
	/// Integer form of broadcastLayers, set in Init.
	/// </summary>
	private int lm;
	private bool dictContains;
	private bool listContains;

	#endregion
	
	#region Public Methods

	//Populate the AI Manager with actors
	public static void Init()
	{
		// Init must run once, after Awake has set instance: a second call adds the agents again.
		// Only IStimulusAgent actors are kept, since BroadcastStimulus casts each one to that
		// interface.
		foreach (Actor a in Level.instance.actors)
		{
			if (a is IStimulusAgent)
			{
				instance.agents.Add(a);
			}
		}

		instance.lm = (int)instance.broadcastLayers;

		// Each defined CharState value gets an entry, so the dictionary lookups in CheckTopRequest
		// find any single defined state.
		foreach (int bit in System.Enum.GetValues(typeof(CharState)))
		{
			CharState s = (CharState)bit;
			instance.minTimeBetweenStates[s] = 0.0f;
			instance.lastTimeStateUsed[s] = -1.0f;
		}

		foreach (TimeBetweenCharState char_state in instance.timeBetweenStates)
		{
			instance.minTimeBetweenStates[char_state.state] = char_state.timeBetween;
		}
	}

	//Clear pending ability requests and reset the last time each state was used
	public void DoReset()
	{
		abilityRequests.Clear();

		// Only the last-use times are cleared; the cooldowns set in Init stay.
		foreach (int bit in System.Enum.GetValues(typeof(CharState)))
		{
			CharState s = (CharState)bit;
			lastTimeStateUsed[s] = -1.0f;
		}
	}

	//Loop through agents and check for collision with stimulus
	public static void BroadcastStimulus(ref Stimulus stim)
	{
		foreach (Actor a in instance.agents)
		{
			bool isActive = a.gameObject.activeInHierarchy;
			if (isActive)
			{
				IStimulusAgent isa = a as IStimulusAgent;

				// An agent is considered only if at least one of the stimulus type bits is in its
				// validStimulusTypes.
				if (isActive && Masks.MaskContainsAny(isa.validStimulusTypes, stim.typeMask))
				{
					//prevents enemy awareness when sensing visuals through a wall
					if (!Masks.MaskContainsAny (stim.typeMask, (int)StimulusType.visual)
					    || Masks.MaskContainsAny (stim.typeMask, (int)StimulusType.audio)
					    || stim.sender == null || !(stim.sender is Character)
					    || (stim.sender as Character).CheckLOS (a.gameObject, instance.lm)) {
					
						//find the closest point on the receiver's collider from the stimulus
						Vector3 closest = a.GetComponent<Collider> ().ClosestPointOnBounds (stim.location);
						// Distance runs to the nearest point on the receiver's collider bounds,
						// not its centre. With a range of 3, an edge 2.5 away is reached even if
						// the centre is 4 away.
						Vector3 dist = closest - stim.location;
						if (dist.magnitude <= stim.range) {
							// The same stimulus is overwritten for each agent it reaches. Because
							// it is passed by ref, the caller ends up with the receiver data of
							// the last agent reached.
							stim.SetReceiver (a);
							stim.SetToReceiver (dist);
							isa.RecieveStimulus (ref stim);
						}
					}
				}
			}
		}
	}
		

	//----AI execution methods

	public static void AddAbilityRequest(AbilityRequest ar)
	{
		// A request already queued is ignored, so its timeAdded is not refreshed.
		if (!instance.abilityRequests.Contains(ar))
		{
			// Stamped before sorting so that it breaks ties between equal priorities.
			ar.timeAdded = Time.time;
			instance.abilityRequests.Add(ar);

			instance.abilityRequests.Sort(abilityRequestComparer);
		}
	}

	public static void RemoveAbilityRequest(AbilityRequest ar)
	{
		if (instance.abilityRequests.Contains(ar))
		{
			instance.abilityRequests.Remove(ar);
		}
	}

	/// <summary>
	/// Removing the request and stamping the state's time starts that state's cooldown. If the
	/// request is not queued, nothing changes.
	/// </summary>
	public static void UseAbilityRequest(AbilityRequest ar, CharState state)
	{
		if (instance.abilityRequests.Contains(ar))
		{
			instance.abilityRequests.Remove(ar);

			instance.lastTimeStateUsed[state] = Time.time;
		}
	}

	/// <summary>
	/// Returns true only when the state's cooldown has passed and c owns the highest-ranked queued
	/// request whose charStateMask includes the state. With a cooldown of 0.75 and a last use at
	/// 10.0, a call at 10.5 returns false, while a call at 10.8 goes on to scan the queue.
	/// </summary>
	public static bool CheckTopRequest(Character c, CharState state)
	{
		if (instance.abilityRequests.Count <= 0)
		{
			return false;
		}

		float last = instance.lastTimeStateUsed[state];
		float min = instance.minTimeBetweenStates[state];
		// Because the test is <=, an elapsed time exactly equal to the cooldown still blocks.
		if (last >= 0.0f && Time.time - last <= min)
		{
			return false;
		}

		bool found = false;
		// The scan stops at the first request matching the state, so lower-ranked characters
		// asking for it wait their turn.
		for (int i = 0; i < instance.abilityRequests.Count; i++)
		{
			if (Masks.MaskContainsAny(instance.abilityRequests[i].charStateMask, (int)state))
			{
				found = instance.abilityRequests[i].character == c;
				break;
			}
		}

		return found;
	}
	#endregion
}

/// <summary>
/// Orders by descending priority, then ascending timeAdded. Priorities 5 and 2 put 5 first; two
/// requests of priority 3 added at 1.0 and 2.0 put the one added at 1.0 first.
/// </summary>
public class AbilityRequestComparer : IComparer<AbilityRequest>
{
	public int Compare(AbilityRequest x, AbilityRequest y)
	{
		if (x == null || y == null) {
			return 0;
		}
		if (x.priority < y.priority) {
			return 1;
		} else if (x.priority > y.priority) {
			return -1;
		} else if (x.priority == y.priority) {
			if (x.timeAdded > y.timeAdded) {
				return 1;
			} else if (x.timeAdded < y.timeAdded) {
				return -1;
			}
		}
		return 0;
	}
}

public class AbilityRequest
{
	public int priority;
	public Character character;
	public int charStateMask;
	public float timeAdded;
}

/// <summary>
/// Serializable so that entries can be edited in the timeBetweenStates inspector list.
/// </summary>
[System.Serializable]
public class TimeBetweenCharState
{
	public CharState state = CharState.attack;
	public float timeBetween = 0.75f;
}
