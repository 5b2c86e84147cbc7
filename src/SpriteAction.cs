/*
 * Edits tk2d sprites and sprite animators when triggered: active state, renderer visibility, layer
 * and clip playback. It can also run a timed scale of this action's own transform, driven by
 * Update. An optional localization switch replaces an animator's image with a TextMeshPro text
 * when the language is not English.
 */
using UnityEngine;
using System.Collections.Generic;
using I2.Loc;
using TMPro;

public class SpriteAction : Action {
	public bool 				modifyActive;
	public bool					activeState				= true;
	public bool 				modifyVisible;
	public bool					visible					= true;
	public bool					modifyLayer;
	public bool					playAnimation;
	public bool 				stopAnimation;
	public int 					layer;

	public string				clipName				= string.Empty;

	public bool					modifyScale;
	private bool				startScale;
	public float				scaleTime;
	public Vector3 				toScale;
	public bool					isLocalize;
	private float				startTime;
	private Vector3				fromScale;
	private float				scaleProgress;
		
	public List<tk2dSprite> 			sprites				= new List<tk2dSprite>();
	public List<tk2dSpriteAnimator>		spriteAnimators		= new List<tk2dSpriteAnimator>();
	public TextMeshPro					textLocalize		= new TextMeshPro();

	// Use this for initialization
	public override void OnStart ()
	{
		base.OnStart ();

		for(int i = 0; i < sprites.Count; ++i)
		{
			if(sprites[i] == null)
				Debug.LogError(ToString() + " has a null affected sprite");
		}

		fromScale = gameObject.transform.localScale;
		scaleProgress = 0f;
	}

	void Update()
	{
		base.OnUpdate();

		if(startScale)
		{
			scaleProgress += Time.deltaTime;
			
			// With scaleTime 1, after 0.5 s the transform is halfway from its OnStart scale to
			// toScale.
			transform.localScale = Vector3.Lerp(fromScale, toScale, scaleProgress / scaleTime);
		}
	}
	
	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);

		foreach(tk2dSprite sprite in sprites)
		{
			if(sprite == null)
			{
				continue;
			}

			if(modifyActive)
			{
				sprite.gameObject.SetActive(activeState);
			}

			if(modifyVisible)
			{
				sprite.CachedRenderer.enabled	= visible;
			}

			if(modifyLayer)
			{
				sprite.gameObject.layer	= layer;
			}

			if(modifyScale)
			{
				// Scaling starts only if the sprites list holds at least one non-null sprite;
				// animators alone never start it.
				startScale				= true;
			}
		}

		foreach(tk2dSpriteAnimator sprite in spriteAnimators)
		{
			if(sprite == null)
			{				
				continue;
			}

			if(modifyActive)
			{
				sprite.gameObject.SetActive(activeState);
				if(isLocalize)
				{
					// This runs only when modifyActive is set. Outside English, the animator's
					// renderer is hidden and the text follows activeState; in English, the text is
					// hidden.
					if(LocalizationManager.CurrentLanguage != "English")
					{
						sprite.Sprite.CachedRenderer.enabled = false;
						textLocalize.gameObject.SetActive(activeState);
        			}
					else
					{
						textLocalize.gameObject.SetActive(false);
					}
				}
			}
			
			// This runs after the localization step, so setting visible to true re-enables a
			// renderer hidden there.
			if(modifyVisible)
			{
				sprite.Sprite.CachedRenderer.enabled	= visible;
			}
			
			if(modifyLayer)
			{
				sprite.gameObject.layer					= layer;
			}
			
			if(playAnimation)
			{
				// An empty clipName plays the animator's default clip.
				if(clipName == string.Empty)
				{
					sprite.Play();
				}
				else
				{
					sprite.Play(clipName);
				}
			}
			
			if(stopAnimation)
			{
				sprite.Stop();
			}
		}
	}
}
