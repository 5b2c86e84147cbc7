/*
 * When triggered, sets every listed GUI component active or inactive if modifyActive is set, then,
 * if refreshFocus is set, asks GUIManager to refresh focus after those changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIAction : Action
{
    public List<GUIComponent> guiComponents = new List<GUIComponent>();

    public bool refreshFocus = false;
    public bool modifyActive = false;
    public bool activeState = true;

    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);

        foreach (GUIComponent component in guiComponents)
        {
            if (modifyActive)
                component.SetActive(activeState);
        }

        if (refreshFocus)
        {
            GUIManager.RefreshFocus();
        } 
    }
}
