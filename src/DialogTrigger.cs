/*
 * Touches its trigger the first time a Player enters, then disables its own BoxCollider. DoReset
 * clears the flag and re-enables the collider so it can fire again.
 */
using UnityEngine;
using System.Collections.Generic;

public class DialogTrigger : Trigger
{
    private bool hasFired;
    public List<DialogBox> dialogBoxes;

    public override void DoReset()
    {
        base.DoReset();
        hasFired = false;
        BoxCollider child = GetComponent<BoxCollider>();
        child.enabled = true;
    }

    void OnTriggerEnter(Collider other)
    {
        Player component = other.gameObject.GetComponent<Player>();
        if (!hasFired && (component != null))
        {
            hasFired = true;
            BoxCollider child = GetComponent<BoxCollider>();
            child.enabled = false;
            Touch();
        }
    }

    /// <summary>
    /// Draws the DialogIcon gizmo in the editor at its position.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "DialogIcon");
    }
}
