/*
 * Offers scene-wide hit effects and camera shakes through a static instance set in Awake. Start
 * clones three enemy-hit and three pre-hit particle systems into pools and replaces
 * stickerPickupEffect with its own clone. The hit methods take a pooled effect, attach it to a
 * target for 0.3 seconds, then detach it and return it to the pool; with the pool empty the call
 * does nothing. The shakes cancel running tweens on the main camera, reset its rotation and punch
 * its position and z rotation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class cameraEffectAdditions : MonoBehaviour {

	private static volatile cameraEffectAdditions _instance;
	public ParticleSystem stickerPickupEffect;
	public ParticleSystem stickerHitEnnEffect;
	public ParticleSystem preStickerHitEff;
	List<ParticleSystem> ennHitEffList;
	List<ParticleSystem> preEnnHitEffList;
	private static object _lock = new object();
	
	public AudioClip swooshSound;
	public AudioClip hitSpawnSound;
	
	public whiteOverlayFlash smashOverlay;

    public static cameraEffectAdditions Instance
    {
        get
        {
            if (_instance == null)
            lock (_lock)
                    if (_instance == null)
                    {
                        _instance = new cameraEffectAdditions();
                    }
            return _instance;
        }
    }
	
	// Use this for initialization
	void Awake(){
		_instance = this;
	}
	
	void  Start () {
		ennHitEffList = new List<ParticleSystem>();
		GameObject tmp = null;
		for(int i = 0; i < 3; i++)
		{
			tmp = Instantiate(stickerHitEnnEffect.gameObject) as GameObject;
			ennHitEffList.Add(tmp.GetComponent<ParticleSystem>());
		}
		//EFFECT PRE ENNEMY FULL STICKER
		preEnnHitEffList = new List<ParticleSystem>();
		tmp = null;
		for(int i = 0; i < 3; i++)
		{
			tmp = Instantiate(preStickerHitEff.gameObject) as GameObject;
			preEnnHitEffList.Add(tmp.GetComponent<ParticleSystem>());
		}
		// The pickup effect is a single clone, so each call moves and restarts it rather than
		// adding another.
		tmp = Instantiate(stickerPickupEffect.gameObject) as GameObject;
		stickerPickupEffect = tmp.GetComponent<ParticleSystem>();
	}

	
	public void showStickerEffect(Vector3 _position){
		stickerPickupEffect.transform.position = _position;
		stickerPickupEffect.Play();
	}

	/// <summary>
	/// Same as the two-argument overload with a 0.42-second duration, except that it resets world
	/// rotation instead of local rotation.
	/// </summary>
	public void shakeCamera(float _force){
		LeanTween.cancel(Camera.main.gameObject);
		Camera.main.gameObject.transform.rotation = Quaternion.Euler(0, 0, 0);
		LeanTween.move(Camera.main.gameObject, new Vector3(_force, _force, 0), 0.42f).setEase(LeanTweenType.punch);
		LeanTween.rotateZ(Camera.main.gameObject, 4f, 0.42f).setEase(LeanTweenType.punch);

    }

	public void playEnnEffOn(Transform _enn){
		StartCoroutine(animEnnHit(_enn));
	}
	
	IEnumerator animEnnHit(Transform _enn){
		// An empty pool, e.g. a fourth hit within 0.3 seconds, skips the effect for that hit.
		if(ennHitEffList.Count > 0)
		{
				ParticleSystem chosen = ennHitEffList[0];
				ennHitEffList.RemoveAt(0);
				// The effect is reparented to the target and detached again when it returns to the
				// pool.
				chosen.transform.parent = _enn;
				chosen.transform.localPosition = new Vector3(0,1,0);
				chosen.Play();
				yield return new WaitForSeconds(0.3f);
				// If the effect was destroyed along with its target during the wait, a fresh clone
				// takes its place so the pool keeps its size.
				if(chosen == null)
					chosen = (Instantiate(stickerHitEnnEffect.gameObject) as GameObject).GetComponent<ParticleSystem>();
				chosen.transform.parent = null;
				ennHitEffList.Add(chosen);
		}
		yield return new WaitForEndOfFrame();
	}

	public void playPreEnnEffOn(Transform _enn){
		StartCoroutine(animPreEnnHit(_enn));
	}
	
	IEnumerator animPreEnnHit(Transform _enn){
		if(preEnnHitEffList.Count > 0)
		{
				ParticleSystem chosen = preEnnHitEffList[0];
				preEnnHitEffList.RemoveAt(0);
				chosen.transform.parent = _enn;
				// Pre-hit effects sit at (1, 3, 0) on the target instead of (0, 1, 0).
				chosen.transform.localPosition = new Vector3(1,3,0);
				chosen.Play();
				yield return new WaitForSeconds(0.3f);
				if(chosen == null)
					chosen = (Instantiate(preStickerHitEff.gameObject) as GameObject).GetComponent<ParticleSystem>();
				chosen.transform.parent = null;
				preEnnHitEffList.Add(chosen);
		}
		yield return new WaitForEndOfFrame();
	}
	
	public void shakeCamera(float _force, float _time){
		LeanTween.cancel(Camera.main.gameObject);
		Camera.main.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
		LeanTween.move(Camera.main.gameObject, new Vector3(_force, _force, 0), _time).setEase(LeanTweenType.punch);
		LeanTween.rotateZ(Camera.main.gameObject, 4f, _time).setEase(LeanTweenType.punch);
    }

	/// <summary>
	/// The fullest overload: separate x and y offsets and a chosen z rotation in degrees.
	/// </summary>
	public void shakeCamera(Vector2 _force, float _rot, float _time){
		LeanTween.cancel(Camera.main.gameObject);
		Camera.main.gameObject.transform.localRotation = Quaternion.Euler(0, 0, 0);
		LeanTween.move(Camera.main.gameObject, new Vector3(_force.x, _force.y, 0), _time).setEase(LeanTweenType.punch);
		LeanTween.rotateZ(Camera.main.gameObject, _rot, _time).setEase(LeanTweenType.punch);
    }


}
