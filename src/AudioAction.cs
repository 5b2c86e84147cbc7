/*
 * Plays one clip through AudioManager when triggered: as music when sType is music, or as a sound
 * at this object's position, looping if loopSound is set.
 */
using UnityEngine;

public class AudioAction : Action
{
    public enum soundType { sound, music };
    public soundType sType = soundType.sound;
    public bool loopSound = false;
    public AudioClip clip;
    [Range(0f, 1f)]
    public float volume = 1f;

    public override void TakeAction(Trigger t)
    {
        base.TakeAction(t);
        if (sType == soundType.music) {     AudioManager.PlayMusic(clip, volume); }
        if (sType == soundType.sound) {     AudioManager.PlaySound(clip, volume, transform.position, loopSound); }
    }
	
} // end AudioAction
