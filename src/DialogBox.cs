using UnityEngine;

/// <summary>
/// One box of a dialog: the speaker's frame (a sprite or clip name), the localization key, and
/// the text, which ActiveDialog fills from the key at start.
/// </summary>
[System.Serializable]
public class DialogBox
{
    public string frame;
    public string key;
    public string text;

    public DialogBox()
    {
    }

    public DialogBox(string frame, string text)
    {
        this.frame = frame;
        this.text = text;
    }
}
