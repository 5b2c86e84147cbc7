/*
 * Puts a character in the death state. Start clears the player's target and the camera focus for
 * enemies, notifies the spawn point, and calls OnDeath. Update locks and fades the corpse after
 * corpseTime. If replaceWithObject is set, Finish places the replacement object and despawns the
 * character. The spawn handler hides that object again.
 */
using UnityEngine;

public class Dead : Ability
{
	float corpseTime;
	float fadeTime;
	int airDeathFrame;
	bool replaceWithObject;
	DeadReplacement replacementObject;
	Vector3 replacePoint;
	Quaternion replaceRot;

	public Dead(DeadComponent component, Character attacker, tk2dSpriteAnimator animator) :
		base (component, attacker, animator)
		{
			attacker.OnSpawn += CharSpawnHandler;
			_charStates = (int)CharState.dead;
			corpseTime = component.corpseTime;
			fadeTime = component.fadeTime;
			airDeathFrame = component.airDeathFrame;
			replaceWithObject = component.replaceWithObject;
			replacementObject = component.replacementObject;
			// Only x, y and z of replacePoint are kept here, as a local offset; w is used on the
			// next line as a z rotation in degrees.
			replacePoint = (Vector4)component.replacePoint;
			replaceRot = Quaternion.Euler(0, 0, component.replacePoint.w);
			if(replaceWithObject)
			{
				// The replacement object is prepared and hidden once, at construction.
				replacementObject.Init();
				replacementObject.SetActive(false);
			}
		}

	public override void Start()
	{
		base.Start();
		attacker.transform.rotation = Quaternion.identity;
		
		if(attacker is Enemy)
		{
			if(Player.instance.targetObject == attacker)
				Player.instance.SetTarget(null);
			Level.instance.camController.ForceRemoveSecondaryFocus(attacker.gameObject);
		}
		
		if(attacker.spawnPoint != null)
		{
			if(attacker.spawnPoint.useByDespawnTrigger)
				attacker.spawnPoint.TriggerDespawn(attacker.gameObject);
			else if(attacker.spawnPoint.useByFinalDespawnTrigger)
				attacker.spawnPoint.TriggerFinalDespawn();
		}
		
		attacker.OnDeath();
	}

	public override void Update()
	{
		base.Update();
		// A negative corpseTime, the default -1, turns off the timed fade.
		if(!replaceWithObject && corpseTime >= 0 && animator.TotalElapsedTime > corpseTime)
		{
			// Players fade whether grounded or not; other characters wait until they land. Bosses
			// lock but never fade.
			if(attacker is Player || attacker.grounded)
			{
				attacker.clearVelFirst = true;
				attacker.locked = true;
				if(!attacker.isBoss)
					attacker.Fade(fadeTime);
			}
		}
		
		// Undoes the mid-air pause from airDeathFrame once an enemy lands.
		if(attacker is Enemy && attacker.grounded && animator.Paused)
			animator.Resume();
	}

	public override void Finish()
	{
		base.Finish();
		if(replaceWithObject)
		{
			replacementObject.transform.parent = null;
			replacementObject.transform.position = attacker.transform.localToWorldMatrix
				.MultiplyPoint3x4(new Vector3((replacePoint.x * attacker.GetFacingDir()), replacePoint.y, replacePoint.z));
			replacementObject.transform.rotation = replaceRot;
			replacementObject.SetActive(true);
			attacker.spawnPoint.DeSpawnObject(attacker.gameObject);
		}
	}

	public override int ChangedFrameHandler(int frame)
	{
		base.ChangedFrameHandler(frame);
		if(frame == airDeathFrame && !attacker.grounded)
			animator.Pause();
		return 1;
	}
	
	public override bool CheckAbilIsValid()
	{
		// Valid only once health is at or below zero and the character is not already dead, so
		// death cannot start twice.
		if(attacker.health <= 0 &&
				!Masks.MaskContainsAny(attacker.currentStateMask, (int)CharState.dead))
			return true;
		else
			return false;
	}

	public override bool CheckAbilIsStillValid()
	{
		// Never reports still valid when replaceWithObject is set.
		if(!attacker.deathFade && !replaceWithObject)
			return true;
		else
			return false;
	}
	
	public void CharSpawnHandler()
	{
		if(replaceWithObject)
			replacementObject.SetActive(false);
	}
}
