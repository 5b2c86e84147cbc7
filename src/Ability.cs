/*
 * Ability holds the runtime state of one character move, built from the settings of an
 * AbilityComponent, and plays that move's animation clip on a tk2d animator. Start records the
 * start time, plays the clip and may raise autoGuard at once. AdjustAutoGuard then turns autoGuard
 * on and off as frames arrive, and Finish records the finish time and clears it. The virtual
 * checks and the frame handler return neutral defaults so that subclasses can override only the
 * ones they need.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Serializable so Unity can edit it inline on an AbilityComponent, which passes this same instance
/// to Ability.modifyAbility.
/// </summary>
[Serializable]
public class ModifyAbility{

    public bool modify;
    public int healthForOn;
    public int healthForOff;
    public int healthForDamage;
    public int healthForSpeed;
    public int healthForCooldown;
}
public class Ability {

    protected Character attacker;
    public bool on = true;

    private bool _requireCarry;
    protected int _charStates;
    
    protected tk2dSpriteAnimator animator;
    protected tk2dSpriteAnimationClip animClip;
    public bool durationChanged;

    /// <summary>
    /// A value of -1 marks that Start or Finish has not run yet.
    /// </summary>
    protected float _startTime = -1;
    protected float _finishTime = -1;

    /// <summary>
    /// Only read while durationChanged is true, by both duration and Start; DoReset clears the
    /// flag, so the clip's own fps applies again.
    /// </summary>
    protected float newFPS;
    protected float cooldown;

    List<AudioClip> startSound;
    float startSoundVolumeMod;

    ParticleSystem _leftParticleEffect;
    ParticleSystem _rightParticleEffect;
    float _particleDelay;

    public ModifyAbility modifyAbility;

    public int slowFrameStart;
    public int slowFrameEnd;

    public float slowTime;

    private int autoGuardFrameStart;
    private int autoGuardFrameEnd;

    public bool autoGuard;

    /// <summary>
    /// For a special ability the saved unlock state from SaveManager replaces the component's on
    /// flag. An unknown animation name is only logged, and construction carries on.
    /// </summary>
    public Ability(AbilityComponent component, Character newAttacker, tk2dSpriteAnimator newAnimator)
    {
        on = component.on;
        attacker = newAttacker;
        if(component.specialAbility)
            on = SaveManager.hasAbilities(component.animationName);
        animator = newAnimator;

        animClip = animator.GetClipByName(component.animationName);

        if (animClip == null)
        {
            Debug.LogError(component.gameObject + " has invalid animation name. Please check ability components");
        }

        // Copying into a new list lets the single startSound join the startSounds pool without
        // altering the component's array.
        startSound = new List<AudioClip>(component.startSounds);
        if (component.startSound != null)
            startSound.Add(component.startSound);
        startSoundVolumeMod = component.startSoundVolumeMod;

        cooldown = component.cooldown;
        _requireCarry = component.requireCarry;

        _leftParticleEffect = component.leftParticleEffect;
        _rightParticleEffect = component.rightParticleEffect;
        _particleDelay = component.particleDelay;

        modifyAbility = component.modifyAbility;

        slowFrameStart = component.slowFrameStart;
        slowFrameEnd = component.slowFrameEnd;
        slowTime = component.slowTime;

        autoGuardFrameStart = component.autoGuardFrameStart;
        autoGuardFrameEnd = component.autoGuardFrameEnd;
    }

    protected bool requireCarry
    {
        get { return _requireCarry; }
    }
    public int charStates
    {
        get { return _charStates; }
    }

    public string animName
    {
        get { return animClip.name; }
    }
    public float duration
    {
        get
        {
            // The clip length in seconds: a 12 fps clip with 6 frames gives 0.5.
            if (durationChanged)
            {
                return animClip.frames.Length / newFPS;
            }
            return animClip.frames.Length / animClip.fps;
        }
    }
    public float startTime
    {
        get { return _startTime; }
    }
    public float finishTime
    {
        get { return _finishTime; }
    }

    public ParticleSystem leftParticleEffect
    {
        get { return _leftParticleEffect; }
    }
    public ParticleSystem rightParticleEffect
    {
        get { return _rightParticleEffect; }
    }
    public float particleDelay
    {
        get { return _particleDelay; }
    }

    public virtual void Update()
    {
	    
    }

    public virtual void FixedUpdate()
    {

    }

    /// <summary>
    /// The start time is taken before the clip plays. A changed duration replays from frame 0 at
    /// newFPS. A guard start frame of 0 raises autoGuard here instead of waiting for
    /// AdjustAutoGuard.
    /// </summary>
    public virtual void Start()
    {
        _startTime = Time.time;
        if(durationChanged)
        {
            animator.Play(animClip, 0, newFPS);
        }
        else
        {
            animator.Play(animClip);
        }
        if (autoGuardFrameStart == 0)
            autoGuard = true;
    }

    /// <summary>
    /// Clearing autoGuard here ends the guard even when autoGuardFrameEnd was never reached.
    /// </summary>
    public virtual void Finish()
    {
        _finishTime = Time.time;
        autoGuard = false;
    }

    //sub class should return 0 (Normal),1 (FINISH), or 2 (CONTINUE) depending on desired outcome
    //in Character Class.
    public virtual int ChangedFrameHandler(int frame)
    {
        return (int)ACT_RESULT.NORMAL;
    }

    //Checks if the Ability is wanted
    //returns true if ability should play, 
    //false otherwise
    public virtual bool CheckAbilIntent()
    {
        return true;
    }

    //checks if the Ability is valid at the start
    //returns true if Ability should play,
    //false otherwise
    public virtual bool CheckAbilIsValid()
    {
        return true;
    }

    //checks if Ability is still valid
    //returns true if Ability SHOULD continue playing,
    //false otherwise
    public virtual bool CheckAbilIsStillValid()
    {
        return true;
    }

    public virtual void PlaySound()
    {
        // The int overload of Random.Range excludes its maximum, so with 3 clips the index is 0, 1
        // or 2.
        if (startSound.Count > 0)
        {
            AudioManager.PlaySound(startSound[UnityEngine.Random.Range(0, startSound.Count)], startSoundVolumeMod, attacker.transform);
        }
    }

    //Used in CHARACTER.cs Items Changed Frame Modifying
    public void AdjustAutoGuard(int frame)
    {
        if (frame == autoGuardFrameStart)
            autoGuard = true;
        if (frame == autoGuardFrameEnd)
            autoGuard = false;
    }
    public virtual void Modify(AbilityModType modType, params object[] parameters)
    {
        // The base class reacts only when modType holds every bit of AbilityModType.defaults; any
        // other modification is ignored here.
        if (Masks.MaskContainsAll(modType, AbilityModType.defaults))
        {
            DoReset();
        }
        
    }

    public virtual void DoReset()
    {
        //needs to be in each of the nested class for resetting
        durationChanged = false;

    }
}
