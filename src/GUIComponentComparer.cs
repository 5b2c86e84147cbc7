/*
 * Orders GUI components ascending by focusOrder and treats a null argument as equal.
 */
using UnityEngine;
using System.Collections.Generic;


public class GUIComponentComparer : IComparer<GUIComponent>
{
    public int Compare(GUIComponent x, GUIComponent y)
    {
        if (x == null || y == null)
        {
            return 0;
        }
        if (x.focusOrder > y.focusOrder)
        {
            return 1;
        }
        else if (x.focusOrder < y.focusOrder)
        {
            return -1;
        }

        return 0;
    }
}
