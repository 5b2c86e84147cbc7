/*
 * Plays one named EffectManager effect on a set of tk2d sprites, repeating it at a fixed interval
 * after the action is taken. CacheObjects must run first: it links each non-null sprite to the
 * effect and fills spriteObjects, which OnUpdate and DoReset walk. TakeAction arms the loop and
 * OnUpdate plays and counts. OnStart snapshots the tunable fields so DoReset and OnActiveChange
 * can restore them.
 */
using UnityEngine;
using System.Collections.Generic;

// Changes color or border effects
// Only use this if all the affected sprites should play the same effect.
public class BorderEffectAction : Action, ICacheable
{
	public string modifierName;
	
	public float timeBetweenEffects=1f;
	
	public int numRepeats;
	
	protected float _def_timeBetweenEffects;
	
	protected int _def_numRepeats;
	
	public List<tk2dSprite> affectedObjects = new List<tk2dSprite>();
	
	protected List<GameObject> spriteObjects = new List<GameObject>();
	
	/// <summary>
	/// A value of -1 means nothing has played yet, so the next OnUpdate plays at once instead of
	/// waiting an interval.
	/// </summary>
	protected float lastEffectTime=-1;
	
	protected int repeatCount;
	
	protected bool doEffect;
	
	[SerializeField]
	protected int _cacheOrderPriority;
	
	protected bool _def_doEffect;
	
	public int orderPriority
	{
		get{ return _cacheOrderPriority;}
	}
	
	protected int _uuid;
	
	public int uuid
	{
		get{return _uuid;}
	}
	
	public override void OnStart()
	{
		base.OnStart();
		_def_timeBetweenEffects = timeBetweenEffects;
		_def_numRepeats = numRepeats;
		_def_doEffect = doEffect;
	}
	
	
	
	public void CacheObjects()
	{
		foreach (tk2dSprite s in affectedObjects)
		{
			if (s==null)
			{
				Debug.LogError(this+" has a null affected tk2dsprite");
				continue;
			}
			
			EffectManager.LinkSprite(modifierName, s.gameObject);
			spriteObjects.Add(s.gameObject);
		}
	}
	
	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);
		doEffect = true;
		repeatCount = 0;
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
		if (isActive && doEffect)
		{
			if (lastEffectTime<=0 || Time.time - lastEffectTime >=timeBetweenEffects)
			{
				foreach(GameObject g in spriteObjects)
				{
					EffectManager.PlaySprite(modifierName, g);
				}
				
				lastEffectTime = Time.time;
				repeatCount++;
				// numRepeats counts plays after the first: with numRepeats=2 the effect plays
				// three times (repeatCount 1, 2, 3) and stops at 3; a negative value keeps
				// looping.
				if (numRepeats>=0 && repeatCount>numRepeats)
				{// for loop animation ends when count ends
					doEffect = false;
				}
			}
		
		
		}
	}
	
	public override void OnActiveChange()
	{
		base.OnActiveChange();
		if (isActive)
		{
			// Reactivation clears the timer so the first play is immediate, and restores doEffect
			// to its value captured in OnStart.
			lastEffectTime = -1;
			doEffect = _def_doEffect;
			repeatCount = 0;
		}
		
	}
	
	public void SetID(int id)
	{
		_uuid = id;
	}
	
	public void ClearObjects()
	{

		
	}
	
	public override void DoReset()
	{
		foreach(GameObject g in spriteObjects)
		{
			// Stop the effect on every cached sprite before restoring the fields captured in
			// OnStart.
			EffectManager.StopSprite(modifierName, g);
		}
		lastEffectTime = -1;
		timeBetweenEffects = _def_timeBetweenEffects;
		numRepeats = _def_numRepeats;
		doEffect = _def_doEffect;
		base.DoReset();
	}
	
	public override void OnGizmos()
	{
		Gizmos.DrawIcon(transform.position, "LedIcon.png");
	}
}
