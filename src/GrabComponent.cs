/*
 * Inspector settings and factory for Grab. When enabled, it draws the grab point and the direction
 * of its extra rotation in the editor.
 */
using System;
using UnityEngine;

public class GrabComponent : AttackComponent
{
	public bool requireStunnedVictim;

	public int leadUpEndFrame;

	public float moveVictimDuration;

	/// <summary>
	/// xyz is the local offset of the hold point (x is mirrored by facing in Grab); w is the extra
	/// z rotation in degrees.
	/// </summary>
	public Vector4 grabPoint;

	public bool drawGrabPointGizmos;

	public AnimationCurve moveVictimCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new Grab(this, attacker, animator);
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		if (drawGrabPointGizmos)
		{
			Gizmos.color = Color.red;
			Vector3 vector = base.transform.localToWorldMatrix.MultiplyPoint3x4(new Vector3(grabPoint.x, grabPoint.y, grabPoint.z));
			Gizmos.DrawWireSphere(vector, 0.2f);
			Gizmos.color = Color.magenta;
			// The ray points along the w angle: 0 points along +x, 90 along +y.
			Gizmos.DrawRay(vector, new Vector3(Mathf.Cos(grabPoint.w * ((float)Math.PI / 180f)), Mathf.Sin(grabPoint.w * ((float)Math.PI / 180f))));
		}
	}
}
