/*
 * Ties a scene object to one sprite slot in a SpriteManager sheet, turning the editable sheet
 * name, animation name and frame into the indices the manager uses. UpdateFrame resolves the
 * sheet, caches the animation's frame list and allocates a sprite on first use. It then passes the
 * frame, flip, pivot, colours and visibility flags to the manager. The past* fields, animChanged
 * and frameChanged record what changed on the latest call, so subclasses can react only to
 * changes. Reset releases the sprite and clears the cached indices, so the next Init resolves
 * everything again.
 */
using UnityEngine;

public class SpriteComponent : MonoBehaviour
{
	public string sheetName = string.Empty;
	public string animName = string.Empty;
	public int animFrame;
	public int spriteLayer;
	
	public Color[] colors = new Color[] {Color.white, Color.white, Color.white, Color.white};
	public Vector2[] uv2s = new Vector2[] {Vector2.zero, Vector2.zero, Vector2.zero, Vector2.zero};

	public bool flipX;
	public bool flipY;
	public bool useBottomPivot;
	public bool dontHide;
	public bool cullSprite = true;
	public bool isActive = true;
	public bool isVisible = true;
	public bool patrolling;
	public bool drawInEditor;

	protected int[] animFrames;
	/// <summary>
	/// -1 means not yet resolved; sheetIndex and spriteIndex expose these read-only.
	/// </summary>
	protected int _sheetIndex = -1;
	protected int _spriteIndex = -1;
	protected int pastSpriteLayer;
	protected string pastSheetName = string.Empty;
	protected string pastAnimName = string.Empty;
	protected static Color gizmoColor = new Color(0.3f, 0.3f, 0.3f, 0.5f); 

	protected bool animChanged;
	protected bool frameChanged;

	public int sheetIndex {get {return _sheetIndex;}}
	public int spriteIndex {get {return _spriteIndex;}}

	public virtual void Init()
	{
		if(SpriteManager.instance == null && sheetIndex >= 0)
		{
			Reset();
		}

		UpdateFrame();
	}

	public void UpdateFrame()
	{
		// The sheet is looked up when its name was edited or no sheet is bound yet.
		if(sheetName != pastSheetName || sheetIndex < 0)
		{
			int index = SpriteManager.GetSheetByName(sheetName);
			
			if(index >= 0)
			{
				// Moving to another sheet frees the old sprite slot, reports the index as -1 and
				// clears animName, since that animation belongs to the old sheet.
				if(sheetIndex >= 0 && index != sheetIndex && spriteIndex >= 0)
				{
					SpriteManager.instance.spriteSheets[sheetIndex].RemoveSprite(spriteIndex);
					_spriteIndex = -1;
					SpriteManager.ReportSpriteIndex(this, spriteIndex);
					animName = string.Empty;
				}
				
				_sheetIndex = index;
				SpriteManager.ReportSheetIndex(this, sheetIndex);
				pastSheetName = sheetName;
			}
		}

		// A stored index past the end of the sheet array is resolved again from the name.
		if(sheetIndex >= SpriteManager.instance.spriteSheets.Length)
		{
			_sheetIndex = SpriteManager.GetSheetByName(sheetName);
			SpriteManager.ReportSheetIndex(this, sheetIndex);
		}

		// Frames reload when the animation name changed or none are cached. animChanged is set
		// only when loading finds frames; otherwise it keeps its prior value.
		if(animName != pastAnimName || animFrames == null || animFrames.Length <= 0)
		{
			if(sheetIndex >= 0 && SpriteManager.instance.spriteSheets[sheetIndex].GetNumFrames(animName) > 0)
			{
				animFrames = SpriteManager.instance.spriteSheets[sheetIndex].GetAnimFrames(animName);
				pastAnimName = animName;
				animChanged = true;
			}
		}
		else
		{
			animChanged = false;
		}

		// A sprite is allocated only once a sheet and a valid frame exist. For example, animFrame
		// 2 needs at least three frames.
		if(spriteIndex < 0 && sheetIndex >= 0 && animFrames != null && animFrames.Length > 0 && animFrame >= 0 && animFrame < animFrames.Length)
		{
			_spriteIndex = SpriteManager.AddSprite(sheetIndex, animFrames[animFrame], transform, Vector3.back, MeshWinding.CW, Color.white);
			SpriteManager.SetSpriteBottomPivot(sheetIndex, spriteIndex, useBottomPivot);
			SpriteManager.SetSpriteLayer(sheetIndex, spriteIndex, spriteLayer);
			SpriteManager.ReportSpriteIndex(this, spriteIndex);
		}

		// The frame is written only when the sprite shows a different one, so frameChanged marks a
		// real change.
		if(sheetIndex >= 0 && animFrames != null && animFrame >= 0 && animFrame < animFrames.Length && spriteIndex >= 0 && 
			spriteIndex < SpriteManager.GetTotalSpritesInSheet(sheetIndex) && 
		   	SpriteManager.instance.spriteSheets[sheetIndex].sprites[spriteIndex].frame != animFrames[animFrame])
		{
			SpriteManager.instance.spriteSheets[sheetIndex].SetSpriteFrame(spriteIndex, animFrames[animFrame]);
			frameChanged = true;
		}
		else
		{
			frameChanged = false;
		}

		// These properties are sent on every call, not only when they change.
		if(sheetIndex >= 0 && spriteIndex >= 0)
		{
			SpriteManager.SetSpriteFlipX(sheetIndex, spriteIndex, flipX);
            SpriteManager.SetSpriteFlipY(sheetIndex, spriteIndex, flipY);
            SpriteManager.SetSpriteBottomPivot(sheetIndex, spriteIndex, useBottomPivot);
            SpriteManager.SetSpriteCull(sheetIndex, spriteIndex, cullSprite);
            SpriteManager.SetSpriteHidden(sheetIndex, spriteIndex, dontHide);
			SpriteManager.SetSpritePatrolling(sheetIndex, spriteIndex, patrolling);
            SpriteManager.SetSpriteColors(sheetIndex, spriteIndex, colors);
            SpriteManager.SetSpriteUV2s(sheetIndex, spriteIndex, uv2s);
            SpriteManager.SetSpriteActive(sheetIndex, spriteIndex, isActive);
			SpriteManager.SetSpriteVisibility(sheetIndex, spriteIndex, isVisible);
		}

		// The layer is sent again only when it differs from the last one applied.
		if(spriteLayer != pastSpriteLayer && sheetIndex >= 0 && spriteIndex >= 0)
		{
			SpriteManager.SetSpriteLayer(sheetIndex, spriteIndex, spriteLayer);
			pastSpriteLayer = spriteLayer;
		}
	}

	protected virtual void OnDrawGizmos()
	{
		Gizmos.color = gizmoColor;
		Gizmos.DrawCube(transform.position, Vector3.one * 0.4f);

		// A component the manager does not track yet is registered and reset, so it gets a fresh
		// sprite.
		if(SpriteManager.instance != null && !SpriteManager.instance.spriteComponents.Contains(this))
		{
			SpriteManager.AddSpriteComponent(this);
			Reset();
		}
	}

	public void OnGizmos()
	{
		// Editor preview: refreshes the sprite only when drawInEditor is set, the object is active
		// and the game is not running.
		if(gameObject.activeInHierarchy && drawInEditor && !Application.isPlaying)
		{
			Init();
		}
	}

	public virtual void Reset()
	{
		// Frees the slot only while it is still in use; the indices and caches are cleared either
		// way.
		if(spriteIndex >= 0 && SpriteManager.SpriteInUse(sheetIndex, spriteIndex) && SpriteManager.instance != null)
		{
			SpriteManager.instance.spriteSheets[sheetIndex].RemoveSprite(spriteIndex);
		}

		_spriteIndex = -1;
		_sheetIndex = -1;
		pastSheetName = string.Empty;
		pastAnimName = string.Empty;
		animFrames = null;
	}
}
