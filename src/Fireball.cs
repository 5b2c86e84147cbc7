/*
 * Fireball projectile built on Throwable. Once it has been active for timeToActivateHit without
 * landing a hit, Update arms it and each frame searches a sphere of hitRange for the first
 * damageable actor on hitLayer, gives it a knockback hit, recoils and deactivates.
 * SetActive(false) is also the shared end point for timeouts and collisions: when the ball was not
 * armed it first hits every qualifying actor in range, then stops the particles and plays the
 * impact effect and sound. BuildSprite sets initialSetup so that the first deactivation after a
 * build skips the sweep and the effects, and SetFacing chooses which of the two particle systems
 * SetActive plays.
 */
using UnityEngine;

public class Fireball : Throwable
{
    public ParticleSystem fireBallLeft;

    public ParticleSystem fireBallRight;

    private tk2dSpriteAnimator spriteAnimator;

    private ParticleSystem fireBall;

    /// <summary>
    /// True from BuildSprite until the next SetActive(false), which then only stops particles.
    /// </summary>
    private bool initialSetup;

    public override void Update()
    {
        // Arms the hit only if nothing has been hit yet and the activation delay has passed since
        // timeActivated.
        if (hitsGiven == 0 && timeActivated > 0f && Time.time - timeActivated >= timeToActivateHit)
        {
            applyHit = true;
        }
        // The negative fadeElapsed test makes the timeout run once; applyHit is cleared before
        // SetActive(false) so that call performs its own area sweep.
        if (Time.time - timeActivated > maxActiveTime && fadeElapsed < 0f)
        {
            fadeElapsed = 0f;
            lastBlink = -1f;
            applyHit = false;
            SetActive(false);
        }
        if (applyHit)
        {
            hitColls = Physics.OverlapSphere(base.transform.position, hitRange);
            if (hitColls == null)
            {
                return;
            }
            Collider[] array = hitColls;
            foreach (Collider collider in array)
            {
                // A layer passes only if its bit is already in hitLayer: with a mask holding
                // layers 8 and 9 (0x300), layer 10 gives 0x700, differs, and is skipped.
                if (collider.isTrigger || (hitLayer.value | (1 << collider.gameObject.layer)) != hitLayer.value)
                {
                    continue;
                }
                if (!collider.gameObject.activeInHierarchy)
                {
                    continue;
                }
                // Once the fireball has taken a hit, the player is no longer a valid target.
                if (hitsTaken > 0 && collider.gameObject == Player.instance.gameObject)
                {
                    continue;
                }
                Actor actor = null;
                actor = collider.GetComponent<Actor>();
                if (!(actor != null) || actor == this || !(actor is IDamageable))
                {
                    continue;
                }
                closestP = actor.GetComponent<Collider>().ClosestPointOnBounds(base.transform.position);
                toClosestP = closestP - base.transform.position;
                d = actor as IDamageable;
                HitInfo hit = new HitInfo();
                hit.attacker = this;
                hit.victim = actor;
                hit.time = Time.time;
                hit.hitEffectMask = (int)HitEffect.knockback;
                hit.hitPoint = closestP;
                hit.forceMode = ForceMode.Impulse;
                hit.forceVect = toClosestP.normalized * hitSpeed;
                hit.buildsCombo = true;
                hit.attackAbil = null;
                hit.damage = damage;
                if (actor is Throwable)
                {
                    // Other Throwables take five times the damage.
                    hit.damage *= 5;
                }
                d.TakeHit(hit);
                _hitsGiven++;
                // applyHit is still true here, so this deactivation skips the area sweep and only
                // stops the particles and plays the impact effect.
                SetActive(false);
                if (thrower is Player)
                {
                    (thrower as Character).AttackEvent(ref hit);
                    // The fireball stat counter is incremented only outside level 0.
                    if (Level.currentLevelNum != 0)
                    {
                        SteamManager.StatsAndAchievements.TotalFireball++;
                    }
                }
                clearVelFirst = true;
                // Recoils away from the victim at half the hit speed, after clearing velocity.
                AddForce(ForceMode.Impulse, toClosestP.normalized * hitSpeed * -0.5f);
                applyHit = false;
                canBreakEnvironment = false;
                // Stops after the first target that qualifies.
                break;
            }
        }
    }

    public override void BuildSprite()
    {
        base.BuildSprite();
        if (thrower is Enemy)
        {
            // Only enemy-thrown fireballs use the sprite animator; SetFacing flips it only when
            // found here.
            spriteAnimator = GetComponentInChildren<tk2dSpriteAnimator>();
            spriteAnimator.Play();
        }
        fireBall = fireBallRight;
        initialSetup = true;
    }

    public override void SetFacing(CharFacing facing)
    {
        if (facing == CharFacing.Left)
        {
            if (spriteAnimator != null)
            {
                Vector3 localScale = new Vector3(-1f, 1f, 1f);
                spriteAnimator.gameObject.transform.localScale = localScale;
            }
            fireBall = fireBallLeft;
        }
        else
        {
            if (spriteAnimator != null)
            {
                Vector3 localScale2 = new Vector3(1f, 1f, 1f);
                spriteAnimator.gameObject.transform.localScale = localScale2;
            }
            fireBall = fireBallRight;
        }
    }

    public override void SetActive(bool val)
    {
        base.SetActive(val);
        if (val)
        {
            if (fireBall != null)
            {
                fireBall.gameObject.SetActive(true);
                fireBall.Play(true);
            }
            return;
        }
        if (!applyHit && !initialSetup)
        {
            hitColls = Physics.OverlapSphere(base.transform.position, hitRange);
            if (hitColls != null)
            {
                Collider[] array = hitColls;
                foreach (Collider collider in array)
                {
                    // Same filters as Update, but with no break, so every qualifying actor in
                    // range is hit.
                    if (collider.isTrigger || (hitLayer.value | (1 << collider.gameObject.layer)) != hitLayer.value || !collider.gameObject.activeInHierarchy || (hitsTaken > 0 && collider.gameObject == Player.instance.gameObject))
                    {
                        continue;
                    }
                    Actor actor = null;
                    actor = collider.GetComponent<Actor>();
                    if (!(actor != null) || actor == this || !(actor is IDamageable))
                    {
                        continue;
                    }
                    closestP = actor.GetComponent<Collider>().ClosestPointOnBounds(base.transform.position);
                    toClosestP = closestP - base.transform.position;
                    d = actor as IDamageable;
                    HitInfo hit = new HitInfo();
                    hit.attacker = this;
                    hit.victim = actor;
                    hit.hitEffectMask = (int)HitEffect.knockback;
                    hit.hitPoint = closestP;
                    hit.forceMode = ForceMode.Impulse;
                    hit.forceVect = toClosestP.normalized * hitSpeed;
                    hit.buildsCombo = true;
                    hit.damage = damage;
                    d.TakeHit(hit);
                    _hitsGiven++;
                    if (thrower is Player)
                    {
                        (thrower as Character).AttackEvent(ref hit);
                        if (Level.currentLevelNum != 0)
                        {
                            SteamManager.StatsAndAchievements.TotalFireball++;
                        }
                    }
                    clearVelFirst = true;
                    AddForce(ForceMode.Impulse, toClosestP.normalized * hitSpeed * -0.5f);
                    applyHit = false;
                    canBreakEnvironment = false;
                }
            }
        }
        if (fireBall != null)
        {
            fireBall.Stop(true);
        }
        // The first deactivation after BuildSprite returns here, without impact effect or sound.
        if (initialSetup)
        {
            initialSetup = false;
            return;
        }
        if (hitEffect != null)
        {
            ParticleSystem particleSystem = Object.Instantiate(hitEffect, base.transform.position, Quaternion.Euler(0f, 0f, 0f)) as ParticleSystem;
            // Spawned impact particles are set to be destroyed, not just deactivated, when they
            // finish.
            particleSystem.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = false;
            particleSystem.Play(true);
        }
        else if (hitEffectName != "default")
        {
            EffectManager.FireEffect(hitEffectName, base.transform.position, Vector3.one, Quaternion.Euler(0f, 0f, 0f));
        }
        AudioManager.PlaySound(hitSound, base.transform.position);
    }

    /// <summary>
    /// Any collision ends the fireball through SetActive(false), sweeping the area if it was not
    /// armed.
    /// </summary>
    protected override void OnCollisionEnter(Collision col)
    {
        base.OnCollisionEnter(col);
        SetActive(false);
    }
}
