/*
 * Each frame, sets a tiled sprite's height so it spans the distance to targetObject, measured in
 * texel units.
 */
using UnityEngine;

public class RopeSpriteTiling : MonoBehaviour
{
    public Transform targetObject;
    tk2dTiledSprite sprite;
    float currentDistance;
    Vector2 texelSize;

    void Awake()
    {
       sprite = GetComponent<tk2dTiledSprite>();
       texelSize = sprite.CurrentSprite.texelSize;
       currentDistance = 0f;
    }

    void Update()
    {
        // A distance of 3 with a texel height of 0.01 gives 300; dimensions are rewritten only
        // when this value changes.
        float newDistance = (transform.position - targetObject.transform.position).magnitude / texelSize.y;
        if (newDistance != currentDistance)
        {
            Vector2 newDims = new Vector2(sprite.dimensions.x, newDistance);
            sprite.dimensions = newDims;
            currentDistance = newDistance;
        }
    }
}
