/*
 * Inspector settings for Dead, plus an editor gizmo that previews where the replacement object
 * will appear.
 */
using UnityEngine;

public class DeadComponent : AbilityComponent
{
	/// <summary>
	/// Negative disables the corpse fade in Dead.Update.
	/// </summary>
	public float corpseTime = -1.0f;
	public float fadeTime = 1.0f;
	public int airDeathFrame;
	public bool replaceWithObject;
	public DeadReplacement replacementObject;
	public bool drawReplacePointGizmo;
	//pos of note in front of character in char forward-facing space, rotated
	public Vector4 replacePoint;
	
	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new Dead(this, attacker, animator);
	}
	
	protected override void OnDrawGizmos()
	{
		if(drawReplacePointGizmo)
		{
			Gizmos.color = Color.red;
			// The gizmo shows the offset without facing mirroring, as it appears when facing
			// right.
			Vector3 pvW = transform.localToWorldMatrix.MultiplyPoint3x4(new Vector3(replacePoint.x, replacePoint.y, replacePoint.z));
			Gizmos.DrawWireSphere(pvW, 0.2f);
			Gizmos.color = Color.magenta;
			// Draws a unit ray at angle w degrees in the XY plane, the rotation Dead applies to
			// the replacement object.
			Gizmos.DrawRay(pvW, new Vector3(Mathf.Cos(replacePoint.w * Mathf.Deg2Rad), Mathf.Sin(replacePoint.w * Mathf.Deg2Rad), 0));
		}
	}
}
