/*
 * Inspector settings and factory for JumpOff, adding the wall probe's length, height offset and
 * layers.
 */
using UnityEngine;

public class JumpOffComponent : JumpComponent
{
	public bool drawCheckGizmo;

	public float distanceToWall = 0.6f;

	public float checkPoint;

	public LayerMask checkLayers;

	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new JumpOff(this, attacker, animator);
	}

	protected override void OnDrawGizmos()
	{
		if (drawCheckGizmo)
		{
			Gizmos.color = Color.blue;
			// The gizmo shows the probe toward +x only, while CheckAbilIsValid casts toward the
			// held direction.
			Gizmos.DrawRay(new Vector3(base.transform.position.x, base.transform.position.y + checkPoint, 0f), new Vector3(distanceToWall, 0f, 0f));
		}
	}
}
