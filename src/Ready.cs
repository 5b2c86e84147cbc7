/*
 * Ready stance held between actions. Start may swap in a random clip from the configured names and
 * adds heavy drag to bring the character to rest; Finish unlocks it and removes the drag. Players
 * and other characters use different validity rules, and non-players may also stay ready during a
 * special pause.
 */
using UnityEngine;
using System.Collections.Generic;

public class Ready : Ability{
	List<string> altAnimationName;
	
	public Ready( ReadyComponent component, Character attacker, tk2dSpriteAnimator animator )
	: base( component, attacker, animator ){
		_charStates = (int)CharState.ready;
		altAnimationName = component.alternativeAnimationName;
		// The main animation joins the alternatives, so two or more entries mean a random choice
		// in Start.
		altAnimationName.Add( component.animationName );
	}
	
	public override void Start(){
		if( altAnimationName.Count > 1 ){
			// The clip is set before base.Start, so that call sees the chosen clip.
			animClip = animator.GetClipByName( altAnimationName[ Random.Range( 0, altAnimationName.Count ) ] );
		}
		base.Start();
		attacker.clearVelFirst = true;
		// Drag of 5 while ready slows the character; Finish sets it back to 0.
		attacker.rigidbody.drag = 5;
		attacker.collider.material = attacker.physMaterialStandard;
	}
	
	public override void Finish(){
		base.Finish();
		attacker.locked = false;
		attacker.rigidbody.drag = 0;
	}
	
	public override bool CheckAbilIsValid(){
		
		if( attacker as Player ) {

			return !attacker.hitTaken &&
					 !attacker.isHeld &&
					 attacker.grounded &&
					 ( !requireCarry || attacker.isCarrying );
		}
		
		// && binds tighter than ||, so IsSpecialPause on its own makes a non-player valid.
		return !attacker.hitTaken &&
				 !attacker.isHeld &&
				 attacker.grounded &&
				 ( !requireCarry || attacker.isCarrying ) || 
				 attacker.IsSpecialPause();
	}
	
	public override bool CheckAbilIsStillValid(){
		
		if( attacker as Player ) {
		
			// The listed states are joined with ^; for distinct bit flags that is their union, so
			// any of them becoming intended and valid ends Ready.
			return !Masks.MaskContainsAny( attacker.abilIntentAndValidMask,
											CharState.move ^
											CharState.jump ^
											CharState.attack ^
											CharState.attackHeavy ^
											CharState.attackThrow ^
											CharState.pickup ^
											CharState.pickupAttack ^
											CharState.parry
											);
		}
		
		return !Masks.MaskContainsAny( attacker.abilIntentAndValidMask,
										CharState.attack ^
										CharState.reaction ^
										CharState.stun ^
										CharState.special ) ||
				attacker.IsSpecialPause();
	}
}
