/*
 * Applies a configured set of changes to the level's camera controller, plus two to the player's
 * target break distance, each time it is triggered. Each setting is guarded by its own flag, so
 * unflagged ones leave the controller as it is. Clears and resets run before the matching sets for
 * focus and min and max distance, but alterOffset runs before resetOffset, so if both are set the
 * reset wins.
 */
using UnityEngine;

public class CameraAction : Action
{
    CameraController cc;

    public bool clearPrimaryFocus = false;
    public bool modifyPrimaryFocus = true;
    public GameObject primaryFocusObject = null;
    public bool clearSecondaryFocus = false;
    public bool modifySecondaryFocus = true;
    public GameObject[] secondaryFocusObjects = null;
    public bool modifyMoveSpeed = true;
    public float moveSpeed = -1;
    public bool lockFocus = false;
    public bool modifyLockFocus = true;
    public bool resetTargetDistance = false;
    public bool alterTargetDistance = false;
    public float targetDistance = 10.0f;
    public bool resetMinDistance = false;
    public bool alterMinDistance = false;
    public float minDistance = 9;
    public bool resetMaxDistance = false;
    public bool alterMaxDistance = false;
    public float maxDistance = 28;
    public bool resetOffset = false;
    public bool alterOffset = false;
    public Vector3 offset;
	public bool modifyUseRegion = false;
	public bool useRegion = false;
	public bool modifyRegion = false;
	public bool resetAfterTime = false;
	public float resetTime = 0;
    public CameraRegion region = null;

    public float shakeStrength = 0;
    public float shakeDuration = 0;

    public override void TakeAction(Trigger t)
    {
        Debug.Log(gameObject.name);
		base.TakeAction(t);
        cc = Level.instance.camController;
        // The focus lock is released on every trigger and stays off unless modifyLockFocus
        // reapplies lockFocus below.
        cc.lockFocus = false;
        if (clearPrimaryFocus)
        {
            cc.primaryFocusObject = null;
        }

        // modifyPrimaryFocus defaults to true, so with no object assigned this passes null to
        // SetPrimaryFocus.
        if (modifyPrimaryFocus)
        {
            cc.SetPrimaryFocus(primaryFocusObject);
        }

        if (clearSecondaryFocus)
        {
            cc.ClearSecondaryFocus();
        }

        // Null entries are logged and skipped; the rest are added to whatever secondary focus
        // remains after the optional clear.
        if (modifySecondaryFocus && secondaryFocusObjects != null)
        {
            foreach (GameObject obj in secondaryFocusObjects)
            {
                if (obj != null)
                {
                    cc.AddSecondaryFocus(obj);
                } // end if
                else
                {
                    Debug.LogError(this + " has null secondary focus");
                }
            }
        }

        if (alterOffset)
        {
            cc.offset = offset;
        }

        // The default moveSpeed of -1 leaves the camera's speed as it is.
        if (modifyMoveSpeed && moveSpeed >= 0)
        {
            cc.moveSpeed = moveSpeed;
        }

        if (modifyLockFocus)
        {
            cc.lockFocus = lockFocus;
        }

        if (resetTargetDistance)
        {
            Player.instance.ResetTargetBreakDistance();
        }

        if (alterTargetDistance)
        {
            Player.instance.targetBreakDistance = targetDistance;
        }

        if (resetMinDistance)
        {
            cc.ResetMinDistance();
        }

        if (alterMinDistance)
        {
            cc.minimumDistance = minDistance;
        }

        if (resetMaxDistance)
        {
            cc.ResetMaxDistance();
        }

        if (alterMaxDistance)
        {
            cc.maximumDistance = maxDistance;
        }

        if (resetOffset)
        {
            cc.ResetOffset();
        }
		if (modifyUseRegion)
		{
			cc.useRegion = useRegion;
		}
		if (modifyRegion)
		{
            cc.currentRegion = region;
		}
		// Stores both the delay and the time of this trigger on the controller.
		if (resetAfterTime)
		{
			cc.resetTime = resetTime;
			cc.resetStartTime = Time.time;
		}
        // A shake is only added for a positive duration; the strength is passed as given.
        if (shakeDuration > 0)
        {
            cc.AddShake(shakeStrength, shakeDuration);
        }
    }// end TakeAction

    public override void OnGizmos()
    {
        Gizmos.DrawIcon(transform.position, "CameraActionIcon");
    }

}
