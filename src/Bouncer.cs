/*
 * Pushes or hits other physics actors that collide with this object. OnCollisionEnter ignores the
 * player and, when requireBouncy is set, any enemy that is not bouncy. It reflects the incoming
 * relative velocity about aimVector and blends that with aimVector in CalcBounceVector. Damageable
 * actors get a launch hit built from that direction, and other actors get a plain force. OnStart
 * must run first so the target effect mask and sprite animator are ready.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class Bouncer : Actor {

	#region Members

    public bool doAim = true;
	public float aimWeight = 0.5f;
	public bool doReflect = true;
	public float reflectWeight = 0.5f;

	public float velocityMod = 1.0f;
	/// <summary>
	/// Index 0 is the lower clamp bound and index 1 the upper one for the launch strength.
	/// </summary>
	public float[] velocityRange= new float[2];

    public bool requireBouncy = true;

    public Vector3 aimVector = Vector3.up;
    public int damage;
    public HitOtherEffect[] targetEffects;
    private int targetEffectsMask;

    private tk2dSpriteAnimator spriteAnimator;
    #endregion

    #region Methods

    public override void OnStart()
    {
        base.OnStart();
        spriteAnimator = GetComponent<tk2dSpriteAnimator>();

        // Combines every listed effect into one bit mask, so two entries of 1 and 4 give a mask of
        // 5.
        targetEffectsMask = 0;
        if(targetEffects != null)
        {
            foreach(HitOtherEffect effect in targetEffects)
            {
                targetEffectsMask |= (int)effect;
            }
        }
    }

    void OnCollisionEnter(Collision col) {

        PhysicsActor actor = col.collider.gameObject.GetComponent<PhysicsActor>();

        // Players never bounce here; every other physics actor does, subject to the bouncy check
        // below.
        if(actor != null && !(actor is Player)) {
            //Don't react if we're bouncing against an enemy and we require an active bouncy state.
            if(!requireBouncy || !(actor is Enemy) || (actor as Enemy).bouncy) {
                // The hit point is the spot on the actor's bounds nearest this bouncer's centre.
                Vector3 refPoint = actor.collider.ClosestPointOnBounds(transform.position);
                //Get the new vector
                Vector3 deflectVect = CalcBounceVector(Vector3.Reflect(col.relativeVelocity.normalized, aimVector));
                //If the actor is able to handle damage, damage it
                if(actor is IDamageable) {
                    HitInfo info = new HitInfo();
                    info.attacker = this;
                    info.victim = actor;
                    info.hitPoint = refPoint;
                    // Strength is the collision speed times velocityMod, clamped to velocityRange;
                    // with speed 8, a mod of 1 and a range of [5, 12], it stays 8.
                    info.forceVect = deflectVect * Mathf.Clamp(col.relativeVelocity.magnitude * velocityMod, velocityRange[0], velocityRange[1]);
                    info.hitEffectMask = (int)HitOtherEffect.launch;
                    info.targetEffectMask = targetEffectsMask;
                    info.damage = damage;
                    // Only builds combo while the player already has a combo going and the victim
                    // is not dead.
                    if(actor is Character && Player.instance.comboCounter.comboLevel > 0 && !Masks.MaskContainsAny((actor as Character).currentStateMask, CharState.dead))
                        info.buildsCombo = true;
                    (actor as IDamageable).TakeHit(info);

                    //Add to combo.
                    if (actor is Enemy)
                        Player.instance.AttackEvent(ref info);
                    //Normally add velocity
                } else {
                    actor.AddForce(ForceMode.Force, deflectVect * Mathf.Clamp(col.relativeVelocity.magnitude * velocityMod, velocityRange[0], velocityRange[1]), refPoint);
                }
                //Add Focus
                if (actor is Enemy)
                {
					Level.instance.camController.AddSecondaryFocus(actor.gameObject);
                }
                if(spriteAnimator != null) {
                    spriteAnimator.Play();
                }
            }
        }
    }

	/// <summary>
	/// Returns a unit direction; with aimVector (0,1,0), reflection (1,0,0) and both weights at
	/// 0.5, the sum is (0.5,0.5,0), which normalizes to about (0.71,0.71,0).
	/// </summary>
	private Vector3 CalcBounceVector(Vector3 reflectVector) {
		Vector3 vect;

		if(doAim && doReflect) {
			vect = (aimVector * aimWeight) + (reflectVector * reflectWeight);
		} else if(doAim) {
			vect = (aimVector * aimWeight);
		} else if(doReflect) {
			vect = reflectVector * reflectWeight;
		} else {
			// With both modes off it falls back to a fixed up-right diagonal.
			vect = new Vector3(1, 1, 0);
		}

		vect.Normalize();

		return vect;
	}

    public override void OnGizmosAll()
    {
        base.OnGizmosAll();

        Gizmos.color = Color.white;
        Gizmos.DrawRay(transform.position, aimVector);
    }
	#endregion

}
