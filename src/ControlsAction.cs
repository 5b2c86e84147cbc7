/*
 * When modifyKeysActive is set, triggering writes keysActive into the static Keys.active flag; the
 * editor shows an icon at this object.
 */
using UnityEngine;

public class ControlsAction : Action
{
    public bool modifyKeysActive = false;
    public bool keysActive = true;

    public bool modiftSwipeActive = false;
    public bool swipeActive = true;

    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);

        if (modifyKeysActive)
        {
            Keys.active = keysActive;
        }
    }


    public override void OnGizmos()
    {
        Gizmos.DrawIcon(transform.position, "ControlsActionIcon.png");
    }
}
