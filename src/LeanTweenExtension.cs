/*
 * Adds setSprite extensions that redirect an alpha or scale LeanTween descriptor onto a
 * tk2dSprite's color or scale. Each supported case seeds the start value from the sprite and
 * installs an update callback that writes the tweened float into the sprite. The method then
 * clears onUpdateFloat and sets the type to CALLBACK, leaving that callback to apply the value.
 */
using UnityEngine;

public static class LeanTweenExtension {
    static System.Action<float, object> gr;
    public static LTDescr setSprite(this LTDescr ltdescr, tk2dSprite sprite) {
        if(sprite == null) {
            throw new UnityException("LeanTween.setSprite(): no sprite provided");
        }

        switch(ltdescr.type) {
            case TweenAction.ALPHA:
                // Only x of the from-vector carries the starting alpha.
                ltdescr.setFrom(new Vector3 (sprite.color.a, 0, 0));
                ltdescr.setOnUpdate( (float alpha, object tk2dspr)=> {
                    Color cur = ((tk2dSprite)tk2dspr).color;
                    cur.a = alpha;
                    ((tk2dSprite)tk2dspr).color = cur;
                }, sprite);
                break;
            case TweenAction.SCALE:
                // The callbacks write the tweened float to the chosen axis and read the other axes
                // from the sprite's current scale; for example, SCALE_X at 2 with scale (1,3,1)
                // gives (2,3,1).
                ltdescr.setFrom(sprite.scale);
                ltdescr.setOnUpdate( (float scale, object tk2dspr) =>  {
                    ((tk2dSprite)tk2dspr).scale = new Vector3(scale, scale, sprite.scale.z);
                }, sprite);
                break;
            case TweenAction.SCALE_X:
                ltdescr.setFrom(sprite.scale);
                ltdescr.setOnUpdate( (float scale, object tk2dspr) =>  {
                    ((tk2dSprite)tk2dspr).scale = new Vector3(scale, sprite.scale.y, sprite.scale.z);
                }, sprite);
                break;
            case TweenAction.SCALE_Y:
                ltdescr.setFrom(sprite.scale);
                ltdescr.setOnUpdate( (float scale, object tk2dspr) => {
                    ((tk2dSprite)tk2dspr).scale = new Vector3(sprite.scale.x, scale, sprite.scale.z);
                }, sprite);
                break;
            case TweenAction.SCALE_Z:
                ltdescr.setFrom(sprite.scale);
                ltdescr.setOnUpdate( (float scale, object tk2dspr) => {
                    ((tk2dSprite)tk2dspr).scale = new Vector3(sprite.scale.x, sprite.scale.y, scale);
                }, sprite);
                break;
            // Any other action type throws.
            default:
                throw new UnityException("LeanTween.setSprite(): action not yet supported " + ltdescr.type);
        }
        ltdescr.onUpdateFloat = null;
        ltdescr.type = TweenAction.CALLBACK;

        return ltdescr;
    }

    /// <summary>
    /// Looks up the tk2dSprite on the descriptor's transform and throws if either is missing.
    /// </summary>
    public static LTDescr setSprite(this LTDescr ltdescr) {
        if(ltdescr.trans == null) {
            throw new UnityException("LeanTween.setSprite(): no gameobject set");
        }
        tk2dSprite spr = ltdescr.trans.GetComponent<tk2dSprite>();
        if(spr == null) {
            throw new UnityException("LeanTween.setSprite(): no sprite component found");
        }
        return setSprite(ltdescr, spr);
    }
}
