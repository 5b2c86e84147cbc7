/*
 * Inspector settings for PileDriverAttack, with an optional editor gizmo showing the grab point
 * and grab angle.
 */
using UnityEngine;

public class PileDriverAttackComponent : AttackComponent{
	public float smashDownForce;
	
	public int grabFrame;
	public bool drawGrabGizmos;
	public Vector3 grabPoint = new Vector3(0,0,0);
	public float grabAngle;
	public string victimLayer;
	
	public override Ability GetAbilObject( Character attacker, tk2dSpriteAnimator animator ){
		return new PileDriverAttack( this, attacker, animator );
	}
	
	/// <summary>
	/// Draws a red sphere of radius 0.5 at grabPoint in this object's space and a magenta unit ray
	/// at grabAngle degrees; 90 points straight up. Unlike GetGrabPoint, the gizmo is neither
	/// mirrored by facing nor lowered by a victim's height.
	/// </summary>
	protected override void OnDrawGizmos(){
		base.OnDrawGizmos();
		
		if( drawGrabGizmos ){
			Gizmos.color = Color.red;
			Vector3 worldGrab = transform.localToWorldMatrix.MultiplyPoint3x4( grabPoint );
			
			Gizmos.DrawWireSphere( worldGrab, 0.5f );
			
			Gizmos.color = Color.magenta;
			Gizmos.DrawRay( worldGrab, new Vector3( Mathf.Cos( grabAngle * Mathf.Deg2Rad ), Mathf.Sin( grabAngle * Mathf.Deg2Rad ) ) );
		}
	}
}
