/*
 * Each frame writes the live state of chosen key codes and named axes into tk2d text meshes as
 * "name: value" labels, so input can be checked on screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class InputTest : MonoBehaviour
{
    [Serializable]
    public class InputMap
    {
        public tk2dTextMesh text;
        public KeyCode button;
        public string axis;
    }

    public List<InputMap> buttonList;
    public List<InputMap> axisList;

    void Update()
    {
        foreach (InputMap entry in buttonList)
        {
            entry.text.text = entry.button + ": " + Input.GetKey(entry.button);
            // Commit applies the new text to the mesh.
            entry.text.Commit();
        }

        foreach (InputMap entry2 in axisList)
        {
            entry2.text.text = entry2.axis + ": " + Input.GetAxis(entry2.axis);
            entry2.text.Commit();
        }
    }
}
