/*
 * AbilityComponent keeps the inspector settings for one ability, and GetAbilObject turns them into
 * a runtime Ability. That Ability's constructor copies the settings it needs. Subclasses override
 * GetAbilObject to build their own Ability types.
 */
using UnityEngine;

public class AbilityComponent : MonoBehaviour {

    public int priority;
    public bool on = true;
    public string animationName = "default";
    public float cooldown = -1;

    public bool specialAbility;

    //Sound stuffs
    public AudioClip startSound;
    public AudioClip[] startSounds;
    public float startSoundVolumeMod = 1f;

    public bool showGizmos;

    public bool requireCarry;

    public ParticleSystem leftParticleEffect;
    public ParticleSystem rightParticleEffect;
    public float particleDelay;

    public ModifyAbility modifyAbility;

    /// <summary>
    /// The component passes itself, so the Ability's constructor reads these fields when the call
    /// is made.
    /// </summary>
    public virtual Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
    {
        return new Ability(this, attacker, animator);
    }

    public float slowTime = 1f;//should be between 0 and 1f
    public int slowFrameStart = -1;//the frame at which slow should begin (-1 is no slowmotion)
    public int slowFrameEnd = -1; //the frame slow motion ends

    /// <summary>
    /// Left at -1, neither bound matches a frame in AdjustAutoGuard.
    /// </summary>
    public int autoGuardFrameStart = -1;
    public int autoGuardFrameEnd = -1;

    /// <summary>
    /// Spheres of radius 0.1 mark the left (yellow) and right (green) particle effect positions
    /// while showGizmos is on.
    /// </summary>
    protected virtual void OnDrawGizmos()
    {
        if (showGizmos)
        {
            Gizmos.color = Color.yellow;
            if(leftParticleEffect != null)
                Gizmos.DrawSphere(leftParticleEffect.transform.position,0.1f);

            Gizmos.color = Color.green;
            if(rightParticleEffect != null)
                Gizmos.DrawSphere(rightParticleEffect.transform.position,0.1f);


        }
    }

}
