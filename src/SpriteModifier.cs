/*
 * Animates the vertex colors and second UV set of linked sprite meshes toward target values over a
 * set duration, using a growable pool of link records. LinkSprite reserves a link for an object,
 * and PlaySprite snapshots that mesh's values and starts timing. Update, which
 * EffectManager.OnLateUpdate calls, advances each playing link and blends every corner along a
 * curve. When a pass ends or StopSprite is called, the saved values are restored if configured and
 * any end callback runs; UnLinkSprite returns the link to the pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public delegate void SpriteModifierEventDel();

[Serializable]
public class SpriteModifier
{
    public string name = String.Empty;
    public float duration = 1f;

    public bool loop;
    /// <summary>
    /// A negative loopCount loops forever; otherwise it caps the number of extra passes after the
    /// first.
    /// </summary>
    public int loopCount = -1;

    public bool respectFlip = true;
    public bool reverseOnComplete;
    public bool resetToInitialOnEnd = true;

    public bool interruptOnLinkCollision; // If false then the link request will be ignored if the sprite has already been linked.
    
    public bool modifyColors;
    public AnimationCurve colorCurve = new AnimationCurve();
    /// <summary>
    /// Targets for the corners in the order top-left, bottom-left, bottom-right, top-right; uv2s
    /// uses the same order.
    /// </summary>
    public Color[] colors = new Color[4];

    public bool modifyUv2s;
    public AnimationCurve uv2Curve = new AnimationCurve();
    public Vector2[] uv2s = new Vector2[4];

    /// <summary>
    /// Count of reserved links; a free link exists only while this is below spriteLinks.Count.
    /// </summary>
    protected int linksInUse;
    protected List<SpriteModifierLink> spriteLinks = new List<SpriteModifierLink>();

    /// <summary>
    /// Objects that currently hold a link, used to detect a second link request for the same
    /// object.
    /// </summary>
    protected List<GameObject> linkedSprites = new List<GameObject>();
    protected Dictionary<GameObject, SpriteModifierEventDel> modifierEndCallbacks = new Dictionary<GameObject, SpriteModifierEventDel>();

    protected void CacheSpriteLinks(int amount)
    {
        for (int i = 0; i < amount; i++)
        {
            SpriteModifierLink newLink = new SpriteModifierLink();
            // Each link stores its list position, which UpdateSpriteLink passes to StopSprite.
            newLink.index = spriteLinks.Count;

            spriteLinks.Add(newLink);
        }
    }

    public int LinkSprite(GameObject go)
    {
        bool alreadyLinked = linkedSprites.Contains(go);
        if (interruptOnLinkCollision && alreadyLinked)
                UnLinkSprite(go);
        else if (!interruptOnLinkCollision && alreadyLinked)
            return -1;
        
        // Grows the pool by the manager's cache size when no link is free; if that size is 0, the
        // search below finds nothing and -1 is returned.
        if (spriteLinks.Count - linksInUse < 1)
            CacheSpriteLinks(EffectManager.instance.modiferLinkCacheSize);

        for (int i = 0; i < spriteLinks.Count; i++)
        {
            if (!spriteLinks[i].inUse)
            {
                spriteLinks[i].inUse = true;
                spriteLinks[i].mesh = go.GetComponent<MeshFilter>().mesh;
                spriteLinks[i].sprite = go.GetComponent<tk2dSprite>();

                linksInUse++;
                linkedSprites.Add(go);

                return i;
            }
        }

        return -1;
    }

    public int LinkSprite(GameObject go, SpriteModifierEventDel endCallback)
    {
        int linkIndex = LinkSprite(go);

        // The callback is stored even when LinkSprite returned -1, replacing any earlier callback
        // for the same object.
        if (modifierEndCallbacks.ContainsKey(go))
            modifierEndCallbacks[go] = endCallback;
        else
            modifierEndCallbacks.Add(go, endCallback);

        return linkIndex;
    }

    public void UnLinkSprite(GameObject go)
    {
        for (int i = 0; i < spriteLinks.Count; i++)
        {
            // Matches only the first in-use link whose sprite is this object; links are never cleared
            // of their sprite, so released links are skipped.
            if (spriteLinks[i].inUse && spriteLinks[i].sprite.gameObject == go)
            {
                UnLinkSprite(i);

                // Because the callback is dropped here, unlinking never runs it; only StopSprite
                // does.
                if (modifierEndCallbacks.ContainsKey(go))
                    modifierEndCallbacks.Remove(go);

                break;
            }
        }
    }

    public void UnLinkSprite(int index)
    {
        SpriteModifierLink link = spriteLinks[index];

        if (!link.inUse)
            return;

        // Puts back the values saved by the last PlaySprite before the link is released.
        if (resetToInitialOnEnd)
        {
            if (modifyColors)
                link.mesh.colors = link.initColors;

            if (modifyUv2s)
                link.mesh.uv2 = link.initUv2s;
        }

        link.inUse = false;
        link.isPlaying = false;
        link.numLoops = 0;
        link.playDirection = 1;
        link.elapsed = 0f;
        link.totalElapsed = 0f;

        linkedSprites.Remove(link.sprite.gameObject);

        link.mesh = null;

        linksInUse--;
    }

    public void PlaySprite(GameObject go)
    {
        for (int i = 0; i < spriteLinks.Count; i++)
        {
            if (spriteLinks[i].inUse && spriteLinks[i].sprite.gameObject == go)
            {
                PlaySprite(i);
                break;
            }
        }
    }

    public void PlaySprite(int index)
    {
        // A failed link passes -1, which is ignored, so LinkAndPlaySprite does nothing when
        // linking fails.
        if (index < 0)
            return;

        SpriteModifierLink link = spriteLinks[index];

        link.elapsed = 0f;
        link.totalElapsed = 0f;
        link.numLoops = 0;
        link.playDirection = 1;
        // A horizontal flip swaps left and right, so vertex 0 takes the top-right target and
        // vertex 3 the top-left; unflipped, vertices 0 to 3 map to top-left, bottom-left,
        // bottom-right and top-right.
        if (respectFlip && link.sprite.FlipX)
        {
            link.topLeftI = 3;
            link.bottomLeftI = 2;
            link.bottomRightI = 1;
            link.topRightI = 0;
        }
        else
        {
            link.topLeftI = 0;
            link.bottomLeftI = 1;
            link.bottomRightI = 2;
            link.topRightI = 3;
        }

        // Snapshots the current mesh values, which serve both as the start of the blend and as
        // what resetToInitialOnEnd restores.
        if (modifyColors)
            link.initColors = link.mesh.colors;

        if (modifyUv2s)
            link.initUv2s = link.mesh.uv2;

        link.isPlaying = true;
    }

    public void StopSprite(GameObject go)
    {
        for (int i = 0; i < spriteLinks.Count; i++)
        {
            if (spriteLinks[i].inUse && spriteLinks[i].sprite.gameObject == go)
            {
                StopSprite(i);
                break;
            }
        }
    }

    public void StopSprite(int index)
    {
        SpriteModifierLink link = spriteLinks[index];

        if (resetToInitialOnEnd)
        {
            if (modifyColors)
                link.mesh.colors = link.initColors;

            if (modifyUv2s)
                link.mesh.uv2 = link.initUv2s;
        }

        // The link stays reserved after stopping, and the end callback runs only after the values
        // have been restored.
        link.isPlaying = false;
        if (modifierEndCallbacks.ContainsKey(spriteLinks[index].sprite.gameObject))
            modifierEndCallbacks[spriteLinks[index].sprite.gameObject]();
    }

    public void LinkAndPlaySprite(GameObject go)
    {
        int index = LinkSprite(go);
        PlaySprite(index);
    }

    public void Update()
    {
        for (int i = 0; i < spriteLinks.Count; i++)
        {
            if (spriteLinks[i].inUse && spriteLinks[i].isPlaying)
                UpdateSpriteLink(spriteLinks[i]);
        }
    }

    void UpdateSpriteLink(SpriteModifierLink link)
    {
        link.elapsed += Time.deltaTime;
        link.totalElapsed += Time.deltaTime;

        // A forward pass that overruns turns into a backward pass. With duration 1 and no looping,
        // the link plays forward for 1 second, back for 1 second, then stops.
        if (reverseOnComplete && link.elapsed > duration && link.playDirection > 0)
        {
            if (!loop || loopCount < 0 || link.numLoops <= loopCount)
            {
                link.playDirection = -1;
                link.elapsed -= duration;
            }
        }

        // Each overrun wraps the time by one duration and counts a loop; loopCount 2 without
        // reversal gives three passes before the stop below. With reversal, one loop is counted
        // per round trip.
        if (loop && (loopCount < 0 || link.numLoops < loopCount))
        {
            if (link.elapsed > duration)
            {
                link.numLoops++;
                link.elapsed -= duration;

                if (link.playDirection < 0)
                    link.playDirection = 1;
            }
        }

        if (link.elapsed <= duration)
        {
            // Progress from 0 to 1, mirrored on a backward pass, feeds each curve to get the blend
            // fraction; Color.Lerp and Vector2.Lerp clamp that fraction to the range 0 to 1.
            float time = link.elapsed / duration;
            if (link.playDirection < 0)
                time = 1f - time;

            if (modifyColors)
            {
                float perc = colorCurve.Evaluate(time);
                // Four-element arrays are written back, so each linked mesh must be a single quad
                // with four vertices.
                Color[] newColors = new Color[4];

                newColors[link.topLeftI] = Color.Lerp(link.initColors[link.topLeftI], colors[0], perc);
                newColors[link.bottomLeftI] = Color.Lerp(link.initColors[link.bottomLeftI], colors[1], perc);
                newColors[link.bottomRightI] = Color.Lerp(link.initColors[link.bottomRightI], colors[2], perc);
                newColors[link.topRightI] = Color.Lerp(link.initColors[link.topRightI], colors[3], perc);

                link.mesh.colors = newColors;
            }

            if (modifyUv2s)
            {
                float perc = uv2Curve.Evaluate(time);
                Vector2[] newUv2s = new Vector2[4];

                newUv2s[link.topLeftI] = Vector2.Lerp(link.initUv2s[link.topLeftI], uv2s[0], perc);
                newUv2s[link.bottomLeftI] = Vector2.Lerp(link.initUv2s[link.bottomLeftI], uv2s[1], perc);
                newUv2s[link.bottomRightI] = Vector2.Lerp(link.initUv2s[link.bottomRightI], uv2s[2], perc);
                newUv2s[link.topRightI] = Vector2.Lerp(link.initUv2s[link.topRightI], uv2s[3], perc);

                link.mesh.uv2 = newUv2s;
            }
        }
        else
        {
            StopSprite(link.index);
        }
    }
}
