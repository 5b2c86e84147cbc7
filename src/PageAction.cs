/*
 * Changes sprites in one of two modes chosen by isTk2d. In tk2d mode the sprites are edited
 * directly; otherwise they are addressed through SpriteManager by sheet and sprite indices
 * captured in OnStart. TakeAction applies the enabled edits (active state, visibility, layer,
 * animation), and the scale flag starts a timed scale of this action's own transform that Update
 * drives. DoReset restores only the SpriteManager sprites; tk2d changes stay as they are.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageAction : Action {
	public bool 				isTk2d;
	public bool					resetSpritesOnRestart			= true;
	public bool					modifyActive;
	public bool					activeState						= true;
	public bool 				modifyVisible;
	public bool					visible							= true;
	public bool					modifyLayer;
	public bool					playAnimation;
	public bool					stopAnimation;
	public int 					layer;

	public bool					modifyScale;
	private bool				startScale;
	public float				scaleTime;
	public Vector3 				toScale;
	private float				startTime;
	private Vector3				fromScale;
	private float				scaleProgress;

	public List<SpriteComponent> 		affectedSprites					= new List<SpriteComponent>();
	public List<tk2dSprite>				tk2d_affectedSprites			= new List<tk2dSprite>();
	public List<tk2dAnimatedSprite>		tk2d_affectedAnimatedSprites	= new List<tk2dAnimatedSprite>();
	protected SpriteObject[] 			spriteObjects;
	
	// Use this for initialization
	public override void OnStart ()
	{
		base.OnStart();

		if(isTk2d)
		{
			for (int s = 0; s < tk2d_affectedSprites.Count; s++ ) 
			{
				if(tk2d_affectedSprites[s] == null)
				{
					Debug.LogError(ToString() + " has a null affected sprite");
				}
			}
		}
		else
		{
			// One SpriteObject is made per listed sprite, in the same order; a null entry is
			// logged and leaves its slot empty.
			spriteObjects = new SpriteObject[affectedSprites.Count];
			
			for (int s = 0; s < spriteObjects.Length; s++) 
			{
				if(affectedSprites[s] == null)
				{
					Debug.LogError(ToString() + " has a null affected sprite");
				}
				else
				{
					spriteObjects[s] = new SpriteObject(affectedSprites[s].sheetIndex, affectedSprites[s].spriteIndex);
				}
			}
		}
		
		// The scale start point is taken here, so each scale runs from the transform's size at
		// OnStart.
		fromScale = gameObject.transform.localScale;
		scaleProgress = 0f;
	}
	
	void Update()
	{
		if(startScale)
		{
			scaleProgress += Time.deltaTime;
			
			// Lerps between fixed ends over scaleTime seconds. With scaleTime 0.5, after 0.25 s
			// the scale is halfway to toScale. From 0.5 s on it stays at toScale, because Lerp
			// clamps the ratio.
			transform.localScale = Vector3.Lerp(fromScale, toScale, scaleProgress / scaleTime);
		}
	}
	
	public override void TakeAction(Trigger t)
	{
		base.TakeAction(t);

		if(isTk2d)
		{
			if(tk2d_affectedSprites != null)
			{
				foreach(tk2dSprite sprite in tk2d_affectedSprites)
				{
					if(modifyActive)
					{
						sprite.gameObject.SetActive(activeState);
					}
					
					// In tk2d mode, visibility is set through alpha only, keeping the sprite's
					// RGB.
					if(modifyVisible)
					{
						if(visible)
						{
							sprite.color		= new Color(sprite.color.r, sprite.color.g, sprite.color.b, 1f);
						}
						else
						{
							sprite.color		= new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
						}
					}
					
					if(modifyLayer)
					{
						sprite.gameObject.layer	= layer;
					}
					
					// Scaling starts only in tk2d mode, and only if the list holds at least one
					// sprite.
					if(modifyScale)
					{
						startScale				= true;
					}
				}
			}
			
			if(tk2d_affectedAnimatedSprites != null)
			{
				foreach(tk2dAnimatedSprite animatedSprite in tk2d_affectedAnimatedSprites)
				{
					if(modifyActive)
					{
						animatedSprite.gameObject.SetActive(activeState);
					}
					
					if(modifyVisible)
					{
						if(visible)
						{
							animatedSprite.color		= new Color(animatedSprite.color.r, animatedSprite.color.g, animatedSprite.color.b, 1f);
						}
						else
						{
							animatedSprite.color		= new Color(animatedSprite.color.r, animatedSprite.color.g, animatedSprite.color.b, 0f);
						}
					}
					
					if(modifyLayer)
					{
						animatedSprite.gameObject.layer	= layer;
					}
					
					// If both play and stop are set, Play runs first and Stop second, so the
					// sprite ends stopped.
					if(playAnimation)
					{
						animatedSprite.Play();
					}
					
					if(stopAnimation)
					{
						animatedSprite.Stop();
					}
				}
			}
		}
		else
		{
			if(spriteObjects != null && spriteObjects.Length > 0)
			{
				foreach ( SpriteObject so in spriteObjects ) 
				{
					if(modifyActive)
					{
						SpriteManager.SetSpriteActive(so.sheetIndex, so.spriteIndex, activeState);
					}
					
					if(modifyVisible)
					{
						SpriteManager.SetSpriteVisibility(so.sheetIndex, so.spriteIndex, visible);
					}
					
					if(modifyLayer)
					{
						SpriteManager.SetSpriteLayer(so.sheetIndex, so.spriteIndex, layer);
					}
					
					// Play and stop act on the AnimatedSpriteComponent of this action's own
					// object, once per sprite object, not on the listed sprites.
					if(playAnimation)
					{
						AnimatedSpriteComponent asc = GetComponent<AnimatedSpriteComponent>();
						asc.spriteAnimator.Play();
					}
					
					if(stopAnimation)
					{
						AnimatedSpriteComponent asc = GetComponent<AnimatedSpriteComponent>();
						asc.spriteAnimator.Stop();
					}
				}
			}
		}
	}

	public override void DoReset()
	{
		base.DoReset();
		
		// Bring back to what they were before anything happened to them
		if (!isTk2d)
		{
			if(spriteObjects != null && spriteObjects.Length > 0)
			{
				foreach ( SpriteObject so in spriteObjects ) 
				{
					so.ResetSprite();
				}
			}
		}
	}
}
