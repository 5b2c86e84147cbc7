// Stand-in for 2D Toolkit (tk2d): a plain headless replacement, not the package.
// Sprite collections hold named sprite definitions; sprites look their ids up by name here.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name;
    // Local bounds as { center, size }, like the collection builder writes them.
    public Vector3[] boundsData = { Vector3.zero, Vector3.zero };
    public Vector2 texelSize;
}

// The collection an artist edits; src only keeps references to it.
public class tk2dSpriteCollection : MonoBehaviour { }

// An asset object shared by reference (Instantiate keeps it), built with new.
public class tk2dSpriteCollectionData : UnityEngine.Object
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    public tk2dSpriteCollectionData(params string[] spriteNames)
    {
        spriteDefinitions = new tk2dSpriteDefinition[spriteNames.Length];
        for (int i = 0; i < spriteNames.Length; i++)
            spriteDefinitions[i] = new tk2dSpriteDefinition { name = spriteNames[i] };
    }

    /// <summary>Id of the first definition with this name, or -1.</summary>
    public int GetSpriteIdByName(string name)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
                return i;
        return -1;
    }

    public bool IsValidSpriteId(int id)
    {
        return id >= 0 && id < spriteDefinitions.Length && spriteDefinitions[id] != null;
    }
}
