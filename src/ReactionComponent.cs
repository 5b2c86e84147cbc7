using UnityEngine;

/// <summary>
/// Editor settings for Reaction.
/// </summary>
public class ReactionComponent : AbilityComponent{
	public StimulusType[] validStimuliTypes;
	
	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator ){
		return new Reaction( this, attacker, animator );
	}
}
