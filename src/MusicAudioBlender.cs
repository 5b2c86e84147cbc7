/*
 * Several music tracks play in layers, and their volume and pitch are blended through named
 * properties. Each track has its own AudioSource on the blender's GameObject. Awake sets the
 * static instance, maps the properties by name, initialises each track and takes the volume cap
 * from the MusicVolume setting. Start applies each property's stored weight as a timed fade, then
 * plays the tracks unless music is off. A weight reaches a track through the MusicBlendLink with
 * the matching property name, whose curves map the weight to target volume and pitch. Update moves
 * every running fade forward each frame.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MusicAudioTrack{

	public string name;
	private AudioSource _source;

	[SerializeField]
	private float _volume;
	[SerializeField]
	private float _pitch;
	[SerializeField]
	private bool _loop;

	public AudioClip clip;

	/// <summary>
	/// An elapsed value of -1 means no fade is running; the Fade methods set it to 0 and Update
	/// resets it to -1 when the fade ends.
	/// </summary>
	private float volumeFadeDuration;
	private float volumeFadeElapsed;
	private float volumeFadeStart;
	private float volumeFadeTarget;

	private float pitchFadeDuration;
	private float pitchFadeElapsed;
	private float pitchFadeStart;
	private float pitchFadeTarget;

	public List<MusicBlendLink> blendPropertyLinks = new List<MusicBlendLink>();
	/// <summary>
	/// Built in Init from blendPropertyLinks and keyed by the linked property's name, so two links
	/// to the same name make Dictionary.Add throw.
	/// </summary>
	public Dictionary<string,MusicBlendLink> blendPropertyMap = new Dictionary<string, MusicBlendLink>();

	public AudioSource source{get{ return _source; }}
	/// <summary>
	/// The setter writes the raw value to the source without MusicVolume scaling.
	/// </summary>
	public float volume{
		get{ return _volume; }
		set{ _volume = value; if(source != null) source.volume = value; }
	}
	public float pitch{
		get{ return _pitch; }
		set{ _pitch = value; if(source != null) source.pitch = value; }
	}
	public bool loop{
		get{ return _loop; }
		set{ _loop = value; if(source != null) source.loop = value; }
	}
	/// <summary>
	/// Must run after MusicAudioBlender.instance is set, because the source is added to the
	/// instance's GameObject; Awake does this.
	/// </summary>
	public void Init(){
		_source = MusicAudioBlender.instance.gameObject.AddComponent<AudioSource>();
		// MusicVolume is the 0-100 setting of the music options; for example a track volume of 0.8
		// with a setting of 50 plays at 0.4.
		float vol = SteamPlayerPrefs.GetInt("MusicVolume",100);
		source.volume = volume * vol/100;
        source.pitch = pitch;
		source.clip = clip;
		source.loop = loop;
		source.ignoreListenerVolume = true;

		source.dopplerLevel = 0f;
		source.spread = 180;
		source.rolloffMode = AudioRolloffMode.Linear;
		source.minDistance = 0;
		source.maxDistance = 500;

		volumeFadeElapsed = -1;
		pitchFadeElapsed = -1;
		if(SteamPlayerPrefs.GetInt("Music",1) == 0){
			source.playOnAwake = false;
		}
		foreach(MusicBlendLink link in blendPropertyLinks){
			blendPropertyMap.Add(link.property.name,link);
		}
	}

	public void Update(){
		if(volumeFadeElapsed >= 0){
			// The fade stops early once volume leaves 0..overallVolumeRange[1], which is the
			// MusicVolume setting divided by 100, so a fade target above that setting is cut off.
			if(volumeFadeElapsed <= volumeFadeDuration && 
				volume >= 0 && volume <= MusicAudioBlender.instance.overallVolumeRange[1]){
				// The volume setter writes the faded value straight to the source, so the
				// MusicVolume scaling from Init is applied again afterwards.
				volume = Mathf.Lerp(volumeFadeStart,volumeFadeTarget,volumeFadeElapsed/volumeFadeDuration);
				source.volume = volume * MusicAudioBlender.instance.overallVolumeRange[1];
				volumeFadeElapsed += Time.deltaTime;
			}else{
				volumeFadeElapsed = -1;
			}
		}
		// Example: a 1 s fade from pitch 1 to 0.5 gives 0.75 at 0.5 s elapsed; the first Update
		// after the duration ends the fade.
		if(pitchFadeElapsed >= 0){
			if(pitchFadeElapsed <= pitchFadeDuration){
				pitch = Mathf.Lerp(pitchFadeStart,pitchFadeTarget,pitchFadeElapsed/pitchFadeDuration);
				pitchFadeElapsed += Time.deltaTime;
			}else{
				pitchFadeElapsed = -1;
			}
		}
	}

	public void Play(){
		source.Play();
	}
	public void Pause(){
		source.Pause();
	}
	public void Stop(){
		source.Stop();
		volumeFadeElapsed = -1;
		pitchFadeElapsed = -1;
	}

	/// <summary>
	/// Matches by reference, not by name, and returns null when no link uses the property.
	/// </summary>
	public MusicBlendLink GetLink(MusicBlendProperty property){
		foreach(MusicBlendLink link in blendPropertyLinks){
			if(link.property == property){
				return link;
			}
		}
		return null;
	}

	/// <summary>
	/// The fade starts from the current stored volume, and the next Update begins applying it.
	/// </summary>
	public void FadeVolumeTo(float duration, float targetVolume){
		volumeFadeDuration = duration;
		volumeFadeStart = volume;
		volumeFadeTarget = targetVolume;
		volumeFadeElapsed = 0f;
	}
	/// <summary>
	/// Unknown names and links with affectVolume off are ignored with no error.
	/// </summary>
	public void SetVolumeBlend(string property, float weight){
		if(blendPropertyMap.ContainsKey(property) &&
			blendPropertyMap[property].affectVolume){
			volume = blendPropertyMap[property].volumeCurve.Evaluate(weight);
		}
	}
	public void SetVolumeBlend(string property, float weight, float duration){
		if(blendPropertyMap.ContainsKey(property) &&
			blendPropertyMap[property].affectVolume){
			FadeVolumeTo(duration,blendPropertyMap[property].volumeCurve.Evaluate(weight));
		}
	}
	public void FadePitchTo(float duration, float targetPitch){
		pitchFadeDuration = duration;
		pitchFadeStart = pitch;
		pitchFadeTarget = targetPitch;
		pitchFadeElapsed = 0f;
	}
	/// <summary>
	/// The curve is evaluated at the weight, and the pitch setter applies the result to the source
	/// at once, with no fade.
	/// </summary>
	public void SetPitchBlend(string property, float weight){
		if(blendPropertyMap.ContainsKey(property) &&
			blendPropertyMap[property].affectPitch){
			pitch = blendPropertyMap[property].pitchCurve.Evaluate(weight);
		}
	}
	public void SetPitchBlend(string property, float weight, float duration){
		if(blendPropertyMap.ContainsKey(property) &&
			blendPropertyMap[property].affectPitch){
			FadePitchTo(duration,blendPropertyMap[property].pitchCurve.Evaluate(weight));
		}
	}
}

[System.Serializable]
public class MusicBlendLink{
	public MusicBlendProperty property;
	public AnimationCurve volumeCurve;
	public AnimationCurve pitchCurve;
	public bool affectVolume = true;
	public bool affectPitch = true;

}

[System.Serializable]
public class MusicBlendProperty{
	public string name = "default";

	public float volumeBlendDuration = 1f;
	public float pitchBlendDuration = 1f;

	public float weight;
}

public class MusicAudioBlender : MonoBehaviour {
	/// <summary>
	/// Set with FindObjectOfType, so every blender in a scene points to the same one.
	/// </summary>
	public static MusicAudioBlender instance;
	public bool created = false;

	public bool playOnStart = true;
	protected bool _isPlaying = false;

	private AudioSource audio;
	public bool isPlaying{get{ return _isPlaying; }}

	public float[] overallVolumeRange = {0,5};
	public float[] overallPitchRange = {0,5};

	public List<MusicAudioTrack> tracks = new List<MusicAudioTrack>();

	public List<MusicBlendProperty> blendProperties = new List<MusicBlendProperty>();
	protected Dictionary<string,MusicBlendProperty> blendPropertyMap = new Dictionary<string, MusicBlendProperty>();

	/// <summary>
	/// Track Init and the property map depend on instance, so instance must be assigned first.
	/// </summary>
	void Awake(){
		instance = FindObjectOfType(typeof(MusicAudioBlender)) as MusicAudioBlender; 
		audio = GetComponent<AudioSource>();
		if(audio == null){
			audio = gameObject.AddComponent<AudioSource>();
		}
		foreach(MusicBlendProperty prop in blendProperties){
			blendPropertyMap.Add(prop.name,prop);
		}
		foreach(MusicAudioTrack track in tracks){
			track.Init();
		}

		int val = SteamPlayerPrefs.GetInt("MusicVolume",100);
		// This is the upper volume bound used by track fades; MusicVolume 100 gives 1.0.
		overallVolumeRange[1] = val / 100.0f;
	}
	/// <summary>
	/// Applying the weights through SetWeightBlend means the tracks fade to their starting levels
	/// instead of jumping.
	/// </summary>
	void Start(){
		foreach(MusicBlendProperty prop in blendProperties){
			SetWeightBlend(prop.name, prop.weight);
		}
		if(playOnStart == true && SteamPlayerPrefs.GetInt("Music",1) != 0){
			Play();
		}
	}
	
	public void Play(){
		foreach(MusicAudioTrack track in tracks){
			if(SteamPlayerPrefs.GetInt("Music",1) != 0) track.Play();
		}
		_isPlaying = true;
	}
	public void Pause(){
		foreach(MusicAudioTrack track in tracks){
			track.Pause();
		}
		_isPlaying = false;
	}
	public void Stop(){
		foreach(MusicAudioTrack track in tracks){
			track.Stop();
		}
		_isPlaying = false;
	}
	/// <summary>
	/// An unknown name changes nothing; otherwise the stored weight is updated so GetBlendWeight
	/// reflects it, and every track fades using the property's own durations.
	/// </summary>
	public static void SetWeightBlend(string propertyName, float weight){
		if(instance.blendPropertyMap.ContainsKey(propertyName)){
			instance.blendPropertyMap[propertyName].weight = weight;
			foreach(MusicAudioTrack track in instance.tracks){
				track.SetVolumeBlend(propertyName,weight,instance.blendPropertyMap[propertyName].volumeBlendDuration);
				track.SetPitchBlend(propertyName,weight,instance.blendPropertyMap[propertyName].pitchBlendDuration);
			}
		}
	}
	public static void SetWeightImmediate(string propertyName, float weight){
		if(instance.blendPropertyMap.ContainsKey(propertyName)){
			instance.blendPropertyMap[propertyName].weight = weight;
			foreach(MusicAudioTrack track in instance.tracks){
				track.SetVolumeBlend(propertyName,weight);
				track.SetPitchBlend(propertyName,weight);
			}
		}
	}
	/// <summary>
	/// Returns -1 for a name that is not in the map.
	/// </summary>
	public static float GetBlendWeight(string propertyName){
		return (!instance.blendPropertyMap.ContainsKey(propertyName)) ?
			-1:instance.blendPropertyMap[propertyName].weight;
	}

	/// <summary>
	/// Scans the list rather than the map, so it answers correctly even before Awake has built the
	/// map.
	/// </summary>
	public bool ContainsPropertyName(string name){
		foreach(MusicBlendProperty prop in blendProperties){
			if(prop.name == name){
				return true;
			}
		}
		return false;
	}
	public string[] GetBlendPropertyNames(){
		string[] names = new string[blendProperties.Count];
		for(int i=0; i < blendProperties.Count; i++){
			names[i] = blendProperties[i].name;
		}
		return names;
	}

	public void OnUpdate(){

	}

	public void Update()
	{
		foreach (MusicAudioTrack track in tracks) {
			track.Update();
		}
	}


	public static void FadeOutMusic(){
		for(float f = 0; f <=1.0f; f+= Time.deltaTime){
			instance.audio.volume = Mathf.Lerp(1.0f,0.0f,f);
		}
		// Each track fades to zero over one second through its own Update.
		foreach(MusicAudioTrack track in instance.tracks){
			track.FadeVolumeTo(1.0f, 0f);
		}
	}
	

}
