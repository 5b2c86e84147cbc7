using UnityEngine;

/// <summary>
/// Stretches a repeated sprite from this transform to the target, rotating towards it and scaling
/// on x to fill the gap exactly.
/// </summary>
public class RopeSpriteSegmented : MonoBehaviour, ICacheable
{
    //Renders a entity with repeating sprite that follows a target using rotation towards it and a scale modification
    public Transform targetObject;
    public string sheetName;
    public string animationName;
    public int frame;
    [SerializeField]
    int _cacheOrderPriority;
    int _uuid;

    //vars used in calculations
    int whole;
    float targetCount;
    float width;
    float mag;
    Vector3 toTargetObject;
    Vector3 toTargetObjectNorm;
    SpriteRepeater repeater = new SpriteRepeater();

    //they send order priority for cacheing
    public int orderPriority { get { return _cacheOrderPriority; } }
    //they send uuid for where to cache in the lists
    public int uuid { get { return _uuid; } }
    //they also send uuid 
    public void SetID(int id) { _uuid = id; }

    //add this sprite and set up the repeater
    public void CacheObjects()
    {
        int sheet = SpriteManager.GetSheetByName(sheetName);
        //we need the global sprite index, not offset for something specific as we are merging this mesh with other stuff.
        int[] frames = SpriteManager.GetAnimFrames(sheet, animationName);
        // The sprite is added using the sheet-wide frame index, not the animation-relative one.
        int spriteIndex = SpriteManager.AddSprite(sheet, frames[frame], transform, Vector3.back, MeshWinding.CW, Color.white);
        repeater.SetSprite(sheet, spriteIndex);
        repeater.SetAnimation(animationName);
        repeater.SetFrame(frame);
        repeater.SetRepeatDirection(SpriteRepeatDirection.right);
        width = repeater.spriteSize.x;
    }
    
    //nothing to do here
    public void ClearObjects()
    {
    }

    //update the sprite
    public virtual void OnUpdate()
    {
        //calculate the distance from the entity
        toTargetObject = targetObject.position - transform.position;
        toTargetObjectNorm = toTargetObject.normalized;
        transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(toTargetObjectNorm.y, toTargetObjectNorm.x) * Mathf.Rad2Deg);
        mag = toTargetObject.magnitude; 
        // Number of whole sprite widths that fit, e.g. distance 5.5 and width 2 gives 2.75 and so
        // 2 repeats.
        targetCount = mag / width;
        whole = Mathf.Max(1, (int)targetCount);

        //set repeats
        repeater.SetRepeats(whole);
        // Stretches the repeats to fill the distance: 5.5 / (2 * 2) is 1.375. When the distance is
        // under one width, a single repeat is shrunk to fit.
        float scale = mag / (whole * width);
        transform.localScale = new Vector3(scale, transform.localScale.y, transform.localScale.z);
    }

    //update sprite
    void Update()
    {
        OnUpdate();
    }
}
