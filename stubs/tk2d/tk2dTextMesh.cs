// Stand-in for 2D Toolkit (tk2d): a plain headless replacement, not the package.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    [SerializeField] string _text = "";

    public string text { get { return _text; } set { _text = value; } }

    // The package rebuilds its mesh here; nothing is drawn in this stand-in.
    public void Commit() { }
}
