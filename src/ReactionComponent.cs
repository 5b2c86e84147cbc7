using UnityEngine;

/// <summary>
/// Editor settings for Reaction; the ability object comes from the base class.
/// </summary>
public class ReactionComponent : AbilityComponent{
	public StimulusType[] validStimuliTypes;
	
	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator ){
		return base.GetAbilObject( attacker, animator );
	}
}
