using UnityEngine;

/*! \brief CharState.reaction.
 * This class is not to be treated as an attack in the AttackComponent sense.
 * It is used for all reaction types except the following types, which 
 * should be their own differentiated attacks:
 * 	StimulusType.airHit
 * 	StimulusType.windUp
 * 	StimulusType.special
 * 	StimulusType.beenUp
 * 	StimulusType.hitGround
 * 
 * Be sure the animation does NOT have a root motion yet, or it will never
 * finish. SetHitAnimation will change this for the particular animation.
 */
public class Reaction : Ability{
	/// <summary>
	/// Bit mask of stimulus types this reaction answers to; zero when none are set.
	/// </summary>
	protected int stimuliTypeMask;
	public Reaction( ReactionComponent component,
					Character attacker, 
					tk2dSpriteAnimator animator )
	:base( component, attacker, animator ){
		_charStates = (int)CharState.reaction;
		stimuliTypeMask = 0;
		if( component.validStimuliTypes != null ){
			foreach( StimulusType type in component.validStimuliTypes ){
				stimuliTypeMask |= (int)type;
			}
		}
	}

	public int validStimulusTypes{ get{ return stimuliTypeMask; } }

	// A stimulus queues the reaction once; starting it takes the request back.
	public override void Start(){
		base.Start();
		attacker.nextAbilStateMask &= ~_charStates;
	}
}
