/*
 * Acts as the scene-wide hub for a sprite system built on SpriteSheet objects. A single instance,
 * found with FindObjectOfType and kept in a static field, owns the sheet array, and static methods
 * forward per-sprite reads and writes to the sheet picked by index. OnAwake, run from Awake only
 * when operateSolo is set, sets started, finds the instance and calls Reset, which collects each
 * SpriteComponent, resets them, force-initialises active sheets and then initialises the
 * components. Each LateUpdate, once started, refreshes every active sheet and fits its mesh bounds
 * to the camera view, while in the editor OnDrawGizmos refreshes flagged sheets when not playing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteManager : MonoBehaviour
{
    /// <summary>
    /// Indexed by the sheetIndex value that the static forwarders take.
    /// </summary>
    public SpriteSheet[] spriteSheets;

    /// <summary>
    /// Filled by Init and cleared by OnDisable; the static methods read it without checking, except
    /// where noted.
    /// </summary>
    public static SpriteManager instance = null;

    /// <summary>
    /// World units per pixel: with 1/128, PixelToUnit(128) returns 1.
    /// </summary>
    public float pixelScale = 1 / 128f;
    public int allocSize = 20; 

    public float sheetLayerSpacing = 0.25f; 
    /// <summary>
    /// With the default pixelScale this is 200/128 = 1.5625.
    /// </summary>
    public float offsetScale { get { return pixelScale * 200; } }

    /// <summary>
    /// Parallel to scIndexes: entry i owns slots 2i and 2i+1 there.
    /// </summary>
    public List<SpriteComponent> spriteComponents = new List<SpriteComponent>();

    public bool cullInEditor;

    public bool drawGizmos = true;

    /// <summary>
    /// Only drawn here, as a red gizmo sphere.
    /// </summary>
    public Vector3 inActiveLocation = Vector3.zero;

    /// <summary>
    /// True between OnAwake and a level load or OnDisable; LateUpdate does nothing while it is
    /// false.
    /// </summary>
    public static bool started;

    /// <summary>
    /// Two ints per registered component, its sheet index then its sprite index, both -1 until
    /// ReportSheetIndex or ReportSpriteIndex fills them. Example: the third component uses slots 4
    /// and 5.
    /// </summary>
    public int[] scIndexes;

    public static bool resetting;

    public bool operateSolo;

    /// <summary>
    /// Passed to each sheet's UpdateSheet.
    /// </summary>
    public bool endlessMode;

    #region UNITY

    /// <summary>
    /// Both overloads read instance, so the manager must be initialised.
    /// </summary>
    public static float PixelToUnit(int pixel)
    {
        return pixel * instance.pixelScale;
    }

    public static float PixelToUnit(float pixel)
    {
        return pixel * instance.pixelScale;
    }

    void OnLevelWasLoaded()
    {        
        started = false;
    }

    void Awake()
    {
        // Without operateSolo, Awake does nothing, and started stays false until OnAwake is
        // called.
        if (operateSolo)
        {
            OnAwake();
        }
    }

    public static void OnAwake()
    {
        started = true;
        Init();
        instance.Reset();
    }

    public static void Init()
    {
        Debug.Log("sprite manager init called");
        if (instance == null)
        {
            // Only searches when no instance is cached; OnDisable clears the cache so the next
            // Init searches again.
            instance = FindObjectOfType(typeof(SpriteManager)) as SpriteManager;
        }
    }
        
    public void LateUpdate()
    {
        // Corners of the camera view on its near plane; their difference is the view's world-space
        // size.
        float nc = Camera.main.nearClipPlane;
        Vector3 bottomLeft = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, nc));
        Vector3 topRight = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, nc));
        Vector3 bounds = topRight - bottomLeft; 

        if (instance.spriteSheets != null && started)
        {
            for (int i = 0; i < instance.spriteSheets.Length; i++)
            {
                if (instance.spriteSheets[i] != null && instance.spriteSheets[i].gameObject.activeInHierarchy)
                {
                    if (started || instance.spriteSheets[i].updateEditorSprites){
                        instance.spriteSheets[i].UpdateSheet(instance.endlessMode);
                        // z is the near-clip distance plus layer times spacing: near 0.3, layer 2
                        // and spacing 0.25 give 0.8.
                        bottomLeft.z = nc + instance.spriteSheets[i].layer * instance.sheetLayerSpacing;
                        // Set after UpdateSheet, so the shared mesh's bounds are the view
                        // rectangle, centred on it, whatever the sprite vertices are.
                        instance.spriteSheets[i].meshFilter.sharedMesh.bounds = new Bounds(bottomLeft + bounds * .5f, bounds);
                    }
                }
            }
        }
    }

    #endregion

    #region STATIC_GETTERS
    public static void FindSpriteComponents()
    {
        // Rebuilds from scratch: clearing the index pairs loses any reported sheet and sprite
        // indices until components report again.
        instance.spriteComponents.Clear(); 
        instance.scIndexes = null; 

        SpriteComponent[] temp = FindObjectsOfType(typeof(SpriteComponent)) as SpriteComponent[];
        
        foreach (SpriteComponent sc in temp)
        {
            if (!instance.spriteComponents.Contains(sc))
                AddSpriteComponent(sc);
        }
    }

    public static void AddSpriteComponent(SpriteComponent sc)
    {
        if (!instance.spriteComponents.Contains(sc))
        {
            instance.spriteComponents.Add(sc);
            // Grows the pair array by two slots per component by copying, seeding the new pair
            // with -1.
            if (instance.scIndexes == null)
            {
                instance.scIndexes = new int[] { -1, -1 };
            }
            else{
                int[] temp = instance.scIndexes;
                instance.scIndexes = new int[instance.scIndexes.Length + 2];
                temp.CopyTo(instance.scIndexes, 0);
                instance.scIndexes[instance.scIndexes.Length - 2] = -1; 
                instance.scIndexes[instance.scIndexes.Length - 1] = -1; 
            }
        }
    }

    /// <summary>
    /// Removes by list position; scIndexes loses the slots at scI*2 and scI*2+1 so it stays aligned
    /// with the list.
    /// </summary>
    public static void RemoveSpriteComponent(int scI)
    {
        // Removing the last component leaves scIndexes null, the same state as before any add.
        if (instance.spriteComponents.Count == 1)
        {
            instance.scIndexes = null; 
        }
        else
        {
            int[] temp = instance.scIndexes;
            instance.scIndexes = new int[instance.scIndexes.Length - 2]; 
            // Example: with three components, removing index 1 keeps slots 0 and 1, skips 2 and 3,
            // and moves 4 and 5 down to 2 and 3.
            for (int i = 0; i < temp.Length; i++)
            {
                if (i < (scI * 2))
                {
                    instance.scIndexes[i] = temp[i];
                }
                else if (i > (scI * 2) + 1)
                {
                    instance.scIndexes[i - 2] = temp[i];
                } 
            }
        }
        // RemoveAt comes last because the Count check above must see the list before removal.
        instance.spriteComponents.RemoveAt(scI);
    }

    public static void RemoveSpriteComponent(SpriteComponent sc)
    {
        int scI = instance.spriteComponents.IndexOf(sc);
        // A component that is not in the list is ignored.
        if (sc != null && scI >= 0)
        {
            RemoveSpriteComponent(scI);
        }
    }

    public static void ReportSheetIndex(SpriteComponent sc, int sheetIndex)
    {
        // Unregistered components are ignored; registered ones write into their own pair.
        int scI = instance.spriteComponents.IndexOf(sc);
        if (scI == -1)
            return;
        instance.scIndexes[scI * 2] = sheetIndex;
    }
    public static void ReportSpriteIndex(SpriteComponent sc, int spriteIndex)
    {
        int scI = instance.spriteComponents.IndexOf(sc);
        if (scI == -1)
            return;
        instance.scIndexes[scI * 2 + 1] = spriteIndex;
    }
   
    public static void SetSheetLayer(int sheetIndex, int layer)
    {
        instance.spriteSheets[sheetIndex].layer = layer;
    }

    public static void ResetSheetLayer(int sheetIndex)
    {
        instance.spriteSheets[sheetIndex].ResetLayer();
    }

    public static int GetSheetByName(string sheetName)
    {
        // Starts the manager lazily. Each sheet checked is initialised before its name is
        // compared, names match ignoring case, and the first match or -1 is returned.
        if (instance == null)
        {
            Init();
            instance.Reset();
        }
        for (int i = 0; i < instance.spriteSheets.Length; i++)
        {
            instance.spriteSheets[i].Init();
            if (instance.spriteSheets[i].sheetName.ToLower() == sheetName.ToLower())
            {
                return i;
            }            
        }
        return -1;
    }

    public static Color[] GetSpriteColors(int sheetIndex, int spriteIndex)
    {
        // This and the other forwarders without a range check index spriteSheets directly, so a
        // bad sheet index throws IndexOutOfRangeException.
        return instance.spriteSheets[sheetIndex].GetSpriteColors(spriteIndex);
    }

    public static Vector2[] GetSpriteUv2s(int sheetIndex, int spriteIndex)
    {
        return instance.spriteSheets[sheetIndex].GetSpriteUv2s(spriteIndex);
    }    

    public static Bounds GetSpriteBounds(int sheetIndex, int spriteIndex)
    {
        return instance.spriteSheets[sheetIndex].GetSpriteBounds(spriteIndex);
    }

    public static string GetFrameName(int sheetIndex, int frame)
    {
        return instance.spriteSheets[sheetIndex].GetFrameName(frame);
    }

    public static int GetFrameNum(int sheetIndex, int frame)
    {
        return instance.spriteSheets[sheetIndex].GetFrameNum(frame);
    }

    public static int GetSpriteFrame(int sheetIndex, int spriteIndex)
    {
        return instance.spriteSheets[sheetIndex].GetSpriteFrame(spriteIndex);
    }

    public static float GetFramePixelWidth(int sheetIndex, int frame)
    {
        return instance.spriteSheets[sheetIndex].GetFramePixelWidth(frame);
    }

    public static float GetFrameUnitWidth(int sheetIndex, int frame)
    {
        return instance.spriteSheets[sheetIndex].GetFrameUnitWidth(frame);
    }

    public static Vector2 GetFrameUnitDims(int sheetIndex, int frame)
    {
        return instance.spriteSheets[sheetIndex].GetFrameUnitDims(frame);
    }

    public static Vector2 GetFramePixelDims(int sheetIndex, int frame)
    {
        return instance.spriteSheets[sheetIndex].GetFramePixelDims(frame);
    }

    public static Transform GetSpriteTransform(int sheetIndex, int spriteIndex)
    {
        return instance.spriteSheets[sheetIndex].GetSpriteTransform(spriteIndex);
    }

    public static bool SheetIndexInRange(int index)
    {
        // Returns false when no manager exists, so it is usable before initialisation.
        if (instance == null)
            return false; 
        return index >= 0 && index < instance.spriteSheets.Length;
    }

    public static bool SpriteIndexInRange(int sheetIndex, int spriteIndex)
    {
        if (!SheetIndexInRange(sheetIndex))
            return false;
        return instance.spriteSheets[sheetIndex].SpriteIndexInRange(spriteIndex);
    }

    public static bool SpriteInUse(int sheetIndex, int spriteIndex)
    {
        if (!SpriteIndexInRange(sheetIndex, spriteIndex))
            return false;
        return instance.spriteSheets[sheetIndex].SpriteInUse(spriteIndex);
    }
    
    public static bool ContainsAnimation(int sheetIndex, string animationName)
    {
        return instance.spriteSheets[sheetIndex].ContainsAnimation(animationName);
    }

    public static int[] GetAnimFrames(int sheetIndex, string animName)
    {
        return instance.spriteSheets[sheetIndex].GetAnimFrames(animName);
    }

	public static int GetTotalSpritesInSheet(int sheetIndex){
		return instance.spriteSheets[sheetIndex].sprites.Length;
	}

    #endregion

    #region STATIC_SETTERS
    
    public static void SetSpriteColor(int sheetIndex, int spriteIndex, Color inColor)
    {
        instance.spriteSheets[sheetIndex].SetSpriteColor(spriteIndex, inColor);
    }

    public static void SetSpriteColors(int sheetIndex, int spriteIndex, Color[] inColors)
    {
        instance.spriteSheets[sheetIndex].SetSpriteColors(spriteIndex, inColors);
    }

    public static void SetSpriteUV2(int sheetIndex, int spriteIndex, Vector2 inUV2)
    { 
        instance.spriteSheets[sheetIndex].SetSpriteUV2(spriteIndex, inUV2);
    }

    public static void SetSpriteUV2s(int sheetIndex, int spriteIndex, Vector2[] inUV2s)
    { 
        instance.spriteSheets[sheetIndex].SetSpriteUV2s(spriteIndex, inUV2s);
    }

    public static void SetSpriteMeshOffset(int sheetIndex, int spriteIndex, Vector3 offset)
    {
        instance.spriteSheets[sheetIndex].SetSpriteMeshOffset(spriteIndex, offset);
    }

    public static Vector3 GetSpriteMeshOffset(int sheetIndex, int spriteIndex)
    {
        return instance.spriteSheets[sheetIndex].GetSpriteMeshOffset(spriteIndex);
    }

    public static bool SetSpriteFrame(int sheetIndex, int spriteIndex, int frame)
    {
        return instance.spriteSheets[sheetIndex].SetSpriteFrame(spriteIndex, frame);
    }

    public static void SetSpriteFlipX(int sheetIndex, int spriteIndex, bool doFlip)
    {
        // Setters that first call SpriteIndexInRange skip bad indices silently instead of
        // throwing.
        if (!SpriteIndexInRange(sheetIndex, spriteIndex))
            return;
        instance.spriteSheets[sheetIndex].SetSpriteFlipX(spriteIndex, doFlip);
    }

    public static void SetSpriteFlipY(int sheetIndex, int spriteIndex, bool doFlip)
    {
        if (!SpriteIndexInRange(sheetIndex, spriteIndex))
            return;
        instance.spriteSheets[sheetIndex].SetSpriteFlipY(spriteIndex, doFlip);
    }

    public static void SetSpriteBottomPivot(int sheetIndex, int spriteIndex, bool useBottomPivot)
    {
        instance.spriteSheets[sheetIndex].SetSpriteBottomPivot(spriteIndex, useBottomPivot);
    }

    public static void SetSpriteClient(int sheetIndex, int spriteIndex, Transform client)
    { 
        instance.spriteSheets[sheetIndex].SetSpriteClient(spriteIndex, client);
    }
    
    public static int GetSpriteFlip(int sheetIndex, int spriteIndex)
    {
        // Encodes flips: 2 both, 1 vertical only, 0 horizontal only, and -1 for neither or for a
        // hidden sprite.
        if (!instance.spriteSheets[sheetIndex].sprites[spriteIndex].hidden)
        {
            int result = -1;
            bool flipX = instance.spriteSheets[sheetIndex].sprites[spriteIndex].flipX;
            bool flipY = instance.spriteSheets[sheetIndex].sprites[spriteIndex].flipY;
            if (flipX && flipY)
            {
                result = 2;
            }
            else if (flipY)
            {
                result = 1;
            }
            else if (flipX)
            {
                result = 0;
            }
            return result;
        }
        return -1; 
    }

    public static void SetSpriteLayer(int sheetIndex, int spriteIndex, int layer)
    {
        if (!SpriteIndexInRange(sheetIndex, spriteIndex))
            return;
        instance.spriteSheets[sheetIndex].SetSpriteLayer(spriteIndex, layer);
    }

    public static void SetSpriteVisibility(int sheetIndex, int spriteIndex, bool val)
    {
        if (!SpriteIndexInRange(sheetIndex, spriteIndex))
            return;
        instance.spriteSheets[sheetIndex].SetSpriteVisibility(spriteIndex, val);
    }

    public static void SetSpriteActive(int sheetIndex, int spriteIndex, bool val)
    {
        if (!SpriteIndexInRange(sheetIndex, spriteIndex))
            return;
        instance.spriteSheets[sheetIndex].SetSpriteActive(spriteIndex, val);
    }

    public static void SetSpriteActiveAndVisible(int sheetIndex, int spriteIndex, bool val)
    {
        if (!SpriteIndexInRange(sheetIndex, spriteIndex))
            return;
        instance.spriteSheets[sheetIndex].SetSpriteActiveAndVisible(spriteIndex, val);
    }

    public static void SetSpriteCull(int sheetIndex, int spriteIndex, bool val)
    {
        instance.spriteSheets[sheetIndex].SetSpriteCull(spriteIndex, val);
    }

    public static void SetSpriteHidden(int sheetIndex, int spriteIndex, bool val)
    {
        instance.spriteSheets[sheetIndex].SetSpriteHidden(spriteIndex, val);
    }

    public static void SetSpritePatrolling(int sheetIndex, int spriteIndex, bool val)
    {
        instance.spriteSheets[sheetIndex].SetSpritePatrolling(spriteIndex, val);
    }

    public static void ScaleSpriteUVs(int sheetIndex, int spriteIndex, Vector2 scaleVector)
    {
        instance.spriteSheets[sheetIndex].ScaleSpriteUVs(spriteIndex, scaleVector);
    }
    
    public static void SetSpriteUVScale(int sheetIndex, int spriteIndex, Vector2 scale)
    {
        instance.spriteSheets[sheetIndex].SetSpriteUVScale(spriteIndex, scale);
    }

    #endregion

    #region STATIC_OTHER

    public static bool GetSpriteVisibility(int sheetIndex, int spriteIndex)
    {
        return instance.spriteSheets[sheetIndex].GetSpriteVisibility(spriteIndex);
    }

    public static bool GetSpriteActive(int sheetIndex, int spriteIndex)
    {
        return instance.spriteSheets[sheetIndex].GetSpriteActive(spriteIndex);
    }

    public static int GetSpriteLayer(int sheetIndex, int spriteIndex)
    {
        return instance.spriteSheets[sheetIndex].GetSpriteLayer(spriteIndex);
    }

    public static int AddSprite(int sheetIndex, int frame, Transform client, Vector3 facingNormal, MeshWinding winding, Color vertColor )
    {
        // Arguments are reordered for the sheet, which takes the frame last.
        return instance.spriteSheets[sheetIndex].AddSprite(client, facingNormal, winding, vertColor, frame);
    }

    public static void RemoveSprite(int sheetIndex, int spriteIndex)
    {
        instance.spriteSheets[sheetIndex].RemoveSprite(spriteIndex);
    }
    
    void OnDisable()
    {
        // Clearing instance and started stops LateUpdate work and makes the next Init search the
        // scene again.
        Debug.Log( this  + " on disable called");
        started = false;
        instance = null;
    }

    #endregion

    #region NON_STATIC_UPDATERS

    public void Reset()
    {
        // Order matters: components are reset, then every active sheet is force-initialised, and
        // only then are components initialised.
        Debug.Log(this + " reset called and there are "+ spriteComponents.Count + " sprite components");
        // Only when neither started nor cached: runs a full garbage collection, then looks up the
        // instance.
        if (!started && instance == null){
            System.GC.Collect();
            Init(); 
        }
        FindSpriteComponents(); 
        foreach (SpriteComponent sc in spriteComponents)
        {
            sc.Reset();
        }

        if (spriteSheets != null)
        {
            foreach (SpriteSheet ss in spriteSheets)
            {
                if (ss != null && ss.gameObject.activeInHierarchy)
                {
                    ss.ForceInit();
                }
            }
        }
        foreach (SpriteComponent sc in spriteComponents)
        {
            sc.Init();
        }
    }

    public void UpdateEditorSprites()
    {
        // Falls back to a full Reset when no instance is cached.
        if (instance == null)
        {
            Reset(); 
        }
        for (int i = 0; i < spriteSheets.Length; i++)
        {
            if (spriteSheets[i] != null && spriteSheets[i].updateEditorSprites && spriteSheets[i].gameObject.activeInHierarchy)
            {
                // A sheet with no frames yet is force-initialised before it is updated.
                if (spriteSheets[i].frameCount == 0)
                {
                    spriteSheets[i].ForceInit(); 
                }
                spriteSheets[i].UpdateSheet(instance.endlessMode);
            }
        }
        // Each non-null component then gets its gizmo pass.
        foreach(SpriteComponent sc in spriteComponents)
        {
            if (sc != null)
            {
                sc.OnGizmos(); 
            }                      
        }
    }

    #endregion

    #region GIZMOS

    void OnDrawGizmos()
    {
        if (drawGizmos)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(inActiveLocation, 1); 
            // Outside play mode, drawing gizmos refreshes flagged sheets, so sprites update
            // without entering play mode.
            if (spriteSheets != null && !Application.isPlaying)
            {
                UpdateEditorSprites(); 
            }
        }        
    }
    #endregion

}
