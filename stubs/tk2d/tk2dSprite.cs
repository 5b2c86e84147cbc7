// Stand-in for 2D Toolkit (tk2d): a plain headless replacement, not the package.
// Sprites keep their collection, sprite id, colour and scale; nothing is drawn.
using System;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public abstract class tk2dBaseSprite : MonoBehaviour, tk2dRuntime.ISpriteCollectionForceBuild
{
    [SerializeField] tk2dSpriteCollectionData collection;
    [SerializeField] int _spriteId;
    [SerializeField] Color _color = Color.white;
    [SerializeField] Vector3 _scale = Vector3.one;
    [SerializeField] int sortingOrder;
    [NonSerialized] Renderer cachedRenderer;

    /// <summary>Any id is kept, valid in the collection or not.</summary>
    public int spriteId { get { return _spriteId; } set { _spriteId = value; } }

    /// <summary>The definition shown, or null without a collection or with an id outside it.</summary>
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return collection != null && collection.IsValidSpriteId(_spriteId) ? collection.spriteDefinitions[_spriteId] : null; }
    }

    public Color color { get { return _color; } set { _color = value; } }
    public Vector3 scale { get { return _scale; } set { _scale = value; } }

    // Flipping mirrors the scale, as the package does.
    public bool FlipX
    {
        get { return _scale.x < 0; }
        set { _scale.x = value ? -Mathf.Abs(_scale.x) : Mathf.Abs(_scale.x); }
    }

    public bool FlipY
    {
        get { return _scale.y < 0; }
        set { _scale.y = value ? -Mathf.Abs(_scale.y) : Mathf.Abs(_scale.y); }
    }

    public int SortingOrder { get { return sortingOrder; } set { sortingOrder = value; } }

    public Renderer CachedRenderer
    {
        get
        {
            if (cachedRenderer == null)
                cachedRenderer = GetComponent<Renderer>();
            return cachedRenderer;
        }
    }

    public Mesh meshColliderMesh;

    public void SetSprite(int newSpriteId)
    {
        _spriteId = newSpriteId;
    }

    public void SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        collection = newCollection;
        _spriteId = newSpriteId;
    }

    /// <summary>False, keeping the current sprite, when the name is not in the collection.</summary>
    public bool SetSprite(string spriteName)
    {
        int id = collection != null ? collection.GetSpriteIdByName(spriteName) : -1;
        if (id < 0)
            return false;
        _spriteId = id;
        return true;
    }

    /// <summary>0 for a name not in the collection.</summary>
    public int GetSpriteIdByName(string name)
    {
        int id = collection != null ? collection.GetSpriteIdByName(name) : -1;
        return id < 0 ? 0 : id;
    }

    /// <summary>Local bounds of the current sprite times scale; empty without a sprite.</summary>
    public Bounds GetBounds()
    {
        tk2dSpriteDefinition def = CurrentSprite;
        if (def == null || def.boundsData == null || def.boundsData.Length < 2)
            return new Bounds(Vector3.zero, Vector3.zero);
        Vector3 c = def.boundsData[0], s = def.boundsData[1];
        return new Bounds(new Vector3(c.x * _scale.x, c.y * _scale.y, c.z * _scale.z),
            new Vector3(Mathf.Abs(s.x * _scale.x), Mathf.Abs(s.y * _scale.y), Mathf.Abs(s.z * _scale.z)));
    }

    public bool UsesSpriteCollection(tk2dSpriteCollectionData spriteCollection)
    {
        return collection == spriteCollection;
    }

    // There is no mesh to rebuild.
    public void ForceBuild() { }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dClippedSprite : tk2dBaseSprite
{
    // Visible part of the sprite in 0..1 sprite space, top right corner.
    public Vector2 clipTopRight = Vector2.one;
}

public class tk2dTiledSprite : tk2dBaseSprite
{
    // Size in pixels.
    public Vector2 dimensions = new Vector2(50, 50);
}

/// <summary>The older animated sprite: plays through the tk2dSpriteAnimator on its GameObject.</summary>
public class tk2dAnimatedSprite : tk2dSprite
{
    tk2dSpriteAnimator Animator { get { return GetComponent<tk2dSpriteAnimator>(); } }

    public void Play()
    {
        if (Animator != null)
            Animator.Play();
    }

    public void Play(string name)
    {
        if (Animator != null)
            Animator.Play(name);
    }

    public void Stop()
    {
        if (Animator != null)
            Animator.Stop();
    }
}
