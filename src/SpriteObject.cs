/*
 * Wraps one sprite in SpriteManager by its sheet and sprite index, and records its colours, UV2s,
 * frame, layer, active and visible state when constructed. The reset methods write those recorded
 * values back through SpriteManager: ResetSprite restores all of them, and the others restore one
 * part each. The manager must already hold the sprite when the object is built, since the
 * constructor reads from it.
 */
using UnityEngine;

public class SpriteObject : ISprite
{
    protected Transform _transform;
    public Transform transform { get { return _transform; } }

    protected int _sheetIndex;
    public int sheetIndex { get { return _sheetIndex; } }

    protected int _spriteIndex;
    public int spriteIndex { get { return _spriteIndex; } }
    
    protected int initFrame;
    protected int initLayer;

    protected bool initActive;
    protected bool initVisible;

    /// <summary>
    /// Both arrays are replaced in the constructor by the arrays the manager returns.
    /// </summary>
    protected Color[] initColors = new Color[4];
    protected Vector2[] initUv2s = new Vector2[4];

    public SpriteObject(int inSheetIndex, int inSpriteIndex)
    {
        _sheetIndex = inSheetIndex;
        _spriteIndex = inSpriteIndex;
        // The transform is looked up once here and not refreshed.
        _transform = SpriteManager.GetSpriteTransform(sheetIndex, spriteIndex);
        initColors = SpriteManager.GetSpriteColors(sheetIndex, spriteIndex);
        initUv2s = SpriteManager.GetSpriteUv2s(sheetIndex, spriteIndex);
        initFrame = SpriteManager.GetSpriteFrame(sheetIndex, spriteIndex);
        initLayer = SpriteManager.GetSpriteLayer(sheetIndex, spriteIndex);
        initActive = SpriteManager.GetSpriteActive(sheetIndex, spriteIndex);
        initVisible = SpriteManager.GetSpriteVisibility(sheetIndex, spriteIndex);
    }
    
    public void ResetSprite()
    { 
        SpriteManager.SetSpriteColors(sheetIndex, spriteIndex, initColors);
        SpriteManager.SetSpriteUV2s(sheetIndex, spriteIndex, initUv2s);
        SpriteManager.SetSpriteFrame(sheetIndex, spriteIndex, initFrame);
        SpriteManager.SetSpriteLayer(sheetIndex, spriteIndex, initLayer);
        SpriteManager.SetSpriteActive(sheetIndex, spriteIndex, initActive);
        SpriteManager.SetSpriteVisibility(sheetIndex, spriteIndex, initVisible);
    }

    public void ResetSpriteColors()
    {
        SpriteManager.SetSpriteColors(sheetIndex, spriteIndex, initColors);
    }

    public void ResetSpriteUv2s()
    {
        SpriteManager.SetSpriteUV2s(sheetIndex, spriteIndex, initUv2s); 
    }

    public void ResetSpriteFrame()
    {
        SpriteManager.SetSpriteFrame(sheetIndex, spriteIndex, initFrame);
    }
   
}
