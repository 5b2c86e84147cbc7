/*
 * Base behaviour for collectable pickups that rest in the world, may blink out after a timeout,
 * and are collected when the player comes near. Init must run first to cache components and the
 * rigidbody defaults. SetActive then shows the pickup and sets its physics and decay, and each
 * frame Update runs the fade timer and the collection check. Subclasses subscribe to OnPickedUp to
 * apply their reward before the pickup switches itself off.
 */
using System;
using UnityEngine;

public delegate void PickedUpEventHandler();

public class Pickup : Actor
{
	public event PickedUpEventHandler OnPickedUp;
	
    /// <summary>
    /// Seconds between renderer toggles while fading, shared by all pickups.
    /// </summary>
    protected static float blinkFreq = .15f;

    public AudioClip pickedUpSound;
    public float pickedUpSoundVolume = 1.0f;
	
    [HideInInspector]
    public string pickupName;
	
    [NonSerialized]
    public Rigidbody rigidbody;
    public float impulseFactor = 1.0f;
    public float pickupRange = 0.5f;

	/// <summary>
	/// Seconds after activation before blinking begins; a negative value means the pickup never
	/// fades.
	/// </summary>
	public float timeToFade = -1.0f;
    public float fadeDuration = 1.0f;

    protected float timeActivated = -1.0f;
    protected float fadeElapsed = -1.0f;
    protected float lastBlinkTime = -1.0f;

    protected bool defUseGravity;
    protected bool defIsKinematic;

	MeshRenderer renderer;
    ParticleSystem particles;
	tk2dSpriteAnimator spriteAnimator;

    public virtual void Init()
    {
        operateIndependant = true;
        // Detached so that no parent transform moves it.
        transform.parent = null;

        renderer = GetComponent<MeshRenderer>();
		particles = GetComponentInChildren<ParticleSystem>();
		spriteAnimator = GetComponent<tk2dSpriteAnimator>();

        rigidbody = GetComponent<Rigidbody>();

        if (rigidbody != null)
		{
            defUseGravity = rigidbody.useGravity;
            defIsKinematic = rigidbody.isKinematic;
		}
    }

	public virtual void SetActive(bool val,bool floating = false,bool noDecay = false,float decayTime = 0f)
    {
        gameObject.SetActive(val);

        if (val)
        {
            renderer.enabled = true;
            timeActivated = Time.time;
            fadeElapsed = -1f;

			if( spriteAnimator != null )
			{
				spriteAnimator.Play();
			}
		
		    // A decayTime of 0 leaves the current timeToFade, such as the inspector value, in
		    // place.
		    if (noDecay)
                timeToFade = -1f;
		    else if (decayTime != 0)
                timeToFade = decayTime;

            if (rigidbody != null)
            {
                // Floating pickups are held still, with gravity off and the body kinematic;
                // otherwise the rigidbody values captured in Init are restored.
                if( floating )
                {
                    rigidbody.useGravity = false;
                    rigidbody.isKinematic = true;
                }
                else
                {
                    rigidbody.useGravity = defUseGravity;
                    rigidbody.isKinematic = defIsKinematic;
                }
            }
        }
    }

    public override void Update()
    {
        // The same applies during screen fades: pushing the start time forward by each frame's
        // delta freezes the pickup's age.
        if (Level.instance.checkSpecialPaused() || AutoFade.Fading)
            timeActivated += Time.deltaTime; // don't expire while the level is paused
		
        // Starts the fade only once. For example, timeToFade 5 and fadeDuration 1 begin blinking 5
        // seconds after activation and remove the pickup about a second later, after roughly seven
        // toggles.
        if (timeToFade >= 0.0f && timeActivated >= 0f && Time.time - timeActivated >= timeToFade && fadeElapsed < 0.0f)
        {
            fadeElapsed = 0.0f;
            lastBlinkTime = -1.0f;
        }

        if (fadeElapsed >= 0.0f)
        {
            if (fadeElapsed <= fadeDuration)
            {
                if (lastBlinkTime < 0.0f || Time.time - lastBlinkTime >= blinkFreq)
                {
                    renderer.enabled = !renderer.enabled;
                    lastBlinkTime = Time.time;
                }

                fadeElapsed += Time.deltaTime;
            }
            else
            {
                SetActive(false, false, false, 0f);
            }
        }

        // Because && binds tighter than ||, a taunting player collects from up to 10 units away;
        // otherwise pickupRange applies.
        if (Vector3.Distance(Player.instance.collider.bounds.center, transform.position) <= pickupRange
            || Masks.MaskContainsAny(Player.instance.currentStateMask, CharState.taunt) && Vector3.Distance(Player.instance.collider.bounds.center, transform.position) <= 10f)
        {
            // A dead player collects nothing, and the pickup stays.
            if (Player.instance.health > 0)
            {
                if (OnPickedUp != null)
                    OnPickedUp();

                AudioManager.PlaySound(pickedUpSound, pickedUpSoundVolume, transform.position);

                if (particles != null)
                {
                    // The child particle system is cloned so the burst outlives this pickup, which
                    // is switched off right after.
                    ParticleSystem effect = Instantiate(particles, transform.position, Quaternion.identity) as ParticleSystem;
                    effect.GetComponent<CFX_AutoDestructShuriken>().OnlyDeactivate = false;
                    effect.gameObject.SetActive(true);
                }

                SetActive(false, false, false, 0f);
            }
        }
    }

    public override void OnGizmosAll()
    {
        base.OnGizmosAll();
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, pickupRange);
    }
}
