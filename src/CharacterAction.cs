/*
 * Applies health, grounding, overlap-layer, ability and hit changes to characters when triggered,
 * and can put listed characters into a spawning state. Three groups are handled in turn: the
 * instigator if includeInstigator is set, every Character in affectedArea, then
 * affectedCharacters. The last group does not get the overlap-layer setting but is the only one
 * affected by SpawnChar. Spawning makes those characters invincible until enemyFinalDespawn fires,
 * whose handler, hooked in OnStart, turns invincibility and isSpawningPutties off again.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterAction : Action
{
    public List<Character> affectedCharacters = new List<Character>();
    public ActorArea affectedArea;
    public bool includeInstigator = false;
    public bool modifyHealth = false;
    public int health = 0;
    public bool modifyDefaultHealth = false;
    public int defaultHealth = 0;
    public bool modifyForceUnGrounded = false;
    public bool forceUnGrounded = false;
    public bool modifyDoOverlapLayer = false;
    public bool doOverlapLayer = true;
    public bool forceNextAbil = false;
    public bool causeHit = false;

    public bool SpawnChar = false;
    public TriggerByFinalDespawn enemyFinalDespawn;
    public bool repositionSpawn = false;

    public List<SpawnPoint> spawnToReposition;

    /// <summary>
    /// Scratch reference reused for the instigator and for each Character in the area.
    /// </summary>
    Character instChar;


    public override void OnStart()
    {
        if (enemyFinalDespawn != null)
            enemyFinalDespawn.OnTriggerTouchChange += invincibleOff;
    }

    /// <summary>
    /// Runs on every touch change of the despawn trigger, whatever its state, and clears both flags
    /// on all affectedCharacters.
    /// </summary>
    private void invincibleOff(Trigger trigger)    
    {
        foreach (Character c in affectedCharacters)
        {
            c.enemyInvincibility = false;
            c.isSpawningPutties = false;
        }
    }

    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);
        // Without a Character component on the instigator this group is skipped with no message.
        if (includeInstigator && instigator != null)
        {
            instChar = instigator.GetComponent<Character>();
            if (instChar != null)
            {
                if (modifyDefaultHealth) instChar._defaultHealth = defaultHealth;

                if (modifyHealth) instChar.health = health;

                if (modifyForceUnGrounded) instChar.forceUnGrounded = forceUnGrounded;

                if (modifyDoOverlapLayer) instChar.doOverlapLayer = doOverlapLayer;

                if (forceNextAbil) instChar.FinishActiveAbil();

                // Builds a hit stamped with the current time and a fixed damage of 10000 and
                // delivers it through TakeHit, the same way for all three groups.
                if (causeHit)
                {
                    HitInfo hit = new HitInfo();
                    hit.time = Time.time;
                    hit.victim = instChar;
                    hit.damage = 10000;
                    hit.hitEffectMask = 1 + 2; // first bit is full block, second bit is dizzy/blocked
                    instChar.TakeHit(hit);
                } // end if
            }
        }
        // Only actors that are Characters are changed; other actors in the area are skipped.
        if (affectedArea != null)
        {
            foreach (Actor actor in affectedArea.actorsInArea)
            {
                if (actor is Character)
                {
                    instChar = actor as Character;

                    if (modifyDefaultHealth) instChar._defaultHealth = defaultHealth;

                    if (modifyHealth) instChar.health = health;

                    if (modifyForceUnGrounded) instChar.forceUnGrounded = forceUnGrounded;

                    if (modifyDoOverlapLayer) instChar.doOverlapLayer = doOverlapLayer;

                    if (forceNextAbil) instChar.FinishActiveAbil();

                    if (causeHit)
                    {
                        HitInfo hit = new HitInfo();
                        hit.time = Time.time;
                        hit.victim = instChar;
                        hit.damage = 10000;
                        hit.hitEffectMask = 1 + 2; // first bit is full block, second bit is dizzy/blocked
                        instChar.TakeHit(hit);
                    } // end if
                }
            }
        }
        foreach (Character character in affectedCharacters)
        {
            if (modifyDefaultHealth) character._defaultHealth = defaultHealth;
       
            if (modifyHealth) character.health = health;

            if (modifyForceUnGrounded) character.forceUnGrounded = forceUnGrounded;

            if (forceNextAbil) character.FinishActiveAbil();

            if (causeHit)
            {
                HitInfo hit = new HitInfo();
                hit.time = Time.time;
                hit.victim = character;
                hit.damage = 10000;
                hit.hitEffectMask = 1 + 2; // first bit is full block, second bit is dizzy/blocked
                character.TakeHit(hit);
            } // end if

            if (SpawnChar)
            {
                character.enemyInvincibility = true;
                character.nextAbilStateMask = 64;
                character.isSpawningPutties = true;

                // Spawn points are lined up 2 units above this object on the player's side: the
                // first 2 units out and each next one 0.2 further, so with the player to the right
                // the x offsets are 2, 2.2 and 2.4. This runs once per affected character with the
                // same result.
                if (repositionSpawn)
                {
                    bool isRight = Player.instance.transform.position.x > transform.position.x;
                    int i = 0;
                    foreach (SpawnPoint s in spawnToReposition)
                    { 
                        Vector3 p = transform.position;
                        p.y += 2f;
                        p.x += isRight ? 2f + (i * 0.2f) : -2f - (i * 0.2f);
                        s.transform.position = p;
                        i++;
                    }
                }
            }
        }
    }// end TakeAction
}
