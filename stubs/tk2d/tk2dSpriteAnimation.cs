// Stand-in for 2D Toolkit (tk2d): a plain headless replacement, not the package.
// Animation data: frames, clips and the clip library an animator plays from.
using System;

[Serializable]
public class tk2dSpriteAnimationFrame
{
    public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode { Loop = 0, Once = 2 }

    public string name = "Default";
    public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
    public float fps = 30f;
    public WrapMode wrapMode = WrapMode.Loop;

    /// <summary>A clip showing the given sprite ids in order.</summary>
    public tk2dSpriteAnimationClip(string name, float fps, WrapMode wrapMode, params int[] spriteIds)
    {
        this.name = name;
        this.fps = fps;
        this.wrapMode = wrapMode;
        frames = new tk2dSpriteAnimationFrame[spriteIds.Length];
        for (int i = 0; i < spriteIds.Length; i++)
            frames[i] = new tk2dSpriteAnimationFrame { spriteId = spriteIds[i] };
    }
}

// An asset object shared by reference (Instantiate keeps it), built with new.
public class tk2dSpriteAnimation : UnityEngine.Object
{
    public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

    public tk2dSpriteAnimation(params tk2dSpriteAnimationClip[] clips) { this.clips = clips; }

    public tk2dSpriteAnimationClip GetClipByName(string name)
    {
        for (int i = 0; i < clips.Length; i++)
            if (clips[i] != null && clips[i].name == name)
                return clips[i];
        return null;
    }
}
