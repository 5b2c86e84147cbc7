using UnityEngine;

/** 
 * This classes purpose is to modulate the volume, pitch and pan values.
 * To achieve this is sets random values throughout the given ranges @property Range property.
 * Time between changes and transition speed is also modulated.
 */
[RequireComponent(typeof(AudioSource))]
public class AudioModulator : Actor
{
	
	
	private AudioSource audio;
	
	/** The animation curves that will be sampled from. 
	 * Values are set when triggering a new adjustment.
	 */
	public AnimationCurve volumeCurve = AnimationCurve.EaseInOut(0f,0f,1f,1f);
	public AnimationCurve pitchCurve = AnimationCurve.EaseInOut(0f,0f,1f,1f);
	public AnimationCurve panCurve = AnimationCurve.EaseInOut(0f,0f,1f,1f);
	public AnimationCurve spreadCurve = AnimationCurve.EaseInOut(0f,0f,1f,1f);
	
	/** Determines the range of values that will be swung between, randomly, throughout playback. */
	public float[] volumeRange = {0.25f,0.5f};
	public float[] pitchRange = {0.8f,1};
	public float[] panRange = {0,1};
	public float[] spreadRange = {0,360};
	
	/** The range of time between adjustment changes, in seconds. */
	public float[] timeBetweenAdjustmentRange = {1f,10f};
	/** The range of time used for the adjustment duration, in seconds. */
	public float[] adjustmentDurationRange = {0.25f,1f};
	
	
	/** Current target change event's duration. */
	protected float timeToNextAdjustment = -1;
	/** Last timestamp of a target change event. */
	protected float lastAdjustmentTime = -1;
	/** Current transition duration */
	protected float adjustmentDuration = 1f;
	/** State of adjusting values for the transition. */
	protected float volumeAtAdjustment = -1;
	protected float pitchAtAdjustment = -1;
	protected float panAtAdjustment = -1;
	protected float spreadAtAdjustment = -1;
	/** Current adjustment targets */
	protected float targetVolume = -1;
	protected float targetPitch = -1;
	protected float targetPan = -1;
	protected float targetSpread = -1;
	
	/*
	 * Get the AudioSource to modulate.
	 */
	public override void Awake(){
	    // Awake is overridden without calling base.Awake, so any setup Actor does in its own Awake
	    // does not run for this component.
	    audio = GetComponent<AudioSource>();
	}

	public override void Update(){
		base.Update();

		//if music is disabled stop playback
		if(SteamPlayerPrefs.GetInt("Music",1) == 0){
			audio.playOnAwake = false;
			audio.Pause();
		}


		// for each adjustment type: take a random value within its range
		if(timeToNextAdjustment < 0 || lastAdjustmentTime < 0 || Time.time - lastAdjustmentTime >= timeToNextAdjustment){
			// The transition starts from whatever the source currently plays, so a new adjustment
			// continues smoothly from the previous value instead of jumping.
			volumeAtAdjustment = audio.volume;
			pitchAtAdjustment = audio.pitch;
			panAtAdjustment = audio.panStereo;
			spreadAtAdjustment = audio.spread;
			
			// Each range is read as [min, max], so every range array needs at least two entries.
			targetVolume = Random.Range(volumeRange[0],volumeRange[1]);
			targetPitch = Random.Range(pitchRange[0],pitchRange[1]);
			targetPan = Random.Range(panRange[0],panRange[1]);
			targetSpread = Random.Range(spreadRange[0],spreadRange[1]);
			
			adjustmentDuration = Random.Range(adjustmentDurationRange[0],adjustmentDurationRange[1]);
			// activate new
			timeToNextAdjustment = Random.Range(timeBetweenAdjustmentRange[0],timeBetweenAdjustmentRange[1]);
			
			lastAdjustmentTime = Time.time;
		}
		if(lastAdjustmentTime >= 0){
			// gather a ratio between the last timestamp of change: lastFrameChange,
			// and the adjustmentDuration.

			// transition time / adjustment duration 
			float ratioT = (Time.time - lastAdjustmentTime)/adjustmentDuration;
			audio.volume = Mathf.Lerp(volumeAtAdjustment,targetVolume,volumeCurve.Evaluate(ratioT));
			audio.pitch = Mathf.Lerp(pitchAtAdjustment,targetPitch,pitchCurve.Evaluate(ratioT));
			// panStereo only accepts -1 to 1, so the default {0,1} range pans from the centre to
			// the right.
			audio.panStereo = Mathf.Lerp(panAtAdjustment,targetPan,panCurve.Evaluate(ratioT));
			audio.spread = Mathf.Lerp(spreadAtAdjustment,targetSpread,spreadCurve.Evaluate(ratioT));

		}
	}
}
