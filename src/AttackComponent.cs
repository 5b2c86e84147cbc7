/*
 * Editor-side settings for one attack, stored as public fields. GetAbilObject builds an Attack
 * that copies most of them in its constructor, while filters are initialised and referenced there.
 * OnDrawGizmos previews the fist spheres in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackComponent : AbilityComponent
{
	public static int maxComboLevel = 5;
	public List<HitFilter> filters = new List<HitFilter>();
	public Keys.InputDir inputDirection = Keys.InputDir.right;
	public List<int> attackFrames = new List<int>();
	public bool validDuringCombo = true;
	public bool validOutOfCombo = true;
	/// <summary>
	/// Inclusive [min, max] on attackCycleCount, with -1 leaving a side open.
	/// </summary>
	public int[] comboLevelRange = new int[2];
	public AttackPushMode pushMode;
	/// <summary>
	/// xyz is a local offset and w is the sphere radius.
	/// </summary>
	public List<Vector4> fists = new List<Vector4>();
	public bool showFistsGizmos;
	public bool flipFacingOnFinished;
	public bool onlyValidIfHits;
	public bool onlyValidIfTargetHit;
	public bool validInAir = true;
	public bool validOnGround = true;
	public LayerMask losCheckLayers = (LayerMask)(-2147475456);
	public AudioClip strikeSound;
	public AudioClip[] strikeSounds;
	public float strikeSoundVolumeMod = 1f;
	public bool shakeCamAlways;
	public bool shakeCamOnHit;
	public float shakeStrength = 0.1f;
	public float shakeTime = 0.2f;
	public bool tauntAfterFinished;
	public float pullSpeed = 5f;
	public int strikeCount = 1;

	public AttackComponent()
	{
	}

	public override Ability GetAbilObject(Character attacker, tk2dSpriteAnimator animator)
	{
		return new Attack(this, attacker, animator);
	}

	protected override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
		if (showFistsGizmos)
		{
			Gizmos.color = Color.blue;
			// Previewed without facing mirroring, so this shows the unflipped side.
			foreach (Vector4 fist in fists)
			{
				Gizmos.DrawWireSphere(base.transform.localToWorldMatrix.MultiplyPoint3x4(new Vector3(fist.x, fist.y, fist.z)), fist.w);
			}
		}
	}
}
