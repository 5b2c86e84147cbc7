/*
 * A checkpoint becomes active when one of its triggers turns ON. It moves each linked spawn point
 * to a stored position and restores the player's health. It then spins its portrait sprite over
 * portraitSpinDuration, playing a swoosh near the listed angles. When the spin ends,
 * checkPointActive is set to true, which switches the lights and portrait to their on state and
 * plays the activate sound. DoReset sets it back to false. SpawnLink pairs a spawn point with the
 * position it takes once the checkpoint is reached.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
[System.Serializable]
public class SpawnLink
{
	public SpawnPoint spawnPoint;
	public Vector3 newPosition;
}
public class CheckPoint : Actor, IResetable
{
	public SpawnLink[] spawnLinks;

	/// <summary>
	/// Built in OnStart from spawnLinks. If a spawn point is listed twice, the later link replaces
	/// the earlier one.
	/// </summary>
	protected Dictionary<SpawnPoint, SpawnLink> spawnLinkMap = new Dictionary<SpawnPoint, SpawnLink>();

	public Trigger[] triggers;

	protected Transform portraitSpriteTransform;
	protected bool hasPortrait = false;
	public tk2dSprite portraitSprite;	 
	public string onPortraitAnimation;
	public string offPortraitAnimation;
	public Vector3 portraitSpinAngles = new Vector3();

	protected Vector3 defPortraitAngle = Vector3.zero;
	public float portraitSpinDuration = 2f;
	/// <summary>
	/// A value of -1 means no spin is running. TriggerHandler sets it to the start time and Update
	/// resets it when the spin ends.
	/// </summary>
	protected float portraitSpinStartTime = -1f;
	
	
	public tk2dSpriteAnimator[] lightAnimators;
	public string lightOnAnimation;
	public string lightOffAnimation;
	
	public AudioClip activateSound;
	public AudioClip swooshSound;
	public Vector3[] swooshSoundAngles;

	public float swooshSoundAngleTolerance = 5f;

	protected bool _checkPointActive;
	/// <summary>
	/// Each write restarts the light animations and sets the portrait. The activate sound plays
	/// only when the value is true, and plays again each time true is written.
	/// </summary>
	public bool checkPointActive
	{
		get
		{
			return _checkPointActive;
		}
		set
		{
			_checkPointActive = value;
			
			if(value)
			{
				if(lightAnimators != null)
				{					
					foreach(tk2dSpriteAnimator lightAnimator in lightAnimators)
					{
						lightAnimator.StopAndResetFrame();
						lightAnimator.Play(lightOnAnimation);
					}
				}
				if(hasPortrait)
				{
					portraitSprite.SetSprite(onPortraitAnimation);
				}

				if(activateSound != null)
				{
					AudioManager.PlaySound(activateSound, transform.position);
				}
			}
			else
			{

				if(lightAnimators != null)
				{	
					foreach(tk2dSpriteAnimator lightAnimator in lightAnimators)
					{
						lightAnimator.StopAndResetFrame();
						lightAnimator.Play(lightOffAnimation);
					}
				}
				if(hasPortrait)
				{
					portraitSprite.SetSprite(offPortraitAnimation);
				}
			}
		}
	}

	[SerializeField]
	protected int _resetPriority;

	public int resetPriority
	{
		get
		{
			return _resetPriority;
		}
	}

	public event ResetEventDel OnReset;

	public override void OnStart()
	{
		base.OnStart();

		foreach(SpawnLink spawnLink in spawnLinks)
		{
			if(!spawnLinkMap.ContainsKey(spawnLink.spawnPoint))
			{
				spawnLinkMap.Add(spawnLink.spawnPoint, spawnLink);
			}
			else
			{
				spawnLinkMap[spawnLink.spawnPoint] = spawnLink;
			}
		}

		if(triggers != null)
		{
			foreach(Trigger trigger in triggers)
			{
				if(trigger == null)
				{
					Debug.LogError(this + " has a null trigger");
					continue;
				}
				// TriggerHandler receives every touch change, but it acts only on the ON state.
				trigger.OnTriggerTouchChange += TriggerHandler;
			}
		}


		if(lightAnimators != null)
		{
			for(int i = 0; i < lightAnimators.Length; i++)
			{
				lightAnimators[i].Play(lightOffAnimation);
			}
		}

		// hasPortrait and the cached transform let Update and the setter skip the portrait when
		// none is assigned.
		if(portraitSprite != null)
		{
			hasPortrait = true;
			// The starting local angle is the beginning of the spin lerp.
			defPortraitAngle = portraitSprite.transform.localRotation.eulerAngles;
			portraitSpriteTransform = portraitSprite.transform;
			portraitSprite.SetSprite(offPortraitAnimation);
		}
	}

	public override void Update ()
	{
		base.Update ();

		if(hasPortrait)
		{
			if(portraitSpinStartTime >= 0f)
			{
				float currentTime = Time.time - portraitSpinStartTime;
				if(currentTime <= portraitSpinDuration)
				{
					// Fraction of the spin completed. With a 2 s duration and 0.5 s elapsed,
					// lerpValue is 0.25.
					float lerpValue = currentTime / portraitSpinDuration;
					// Lerps the Euler vectors component by component and not as quaternions. A
					// target of (0,360,0) from zero therefore turns a full circle instead of
					// staying still.
					portraitSpriteTransform.localRotation = Quaternion.Euler(Vector3.Lerp(defPortraitAngle, portraitSpinAngles, lerpValue));

					if(swooshSound != null && swooshSoundAngles != null)
					{
						for (int i =0; i < swooshSoundAngles.Length; i++)
						{
							// The angles are read back from the quaternion, so Unity reports them
							// in 0–360. Entries in swooshSoundAngles must be given in that range
							// to match.
							if(Vector3.Distance(portraitSpriteTransform.localRotation.eulerAngles, swooshSoundAngles[i]) <= swooshSoundAngleTolerance)
							{
								AudioManager.PlaySound(swooshSound, transform.position);
								if(hasPortrait)
								{
									portraitSprite.SetSprite(onPortraitAnimation);
								}
								break;
							}
						}
					}
				}
				else
				{
					// Snaps to the exact final angle and stops the spin. Setting checkPointActive
					// then runs the on effects.
					portraitSpriteTransform.localRotation = Quaternion.Euler(portraitSpinAngles);
					portraitSpinStartTime = -1f;
					checkPointActive = true;
                }
			}
		}
	}

	/// <summary>
	/// Moves the given spawn point only if this checkpoint links it. Other spawn points are left
	/// unchanged.
	/// </summary>
	public void UpdateSpawnPoint(SpawnPoint spawnPoint)
	{
		if(spawnLinkMap.ContainsKey(spawnPoint))
		{
			spawnPoint.gameObject.transform.position = spawnLinkMap[spawnPoint].newPosition;
			spawnPoint.currentCheckPoint = this;
		}
	}

	void TriggerHandler(Trigger t)
	{
		// checkPointActive stays false until the spin ends. Another ON touch during the spin
		// therefore reapplies the links and restarts the spin from zero.
		if(t.state == TriggerState.ON && !checkPointActive)
		{
			foreach(SpawnLink spawnLink in spawnLinks)
			{
				spawnLink.spawnPoint.gameObject.transform.position = spawnLink.newPosition;
				spawnLink.spawnPoint.currentCheckPoint = this;
			}
			portraitSpinStartTime = Time.time;
			// Restores the player's health to its default value each time the checkpoint is taken.
			Player.instance.health = Player.instance.defaultHealth;
		}
	}

	public void DoReset()
	{
		checkPointActive = false;
		if (OnReset != null)
		{
			OnReset();
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "CheckPointIcon.png");

		if(spawnLinks != null)
		{
			foreach(SpawnLink spawnLink in spawnLinks)
			{
				if(spawnLink.spawnPoint != null)
				{
					Color myColor = spawnLink.spawnPoint.color;
					myColor.a = 0.5f;
					Gizmos.color = myColor;
					// Sizes the box from the prefab's collider bounds, or uses a unit cube when
					// there is no prefab.
					Gizmos.DrawWireCube(spawnLink.newPosition, spawnLink.spawnPoint.objectPrefab == null ? Vector3.one : spawnLink.spawnPoint.objectPrefab.GetComponent<Collider>().bounds.size);

				}
			}
		}
	}
}
