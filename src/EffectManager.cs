/*
 * Keeps pools of reusable effect sprites and a name map of sprite modifiers, all reached through
 * static methods on one scene instance. GetInstance must run first to find that instance, then
 * CacheEffects fills the pools and the map; only after that can FireEffect or the modifier helpers
 * be used. FireEffect starts the first idle copy of a named effect, OnLateUpdate advances every
 * modifier, and the reset and clear calls switch all pooled copies off.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectManager : MonoBehaviour, IResetable
{
    public static EffectManager instance;

    public List<EffectSprite> effectSpritePrefabs;
    /// <summary>
    /// Pool size per effect, counting the prefab itself; it must be at least 1 because slot 0 is
    /// always written.
    /// </summary>
    public int maxCopysPerEffect = 5;
    Dictionary<string, EffectSprite[]> effectSprites = new Dictionary<string, EffectSprite[]>();

    [SerializeField]
    public List<SpriteModifier> spriteModifiers = new List<SpriteModifier>();
    /// <summary>
    /// Number of links a modifier adds to its pool each time it has no free link left.
    /// </summary>
    public int modiferLinkCacheSize = 5;
    Dictionary<string, SpriteModifier> spriteModifierMap = new Dictionary<string, SpriteModifier>();

    // Reset Stuff
    public event ResetEventDel OnReset;

    public int resetPriority
    {
        get { return 1000; }
    }

    public static void OnLateUpdate()
    {
        foreach (SpriteModifier modifier in instance.spriteModifiers)
            modifier.Update();
    }

    public static void GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType(typeof(EffectManager)) as EffectManager;

            if (instance == null)
                Debug.LogError("Could not find an effect manager instance in the level!");
        }
    }

    public static void CacheEffects()
    {
        foreach (EffectSprite prefab in instance.effectSpritePrefabs)
        {
            prefab.transform.parent = null; // don't cache other objects

            // Pools are keyed on animationName, so two prefabs with the same name make
            // Dictionary.Add throw.
            instance.effectSprites.Add(prefab.animationName, new EffectSprite[instance.maxCopysPerEffect]); 
            instance.effectSprites[prefab.animationName][0] = prefab;

            // Slot 0 reuses the prefab object itself, so only maxCopysPerEffect - 1 clones are
            // made; the default of 5 gives four clones.
            for (int i = 1; i < instance.maxCopysPerEffect; i++)
            {
                instance.effectSprites[prefab.animationName][i] = Instantiate(prefab, Vector3.zero, prefab.transform.rotation) as EffectSprite;
                // Clones are created at the origin and then given the prefab's position and scale.
                instance.effectSprites[prefab.animationName][i].transform.position = prefab.transform.position;
                instance.effectSprites[prefab.animationName][i].transform.localScale = prefab.transform.localScale;
            }
        }

        // Modifiers are keyed by their name field, which must be unique for the same reason.
        foreach (SpriteModifier modifer in instance.spriteModifiers)
            instance.spriteModifierMap.Add(modifer.name, modifer);
    }

    public static void ClearEffects()
    {
        foreach (string name in instance.effectSprites.Keys)
            foreach (EffectSprite effect in instance.effectSprites[name])
                effect.SetActive(false);
    }

    public static bool FireEffect(string name, Vector3 loc, Vector3 scale, Quaternion rot)
    {
        return FireEffect(name, loc, scale, rot, false, false, -1f);
    }

    public static bool FireEffect(string name, Vector3 loc, Vector3 scale, Quaternion rot, float maxAge)
    {
        return FireEffect(name, loc, scale, rot, false, false, maxAge);
    }

    public static bool FireEffect(string name, Vector3 loc, Vector3 scale, Quaternion rot, bool flipX, bool flipY)
    {
        return FireEffect(name, loc, scale, rot, flipX, flipY, -1f);
    }

    public static bool FireEffect(string name, Vector3 loc, Vector3 scale, Quaternion rot, bool flipX, bool flipY, float maxAge)
    {
        if (!instance.effectSprites.ContainsKey(name))
        {
            Debug.LogWarning("FireEffect could not find the given effect name: " + name);
            return false;
        }

        // Takes the first copy whose object is inactive; if every copy is busy, the request is
        // dropped and false is returned.
        foreach (EffectSprite effectObj in instance.effectSprites[name])
        {
            if (!effectObj.gameObject.activeInHierarchy)
            {
                effectObj.transform.position = loc;
                // Scale is applied on top of the copy's scale at Awake: a scale of (2, 1, 1) on an
                // initial (0.5, 0.5, 1) gives (1, 0.5, 1). Rotation is likewise combined with the
                // initial rotation.
                effectObj.transform.localScale = Vector3.Scale(scale, effectObj.initScale);
                effectObj.transform.rotation = rot * effectObj.initRot;

                // A negative maxAge, which the shorter overloads pass, lets the effect run until
                // its animation completes.
                effectObj.maxAge = maxAge;
                effectObj.SetFlip(flipX, flipY);

                effectObj.SetActive(true);

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The modifier helpers index the map directly, so an unknown modifier name throws
    /// KeyNotFoundException.
    /// </summary>
    public static void LinkSprite(string modifierName, GameObject go)
    {
        instance.spriteModifierMap[modifierName].LinkSprite(go);
    }

    public static void LinkSprite(string modifierName, GameObject go, SpriteModifierEventDel endCallback)
    {
        instance.spriteModifierMap[modifierName].LinkSprite(go, endCallback);
    }

    public static void UnLinkSprite(string modifierName, GameObject go)
    {
        instance.spriteModifierMap[modifierName].UnLinkSprite(go);
    }

    public static void PlaySprite(string modifierName, GameObject go)
    {
        instance.spriteModifierMap[modifierName].PlaySprite(go);
    }

    public static void StopSprite(string modifierName, GameObject go)
    {
        instance.spriteModifierMap[modifierName].StopSprite(go);
    }

    public static void LinkAndPlaySprite(string modifierName, GameObject go)
    {
        instance.spriteModifierMap[modifierName].LinkAndPlaySprite(go);
    }

    // Reset Stuff
    public void DoReset()
    {
        // Deactivates every pooled copy, including the original prefabs held in slot 0.
        foreach (EffectSprite[] effectsArr in instance.effectSprites.Values)
        {
            foreach (EffectSprite effect in effectsArr)
                effect.DoReset();
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = new Color(0.3f, 0.3f, 0.3f, 0.5f);
        Gizmos.DrawCube(transform.position, Vector3.one);
    }
}
