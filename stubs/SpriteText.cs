// Stand-in for SpriteText, a text sprite from a GUI package: a plain headless replacement, not the
// package. Nothing is drawn; the settings are only kept.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
    public float kerning;
    public float spaceSize = 0.1f;
    public bool centerered;
    public string animPrefix = string.Empty;

    public string text = string.Empty;

    public virtual void Start()
    {
    }
}
