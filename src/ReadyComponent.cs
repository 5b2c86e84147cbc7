/*
 * Inspector settings for Ready, whose constructor adds the main animation name to this list.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReadyComponent : AbilityComponent{
	public List<string> alternativeAnimationName;
	
	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator ){
		return new Ready( this, attacker, animator );
	}
}
