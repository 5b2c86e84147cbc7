/*
 * On Start, the clip is handed to AudioManager as music, as a sound placed at this transform, or
 * as both when both flags are set.
 */
using UnityEngine;

public class SCMAudioSource : MonoBehaviour
{
    public bool isMusic = false;
    public bool isSound = false;

    public bool loopSound = false;

    public AudioClip clip;

    [Range(0.0F, 1.0F)]
    public float volume = 1.0F;

	// Use this for initialization
	void Start ()
	{
	    if (isMusic)
	        AudioManager.PlayMusic(clip, volume);

        if (isSound)
            AudioManager.PlaySound(clip,volume,transform,loopSound);
	}
}
