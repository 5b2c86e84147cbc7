/*
 * Inspector settings shared by both ram attacks; the supervisor component inherits every field and
 * only builds a RamAttackSupervisor instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class RamAttackComponent : AttackComponent{
	public LayerMask blockingLayers;
	public float ramSpeed;
	public float maxRamTime;
	public PhysicMaterial physMaterial;
	public List<int> effectFrames = new List<int>();
	/// <summary>
	/// Empty by default, which turns the ram effect off.
	/// </summary>
	public string effectName = string.Empty;

	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator ){
		return new RamAttack( this, attacker, animator );
	}
}

public class RamAttackSupervisorComponent : RamAttackComponent{
	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator ){
		return new RamAttackSupervisor( this, attacker, animator );
	}
}
