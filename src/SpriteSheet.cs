/*
 * Packs many textured quads into one shared Mesh on this object. Init parses frame rectangles from
 * an XML sheet into UV corners and named animations. AddSprite hands out a slot index, and each
 * slot owns four vertices and six triangle indices inside the shared buffers. Vertices are
 * computed in world space from each sprite's client Transform, and setters only edit the CPU-side
 * arrays and raise per-array dirty flags, which UpdateMesh later copies into the mesh. Triangle
 * blocks follow drawOrder, sorted by sprite layer, while vertex blocks stay in allocation order.
 * Init must run before any sprite is added, because AddSprite and SetSpriteFrame read the frames
 * array.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// Init fetches both components, and every mesh write goes through the MeshFilter's shared mesh, so
/// both attributes keep those components on the object.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]

public class SpriteSheet : MonoBehaviour
{
  public string sheetName;
  public TextAsset xml;
  public Material mat;
  public bool updateEditorSprites;
  /// <summary>
  /// Layer value captured into _def_layer by Init, which ResetLayer later restores.
  /// </summary>
  public int layer;
  public bool isUISpritesheet;
  protected int _def_layer;
  /// <summary>
  /// Maps a lower-cased frame name to the indices of all frames carrying that name, in the order
  /// they appear in the XML.
  /// </summary>
  protected Dictionary<string, int[]> animFrames = new Dictionary<string, int[]>();
  /// <summary>
  /// Sprite indices in drawing order; the entry at position i owns tris[i*6] to tris[i*6+5].
  /// </summary>
  protected List<int> drawOrder = new List<int>();
  protected Texture tex;
  protected MeshRenderer _meshRenderer;
  protected MeshFilter _meshFilter;
  protected bool initialized;
  protected Frame[] frames;
  /// <summary>
  /// Slot array that grows by SpriteManager.instance.allocSize; a sprite's index in it is the
  /// handle returned by AddSprite.
  /// </summary>
  public SCMSprite[] sprites;
  /// <summary>
  /// Each in-use sprite owns four consecutive entries in these per-vertex arrays, starting at its
  /// componentStartIndex, and six entries in tris, starting at its triStartIndex.
  /// </summary>
  protected Vector3[] verts;
  protected Vector3[] normals;
  protected Vector2[] uvs;
  protected Vector2[] uvs2;
  protected Color[] colors;
  protected int[] tris;
  /// <summary>
  /// Dirty flags that let UpdateMesh skip uploading arrays that have not been edited since the last
  /// flush.
  /// </summary>
  protected bool vertsChanged;
  protected bool normalsChanged;
  protected bool uvsChanged;
  protected bool uvs2Changed;
  protected bool colorsChanged;
  protected bool trisChanged;
  protected int _activeSprites;
  /// <summary>
  /// Set by Start; until then UpdateSheet culls only when SpriteManager.instance.cullInEditor is
  /// on.
  /// </summary>
  protected bool started;

  public MeshRenderer meshRenderer
  {
    get { return _meshRenderer; }
  }

  public MeshFilter meshFilter
  {
    get { return _meshFilter; }
  }

  public int activeSprites
  {
    get { return _activeSprites; }
  }

  public int frameCount
  {
    // Returns 0 before Init has parsed a sheet.
    get { return frames == null ? 0 : frames.Length; }
  }

  void Start()
  {
    started = true;
  }

  /// <summary>
  /// Parsing runs only once, until ForceInit clears the initialized flag. The component and
  /// transform setup above that check runs on every call.
  /// </summary>
  public void Init()
  {
    _meshRenderer = GetComponent<MeshRenderer>();
    _meshFilter = GetComponent<MeshFilter>();
    _def_layer = layer;
    _meshRenderer.sharedMaterial = mat;
    // World-space vertices are built from each client's localToWorldMatrix, so the sheet's own
    // transform is forced to identity; any other transform would be applied on top and displace
    // every sprite.
    transform.position = Vector3.zero;
    transform.rotation = Quaternion.Euler(Vector3.zero);
    transform.localScale = Vector3.one;
    if (!initialized && xml != null)
    {
      ClearSprites();
      animFrames.Clear();
      // Existing sprites and mesh data are dropped, because frame indices from an earlier sheet
      // may no longer be valid.
      meshFilter.sharedMesh.Clear();
      Dictionary<string, List<int>> tempFrames = new Dictionary<string, List<int>>();
      tex = _meshRenderer.sharedMaterial.GetTexture("_MainTex");
      XmlDocument xmlDoc = new XmlDocument();
      // With a null resolver, external entities and DTDs are not fetched while the sheet loads.
      xmlDoc.XmlResolver = null;
      xmlDoc.LoadXml(xml.text);
      XmlNodeList frameList = xmlDoc.GetElementsByTagName("Frame");
      // Iterate over our XmlNodeList
      frames = new Frame[frameList.Count];
      for (int idx = 0; idx < frames.Length; idx++)
      {
        Frame frame = new Frame();
        // Frame children are read by position: 0 is the name, 1 the pixel rect "x y w h", 2 the
        // number, 3 the frame scale, 4 the time scale and 5 the offset "x y z". Reordering them in
        // the XML breaks parsing. Names are lower-cased so animation lookups ignore case.
        frame.name = frameList[idx].ChildNodes[0].InnerText.ToLower();
        frame.num = int.Parse(frameList[idx].ChildNodes[2].InnerText);
        char[] space = { ' ' };
        string[] pixVals = frameList[idx].ChildNodes[1].InnerText.Split(space);
        frame.pixelArea = new Rect(int.Parse(pixVals[0]), int.Parse(pixVals[1]), int.Parse(pixVals[2]), int.Parse(pixVals[3]));
        // The pixel y is measured from the top, so v is flipped. For example, rect (32, 0, 64, 64)
        // on a 256x256 texture gives uv0 (0.125, 1), uv1 (0.125, 0.75), uv2 (0.375, 0.75) and uv3
        // (0.375, 1). These are the top-left, bottom-left, bottom-right and top-right corners.
        frame.uv0 = new Vector2((frame.pixelArea.xMin) / tex.width, 1 - (frame.pixelArea.yMin) / tex.height);
        frame.uv1 = new Vector2((frame.pixelArea.xMin) / tex.width, 1 - (frame.pixelArea.yMax) / tex.height);
        frame.uv2 = new Vector2((frame.pixelArea.xMax) / tex.width, 1 - (frame.pixelArea.yMax) / tex.height);
        frame.uv3 = new Vector2((frame.pixelArea.xMax) / tex.width, 1 - (frame.pixelArea.yMin) / tex.height);
        // The invariant culture makes "0.5" parse the same on machines whose locale uses a comma
        // decimal separator.
        frame.frameScale = float.Parse(frameList[idx].ChildNodes[3].InnerText, CultureInfo.InvariantCulture);
        frame.timeScale = float.Parse(frameList[idx].ChildNodes[4].InnerText, CultureInfo.InvariantCulture);
        pixVals = frameList[idx].ChildNodes[5].InnerText.Split(space);
        frame.frameOffset = new Vector3(float.Parse(pixVals[0], CultureInfo.InvariantCulture), float.Parse(pixVals[1], CultureInfo.InvariantCulture), float.Parse(pixVals[2], CultureInfo.InvariantCulture));
        frames[idx] = frame;
        // Frames sharing a name are grouped into one animation, in XML order. A name seen for the
        // first time starts a new list.
        if (tempFrames.ContainsKey(frame.name))
          tempFrames[frame.name].Add(idx);
        else
        {
          tempFrames.Add(frame.name, new List<int>());
          tempFrames[frame.name].Add(idx);
        }
      }
      // The lists are copied into fixed arrays so that GetAnimFrames can return them directly.
      foreach (String key in tempFrames.Keys)
      {
        animFrames.Add(key, new int[tempFrames[key].Count]);
        for (int idx = 0; idx < tempFrames[key].Count; idx++)
          animFrames[key][idx] = tempFrames[key][idx];
      }
      initialized = true;
    }
  }

  /// <summary>
  /// Clears the flag so that Init parses the XML again and discards all current sprites.
  /// </summary>
  public void ForceInit()
  {
    initialized = false;
    Init();
  }

  public void ResetLayer()
  {
    layer = _def_layer;
  }

  /// <summary>
  /// Runs per frame to refresh visibility, remove orphaned sprites, recompute the vertices of shown
  /// sprites and flush dirty arrays to the mesh.
  /// </summary>
  public void UpdateSheet(bool endlessMode)
  {
    if (Level.instance == null)
      Level.Init();
    if (sprites != null && activeSprites > 0)
    {
      // Culling needs the level camera, so it is skipped if Level.Init did not produce an
      // instance.
      bool doCulling = true;
      if (Level.instance == null)
        doCulling = false;
      int i = 0;
      for (i = 0; i < sprites.Length; i++)
      {
        if (sprites[i].inUse && sprites[i].isActive)
        {
          // Patrolling sprites and sprites with doCull off are never culled. SetSpriteVisibility
          // also sets hidden, so a culled sprite is marked hidden here.
          if (doCulling && sprites[i].doCull && !sprites[i].patrolling && (started || SpriteManager.instance.cullInEditor))
          {
            if (!Level.instance.camController.ContiansBounds(sprites[i].bounds))
              SetSpriteVisibility(i, false);
            else
              SetSpriteVisibility(i, true);
          }
          else
            SetSpriteVisibility(i, true);
          // A sprite whose client Transform is gone is freed, but only when it would otherwise be
          // refreshed. A hidden sprite in normal mode keeps its slot until it is shown again.
          if (((!sprites[i].hidden || endlessMode) || sprites[i].dontHide) && sprites[i].client == null)
            RemoveSprite(i);
          else
          {
            if ((!sprites[i].hidden || endlessMode) || sprites[i].dontHide)
            {
              // Only shown sprites (or all sprites in endlessMode, or those flagged dontHide) are
              // recomputed, so culled sprites cost no vertex work.
              sprites[i].pastLocalToWorldMatrix = sprites[i].client.localToWorldMatrix;
              UpdateWorldVerts(i);
            }
          }
        }
      }
    }
    // Runs even when there are no sprites, so that a mesh left with stale vertices is cleared.
    UpdateMesh();
  }

  /// <summary>
  /// Repairs a state where the active count says sprites exist but the vertex buffers are missing,
  /// and also the case where the Mesh itself has lost its vertices.
  /// </summary>
  public void CheckActiveSprites()
  {
    if (activeSprites > 0)
    {
      if (verts == null || verts.Length < 4)
      {
        Debug.Log("there is an active sprite, but no buffers for it, rebuilding active sprites...");
        for (int i = 0; i < sprites.Length; i++)
        {
          // All start indices are reset first, so that InitializeArrays appends each live sprite
          // as a new block instead of writing into arrays that are gone.
          sprites[i].componentStartIndex = -1;
          sprites[i].triStartIndex = -1;
        }
        for (int i = 0; i < sprites.Length; i++)
        {
          if (sprites[i].inUse)
          {
            InitializeArrays(i);
            SetSpriteFrame(i, sprites[i].frame);
          }
        }

      }
    }

    if (activeSprites > 0)
    {
      if (meshFilter.sharedMesh.vertices == null || meshFilter.sharedMesh.vertices.Length < 4)
      {
        // Marking everything dirty makes UpdateMesh rebuild the whole mesh from the CPU arrays.
        vertsChanged = normalsChanged = uvsChanged = colorsChanged = trisChanged = true;
        UpdateMesh();
      }
    }
  }

  /// <summary>
  /// Drops every slot and buffer. Sprite indices handed out earlier become invalid.
  /// </summary>
  public void ClearSprites()
  {
    _activeSprites = 0;
    meshFilter.sharedMesh.Clear();
    sprites = null;
    drawOrder.Clear();
    verts = null;
    normals = null;
    uvs = null;
    uvs2 = null;
    colors = null;
    tris = null;
  }

  /// <summary>
  /// Appends count free slots after the existing ones, keeping earlier indices and their data. Each
  /// new slot is set to unused, with frame -1 and start indices -1, so InitializeArrays and
  /// SetSpriteFrame treat it as new.
  /// </summary>
  public void CacheSprites(int count)
  {
    int prevLen = sprites == null ? 0 : sprites.Length;
    if (prevLen > 0)
    {
      SCMSprite[] prevSprites = sprites;
      sprites = new SCMSprite[prevLen + count];
      prevSprites.CopyTo(sprites, 0);
    }
    else
      sprites = new SCMSprite[count];
    for (int i = prevLen; i < prevLen + count; i++)
    {
      sprites[i].inUse = false;
      sprites[i].isVisible = false;
      sprites[i].isActive = false;
      sprites[i].doCull = true;
      sprites[i].componentStartIndex = -1;
      sprites[i].layer = 0;
      sprites[i].triStartIndex = -1;
      sprites[i].flipX = false;
      sprites[i].flipY = false;
      sprites[i].frame = -1;
      sprites[i].useBottomPivot = false;
      sprites[i].winding = MeshWinding.CW;
      sprites[i].facingNormal = Vector3.back;
      // The ID always equals the slot's position in the array.
      sprites[i].ID = i;
    }
  }

  /// <summary>
  /// Returns the new sprite's slot index, or -1 when the frame is out of range. The sprite is built
  /// in order: buffers are grown, the frame geometry and UVs are set, it is appended to drawOrder,
  /// the triangles are re-sorted by layer, and the mesh is flushed.
  /// </summary>
  public int AddSprite(Transform client, Vector3 facingNormal, MeshWinding winding, Color vertColor, int frame)
  {
    if (frame < 0 || frame >= frames.Length)
    {
      Debug.LogError("Frame # " + frame + " is out of bounds");
      return -1;
    }
    // Grows only when every slot is taken, so the search below always finds a free slot after
    // growing.
    if (sprites == null || sprites.Length == activeSprites)
      CacheSprites(SpriteManager.instance.allocSize);
    for (int i = 0; i < sprites.Length; i++)
    {
      if (sprites[i].inUse == false)
      {
        _activeSprites++;
        sprites[i].inUse = true;
        sprites[i].isActive = true;
        // A sprite added for an inactive GameObject starts invisible, so UpdateWorldVerts parks
        // its quad at the inactive location.
        if (client.gameObject.activeInHierarchy)
          sprites[i].isVisible = true;
        else
          sprites[i].isVisible = false;

        sprites[i].client = client;
        sprites[i].pastLocalToWorldMatrix = new Matrix4x4();
        sprites[i].winding = winding;
        sprites[i].facingNormal = facingNormal;
        sprites[i].color = vertColor;
        InitializeArrays(i);
        // A fresh or freed slot has frame -1, so this call never takes the unchanged-frame
        // shortcut in SetSpriteFrame.
        SetSpriteFrame(i, frame);
        drawOrder.Add(i);
        SortDrawOrder();
        UpdateMesh();
        return i;
      }
    }
    return -1;
  }

  /// <summary>
  /// Frees a slot and compacts the shared buffers by one quad: each surviving sprite's vertex block
  /// moves to the next packed position in slot order, and its triangle indices are shifted to
  /// match.
  /// </summary>
  public void RemoveSprite(int index)
  {
    if (sprites == null || index < 0 || index >= sprites.Length)
    {
      Debug.LogWarning(this.ToString() + " attempting to remove sprite with index out of range");
      return;
    }
    _activeSprites--;
    // inUse is cleared before compaction so the loop below skips this sprite's block.
    sprites[index].inUse = false;
    sprites[index].isVisible = false;
    sprites[index].client = null;
    sprites[index].frame = -1;
    sprites[index].pastLocalToWorldMatrix = new Matrix4x4();
    if (sprites[index].componentStartIndex < 0)
      Debug.LogWarning("Sprite didn't seem to intialize in arrays before being removed.");
    else
    {
      // With no sprites left, the buffers are released and UpdateMesh later clears the mesh.
      if (activeSprites == 0)
      {
        drawOrder.Clear();
        verts = null;
        normals = null;
        uvs = null;
        uvs2 = null;
        colors = null;
        tris = null;
      }
      else
      {
        Vector3[] prevVerts = verts;
        verts = new Vector3[verts.Length - 4];
        Vector3[] prevNormals = normals;
        normals = new Vector3[normals.Length - 4];
        Vector2[] prevUvs = uvs;
        uvs = new Vector2[uvs.Length - 4];
        Vector2[] prevUvs2 = uvs2;
        uvs2 = new Vector2[uvs2.Length - 4];
        Color[] prevColors = colors;
        colors = new Color[colors.Length - 4];
        int[] prevTris = tris;
        tris = new int[tris.Length - 6];
        int i;
        int idx = 0;
        int newTriIdx, oldStart;
        // Draw position of the removed sprite. Triangle blocks before it keep their offset, and
        // those after it move up one block. drawOrder still contains the removed index at this
        // point, which is why Remove comes after the loop.
        int refTri = drawOrder.IndexOf(index) * 6;
        for (i = 0; i < sprites.Length; i++)
        {
          oldStart = sprites[i].componentStartIndex;
          if (sprites[i].inUse && oldStart >= 0)
          {
            // Example: sprites 0, 1 and 2, all in that draw order, and 1 is removed. Then refTri
            // is 6. Sprite 0 stays at vertex 0 and tris 0. Sprite 2 moves from vertex 8 to 4, so
            // triPosDif is -4, and its tris move from 12 to 6.
            sprites[i].componentStartIndex = newTriIdx = idx * 4;
            int oldTriIdx = drawOrder.IndexOf(i) * 6;
            int triPosDif = newTriIdx - oldStart;
            verts[newTriIdx] = prevVerts[oldStart];
            verts[newTriIdx + 1] = prevVerts[oldStart + 1];
            verts[newTriIdx + 2] = prevVerts[oldStart + 2];
            verts[newTriIdx + 3] = prevVerts[oldStart + 3];
            normals[newTriIdx] = prevNormals[oldStart];
            normals[newTriIdx + 1] = prevNormals[oldStart + 1];
            normals[newTriIdx + 2] = prevNormals[oldStart + 2];
            normals[newTriIdx + 3] = prevNormals[oldStart + 3];
            uvs[newTriIdx] = prevUvs[oldStart];
            uvs[newTriIdx + 1] = prevUvs[oldStart + 1];
            uvs[newTriIdx + 2] = prevUvs[oldStart + 2];
            uvs[newTriIdx + 3] = prevUvs[oldStart + 3];
            uvs2[newTriIdx] = prevUvs2[oldStart];
            uvs2[newTriIdx + 1] = prevUvs2[oldStart + 1];
            uvs2[newTriIdx + 2] = prevUvs2[oldStart + 2];
            uvs2[newTriIdx + 3] = prevUvs2[oldStart + 3];
            colors[newTriIdx] = prevColors[oldStart];
            colors[newTriIdx + 1] = prevColors[oldStart + 1];
            colors[newTriIdx + 2] = prevColors[oldStart + 2];
            colors[newTriIdx + 3] = prevColors[oldStart + 3];
            if (oldTriIdx < refTri)
            {
              tris[oldTriIdx] = prevTris[oldTriIdx] + triPosDif;
              tris[oldTriIdx + 1] = prevTris[oldTriIdx + 1] + triPosDif;
              tris[oldTriIdx + 2] = prevTris[oldTriIdx + 2] + triPosDif;
              tris[oldTriIdx + 3] = prevTris[oldTriIdx + 3] + triPosDif;
              tris[oldTriIdx + 4] = prevTris[oldTriIdx + 4] + triPosDif;
              tris[oldTriIdx + 5] = prevTris[oldTriIdx + 5] + triPosDif;
              sprites[i].triStartIndex = oldTriIdx;
            }
            else
            {
              tris[oldTriIdx - 6] = prevTris[oldTriIdx] + triPosDif;
              tris[oldTriIdx - 5] = prevTris[oldTriIdx + 1] + triPosDif;
              tris[oldTriIdx - 4] = prevTris[oldTriIdx + 2] + triPosDif;
              tris[oldTriIdx - 3] = prevTris[oldTriIdx + 3] + triPosDif;
              tris[oldTriIdx - 2] = prevTris[oldTriIdx + 4] + triPosDif;
              tris[oldTriIdx - 1] = prevTris[oldTriIdx + 5] + triPosDif;
              sprites[i].triStartIndex = oldTriIdx - 6;
            }
            idx++;
          }
        }
      }
    }
    // The flags are set but the mesh is not flushed here; UpdateMesh uploads the change.
    drawOrder.Remove(index);
    sprites[index].componentStartIndex = -1;
    sprites[index].layer = 0;
    sprites[index].triStartIndex = -1;
    vertsChanged = normalsChanged = colorsChanged = uvsChanged = uvs2Changed = trisChanged = true;
  }

  /// <summary>
  /// Gives a sprite buffer space if it has none, by appending four vertices and six triangle
  /// indices to the ends of the arrays. It then resets its normals, colours and second UVs and
  /// writes its triangle indices. Example: with two sprites, the arrays hold 8 vertices and 12
  /// indices, so the new sprite starts at vertex 8 and index 12.
  /// </summary>
  protected void InitializeArrays(int spriteIndex)
  {
    if (sprites[spriteIndex].componentStartIndex < 0)
    {
      if (verts == null)
      {
        verts = new Vector3[4];
        normals = new Vector3[4];
        uvs = new Vector2[4];
        uvs2 = new Vector2[4];
        colors = new Color[4];
        tris = new int[6];
        sprites[spriteIndex].componentStartIndex = 0;
        sprites[spriteIndex].triStartIndex = 0;
      }
      else
      {
        sprites[spriteIndex].componentStartIndex = verts.Length;
        // The new triangle block sits at the end of tris; SortDrawOrder later moves it to its
        // layer position.
        sprites[spriteIndex].triStartIndex = tris.Length;
        Vector3[] prevVerts = verts;
        verts = new Vector3[verts.Length + 4];
        prevVerts.CopyTo(verts, 0);
        Vector3[] prevNormals = normals;
        normals = new Vector3[normals.Length + 4];
        prevNormals.CopyTo(normals, 0);
        Vector2[] prevUvs = uvs;
        uvs = new Vector2[uvs.Length + 4];
        prevUvs.CopyTo(uvs, 0);
        Vector2[] prevUvs2 = uvs2;
        uvs2 = new Vector2[uvs2.Length + 4];
        prevUvs2.CopyTo(uvs2, 0);
        Color[] prevColors = colors;
        colors = new Color[colors.Length + 4];
        prevColors.CopyTo(colors, 0);
        int[] prevTris = tris;
        tris = new int[tris.Length + 6];
        prevTris.CopyTo(tris, 0);
      }
    }
    int triIdx = sprites[spriteIndex].componentStartIndex;

    normalsChanged = true;
    Vector3 thisNormal = sprites[spriteIndex].facingNormal.normalized;
    normals[triIdx] = thisNormal;
    normals[triIdx + 1] = thisNormal;
    normals[triIdx + 2] = thisNormal;
    normals[triIdx + 3] = thisNormal;

    colorsChanged = true;
    Color thisColor = sprites[spriteIndex].color;
    colors[triIdx] = thisColor;
    colors[triIdx + 1] = thisColor;
    colors[triIdx + 2] = thisColor;
    colors[triIdx + 3] = thisColor;

    uvs2Changed = true;
    // Second UVs start at zero; SetSpriteUV2 and SetSpriteUV2s overwrite them.
    uvs2[triIdx] = Vector2.zero;
    uvs2[triIdx + 1] = Vector2.zero;
    uvs2[triIdx + 2] = Vector2.zero;
    uvs2[triIdx + 3] = Vector2.zero;

    UpdateTris(spriteIndex);
  }

  /// <summary>
  /// Orders sprite indices by ascending layer, so higher layers get later triangle blocks in the
  /// index buffer.
  /// </summary>
  private int CompareSpriteLayers(int sA, int sB)
  {
    if (sprites[sA].layer > sprites[sB].layer)
      return 1;
    if (sprites[sA].layer < sprites[sB].layer)
      return -1;
    return 0;
  }

  /// <summary>
  /// Re-sorts drawOrder by layer and rewrites tris so that block i holds the triangles of
  /// drawOrder[i]. List.Sort is not stable, so sprites on the same layer can change relative order.
  /// Reading from a copy keeps blocks that are moved early from overwriting blocks still to be
  /// read.
  /// </summary>
  protected void SortDrawOrder()
  {
    drawOrder.Sort(CompareSpriteLayers);
    int[] oldTris = new int[tris.Length];
    tris.CopyTo(oldTris, 0);
    for (int i = 0; i < drawOrder.Count; i++)
    {
      int oldIdx = sprites[drawOrder[i]].triStartIndex;
      int newIdx = i * 6;
      tris[newIdx] = oldTris[oldIdx];
      tris[newIdx + 1] = oldTris[oldIdx + 1];
      tris[newIdx + 2] = oldTris[oldIdx + 2];
      tris[newIdx + 3] = oldTris[oldIdx + 3];
      tris[newIdx + 4] = oldTris[oldIdx + 4];
      tris[newIdx + 5] = oldTris[oldIdx + 5];
      sprites[drawOrder[i]].triStartIndex = newIdx;
    }
    trisChanged = true;
  }

  /// <summary>
  /// Returns true only when the frame actually changed and was applied. An unchanged frame returns
  /// false without doing any work. The corners are built in the local order top-left, bottom-left,
  /// bottom-right and top-right, centred on the client.
  /// </summary>
  public bool SetSpriteFrame(int spriteIndex, int frame)
  {
    if (frame < 0 || frame >= frames.Length)
    {
      Debug.LogError(sheetName + " frame of " + frame + " out of range of " + frames.Length);
      return false;
    }
    if (spriteIndex < 0 || spriteIndex >= sprites.Length)
    {
      Debug.LogError(sheetName + " sprite of " + spriteIndex + " out of range of " + sprites.Length);
      return false;
    }
    if (sprites[spriteIndex].frame != frame)
    {
      sprites[spriteIndex].frame = frame;
      Frame thisFrame = frames[frame];
      // Example: a frame 2 units wide and 1 unit high after scaling gives lv0 (-1, 0.5), lv1 (-1,
      // -0.5), lv2 (1, -0.5) and lv3 (1, 0.5).
      float frameWidth = SpriteManager.PixelToUnit(thisFrame.pixelArea.width) * thisFrame.frameScale;
      float frameHeight = SpriteManager.PixelToUnit(thisFrame.pixelArea.height) * thisFrame.frameScale;
      // The offset from the XML is scaled by the global offsetScale and replaces any offset set
      // earlier through SetSpriteMeshOffset.
      sprites[spriteIndex].meshOffset = thisFrame.frameOffset * SpriteManager.instance.offsetScale;
      sprites[spriteIndex].lv0.x = (frameWidth * -0.5f);
      sprites[spriteIndex].lv0.y = (frameHeight * 0.5f);
      sprites[spriteIndex].lv0.z = 0;
      sprites[spriteIndex].lv1.x = (frameWidth * -0.5f);
      sprites[spriteIndex].lv1.y = (frameHeight * -0.5f);
      sprites[spriteIndex].lv1.z = 0;
      sprites[spriteIndex].lv2.x = (frameWidth * 0.5f);
      sprites[spriteIndex].lv2.y = (frameHeight * -0.5f);
      sprites[spriteIndex].lv2.z = 0;
      sprites[spriteIndex].lv3.x = (frameWidth * 0.5f);
      sprites[spriteIndex].lv3.y = (frameHeight * 0.5f);
      sprites[spriteIndex].lv3.z = 0;

      int triIdx = sprites[spriteIndex].componentStartIndex;
      if (triIdx < 0 || triIdx > normals.Length - 4)
      {
        Debug.LogError(sheetName + " component index for " + spriteIndex + " of " + triIdx + " out of range of " + (normals.Length - 4));
        return false;
      }
      normals[triIdx].x = sprites[spriteIndex].lv0.x;
      normals[triIdx].y = sprites[spriteIndex].lv0.y;
      normals[triIdx + 1].x = sprites[spriteIndex].lv1.x;
      normals[triIdx + 1].y = sprites[spriteIndex].lv1.y;
      normals[triIdx + 2].x = sprites[spriteIndex].lv2.x;
      normals[triIdx + 2].y = sprites[spriteIndex].lv2.y;
      normals[triIdx + 3].x = sprites[spriteIndex].lv3.x;
      normals[triIdx + 3].y = sprites[spriteIndex].lv3.y;

      UpdateWorldVerts(spriteIndex);
      UpdateUVs(spriteIndex);
      return true;
    }
    return false;
  }

  /// <summary>
  /// Copies the frame's four UV corners into the sprite's slots in corner order. Any scaling
  /// applied earlier by ScaleSpriteUVs is undone.
  /// </summary>
  public void UpdateUVs(int spriteIndex)
  {
    Frame thisFrame = frames[sprites[spriteIndex].frame];
    int triIdx = sprites[spriteIndex].componentStartIndex;
    uvs[triIdx] = thisFrame.uv0;
    uvs[triIdx + 1] = thisFrame.uv1;
    uvs[triIdx + 2] = thisFrame.uv2;
    uvs[triIdx + 3] = thisFrame.uv3;
    uvsChanged = true;
  }

  /// <summary>
  /// Transforms the four local corners through the client's matrix into world space and stores the
  /// sprite's world bounds, which culling uses. It then writes the corners into the sprite's vertex
  /// slots, reordered for flipping.
  /// </summary>
  public void UpdateWorldVerts(int spriteIndex)
  {
    int triIdx = sprites[spriteIndex].componentStartIndex;
    int triIdx2 = triIdx + 1;
    int triIdx3 = triIdx + 2;
    int triIdx4 = triIdx + 3;
    if (triIdx < 0)
    {
      Debug.LogWarning(this.ToString() + " trying to use Update World Verts with no array setups!");
      return;
    }
    Vector3 p0 = new Vector3();
    Vector3 p1 = new Vector3();
    Vector3 p2 = new Vector3();
    Vector3 p3 = new Vector3();
    bool flipX = sprites[spriteIndex].flipX;
    bool flipY = sprites[spriteIndex].flipY;
    // Without an active client, the points stay at Vector3.zero and the bounds are left unchanged.
    if (sprites[spriteIndex].isActive && sprites[spriteIndex].client != null)
    {
      Matrix4x4 client = sprites[spriteIndex].client.localToWorldMatrix;
      Vector3 offset = sprites[spriteIndex].meshOffset;
      float scale = frames[sprites[spriteIndex].frame].frameScale;
      // Mirroring the offset keeps an off-centre sprite on the matching side when it is flipped.
      if (flipX)
        offset.x *= -1;
      if (flipY)
        offset.y *= -1;
      if (sprites[spriteIndex].useBottomPivot)
      {
        // Raising the quad by half its scaled height puts its bottom edge, rather than its centre,
        // at the client origin plus offset.
        Vector3 bottomOffset = new Vector3(0, SpriteManager.PixelToUnit(frames[sprites[spriteIndex].frame].pixelArea.height) * 0.5f * scale, 0);
        p0 = client.MultiplyPoint3x4(sprites[spriteIndex].lv0 + offset + bottomOffset);
        p1 = client.MultiplyPoint3x4(sprites[spriteIndex].lv1 + offset + bottomOffset);
        p2 = client.MultiplyPoint3x4(sprites[spriteIndex].lv2 + offset + bottomOffset);
        p3 = client.MultiplyPoint3x4(sprites[spriteIndex].lv3 + offset + bottomOffset);
      }
      else
      {
        p0 = client.MultiplyPoint3x4(sprites[spriteIndex].lv0 + offset);
        p1 = client.MultiplyPoint3x4(sprites[spriteIndex].lv1 + offset);
        p2 = client.MultiplyPoint3x4(sprites[spriteIndex].lv2 + offset);
        p3 = client.MultiplyPoint3x4(sprites[spriteIndex].lv3 + offset);
      }

      // Axis-aligned box around the four transformed corners, which also covers rotated or scaled
      // clients.
      float xMin = p0.x;
      float yMin = p0.y;
      float zMin = p0.z;
      float xMax = p0.x;
      float yMax = p0.y;
      float zMax = p0.z;
      if (p1.x < xMin)
        xMin = p1.x;
      if (p1.y < yMin)
        yMin = p1.y;
      if (p1.z < zMin)
        zMin = p1.z;

      if (p1.x > xMax)
        xMax = p1.x;
      if (p1.y > yMax)
        yMax = p1.y;
      if (p1.z > zMax)
        zMax = p1.z;

      if (p2.x < xMin)
        xMin = p2.x;
      if (p2.y < yMin)
        yMin = p2.y;
      if (p2.z < zMin)
        zMin = p2.z;

      if (p2.x > xMax)
        xMax = p2.x;
      if (p2.y > yMax)
        yMax = p2.y;
      if (p2.z > zMax)
        zMax = p2.z;

      if (p3.x < xMin)
        xMin = p3.x;
      if (p3.y < yMin)
        yMin = p3.y;
      if (p3.z < zMin)
        zMin = p3.z;

      if (p3.x > xMax)
        xMax = p3.x;
      if (p3.y > yMax)
        yMax = p3.y;
      if (p3.z > zMax)
        zMax = p3.z;

      Vector3 size = new Vector3();
      size.x = xMax - xMin;
      size.y = yMax - yMin;
      size.z = zMax - zMin;

      Vector3 center = new Vector3();
      center.x = xMin + (size.x) * 0.5f;
      center.y = yMin + (size.y) * 0.5f;
      center.z = zMin + (size.z) * 0.5f;

      sprites[spriteIndex].bounds.center = center;
      sprites[spriteIndex].bounds.size = size;
    }
    // Invisible sprites keep their slot, but all four vertices are collapsed to one point, so the
    // quad has no area and draws nothing.
    if (!sprites[spriteIndex].isVisible)
    {
      Vector3 inactiveLocation = SpriteManager.instance.inActiveLocation;
      p0 = inactiveLocation;
      p1 = inactiveLocation;
      p2 = inactiveLocation;
      p3 = inactiveLocation;
    }
    // Swapping corner positions while UVs stay in slot order mirrors the texture. flipX swaps left
    // and right (p3, p2, p1, p0), and flipY swaps top and bottom (p1, p0, p3, p2).
    if (flipX && flipY)
    {
      verts[triIdx] = p2;
      verts[triIdx2] = p3;
      verts[triIdx3] = p0;
      verts[triIdx4] = p1;
    }
    else if (flipX)
    {
      verts[triIdx] = p3;
      verts[triIdx2] = p2;
      verts[triIdx3] = p1;
      verts[triIdx4] = p0;
    }
    else if (flipY)
    {
      verts[triIdx] = p1;
      verts[triIdx2] = p0;
      verts[triIdx3] = p3;
      verts[triIdx4] = p2;
    }
    else
    {
      verts[triIdx] = p0;
      verts[triIdx2] = p1;
      verts[triIdx3] = p2;
      verts[triIdx4] = p3;
    }
    vertsChanged = true;
  }

  /// <summary>
  /// Writes the sprite's two triangles into its current draw slot, using its vertex block. For
  /// flipped sprites the index order is chosen so that each triangle covers the same world corners
  /// in the same rotation as unflipped. With flipX and CW, for example, slots 3, 0 and 2 hold p0,
  /// p3 and p1, the same triangle as the unflipped 0, 3, 1.
  /// </summary>
  public void UpdateTris(int spriteIndex)
  {
    int arrayStartPos = sprites[spriteIndex].triStartIndex;
    int triIdx = sprites[spriteIndex].componentStartIndex;
    bool flipX = sprites[spriteIndex].flipX;
    bool flipY = sprites[spriteIndex].flipY;
    if (flipX && flipY)
    {
      if (sprites[spriteIndex].winding == MeshWinding.CW)
      {
        tris[arrayStartPos] = triIdx + 2;
        tris[arrayStartPos + 1] = triIdx + 1;
        tris[arrayStartPos + 2] = triIdx + 3;
        tris[arrayStartPos + 3] = triIdx + 1;
        tris[arrayStartPos + 4] = triIdx;
        tris[arrayStartPos + 5] = triIdx + 3;
      }
      else
      {
        tris[arrayStartPos] = triIdx + 2;
        tris[arrayStartPos + 1] = triIdx + 3;
        tris[arrayStartPos + 2] = triIdx + 1;
        tris[arrayStartPos + 3] = triIdx + 1;
        tris[arrayStartPos + 4] = triIdx + 3;
        tris[arrayStartPos + 5] = triIdx;
      }
    }
    else if (flipX)
    {
      if (sprites[spriteIndex].winding == MeshWinding.CW)
      {
        tris[arrayStartPos] = triIdx + 3;
        tris[arrayStartPos + 1] = triIdx;
        tris[arrayStartPos + 2] = triIdx + 2;
        tris[arrayStartPos + 3] = triIdx;
        tris[arrayStartPos + 4] = triIdx + 1;
        tris[arrayStartPos + 5] = triIdx + 2;
      }
      else
      {
        tris[arrayStartPos] = triIdx + 3;
        tris[arrayStartPos + 1] = triIdx + 2;
        tris[arrayStartPos + 2] = triIdx;
        tris[arrayStartPos + 3] = triIdx;
        tris[arrayStartPos + 4] = triIdx + 2;
        tris[arrayStartPos + 5] = triIdx + 1;
      }
    }
    else if (flipY)
    {
      if (sprites[spriteIndex].winding == MeshWinding.CW)
      {
        tris[arrayStartPos] = triIdx + 1;
        tris[arrayStartPos + 1] = triIdx + 2;
        tris[arrayStartPos + 2] = triIdx;
        tris[arrayStartPos + 3] = triIdx + 2;
        tris[arrayStartPos + 4] = triIdx + 3;
        tris[arrayStartPos + 5] = triIdx;
      }
      else
      {
        tris[arrayStartPos] = triIdx + 1;
        tris[arrayStartPos + 1] = triIdx;
        tris[arrayStartPos + 2] = triIdx + 2;
        tris[arrayStartPos + 3] = triIdx + 2;
        tris[arrayStartPos + 4] = triIdx;
        tris[arrayStartPos + 5] = triIdx + 3;
      }
    }
    else if (sprites[spriteIndex].winding == MeshWinding.CW)
    {
      tris[arrayStartPos] = triIdx;
      tris[arrayStartPos + 1] = triIdx + 3;
      tris[arrayStartPos + 2] = triIdx + 1;
      tris[arrayStartPos + 3] = triIdx + 3;
      tris[arrayStartPos + 4] = triIdx + 2;
      tris[arrayStartPos + 5] = triIdx + 1;
    }
    else
    {
      tris[arrayStartPos] = triIdx;
      tris[arrayStartPos + 1] = triIdx + 1;
      tris[arrayStartPos + 2] = triIdx + 3;
      tris[arrayStartPos + 3] = triIdx + 3;
      tris[arrayStartPos + 4] = triIdx + 1;
      tris[arrayStartPos + 5] = triIdx + 2;
    }
    trisChanged = true;
  }

  /// <summary>
  /// Copies CPU arrays to the shared mesh. If any buffer is missing, a non-empty mesh is cleared.
  /// If the vertex count changed, the whole mesh is rebuilt. Otherwise only the dirty arrays are
  /// uploaded.
  /// </summary>
  public void UpdateMesh()
  {
    if (verts == null || normals == null || uvs == null || uvs2 == null || colors == null || tris == null)
    {
      if (meshFilter.sharedMesh.vertexCount > 0)
      {
        meshFilter.sharedMesh.Clear();
        vertsChanged = normalsChanged = uvsChanged = uvs2Changed = colorsChanged = trisChanged = false;
        return;
      }
    }
    if (verts != null && verts.Length != meshFilter.sharedMesh.vertices.Length)
    {
      // Clearing before assigning a different vertex count stops Unity from rejecting the new
      // vertices while the old triangles still reference indices past their end.
      meshFilter.sharedMesh.Clear();
      meshFilter.sharedMesh.vertices = verts;
      meshFilter.sharedMesh.normals = normals;
      meshFilter.sharedMesh.uv = uvs;
      meshFilter.sharedMesh.uv2 = uvs2;
      meshFilter.sharedMesh.colors = colors;
      meshFilter.sharedMesh.triangles = tris;
      vertsChanged = normalsChanged = uvsChanged = colorsChanged = trisChanged = false;
    }
    else if (verts != null)
    {
      if (vertsChanged)
      {
        meshFilter.sharedMesh.vertices = verts;
        vertsChanged = false;
      }
      if (normalsChanged)
      {
        meshFilter.sharedMesh.normals = normals;
        normalsChanged = false;
      }
      if (uvsChanged)
      {
        meshFilter.sharedMesh.uv = uvs;
        uvsChanged = false;
      }
      if (uvs2Changed)
      {
        meshFilter.sharedMesh.uv2 = uvs2;
        uvs2Changed = false;
      }
      if (colorsChanged)
      {
        meshFilter.sharedMesh.colors = colors;
        colorsChanged = false;
      }
      if (trisChanged)
      {
        meshFilter.sharedMesh.triangles = tris;
        trisChanged = false;
      }
    }
  }

  public bool ContainsAnimation(string animName)
  {
    // Names are stored lower-cased, so the lookup ignores case.
    return animFrames.ContainsKey(animName.ToLower());
  }

  public string GetFrameName(int frame)
  {
    return frames[frame].name;
  }

  public int GetFrameNum(int frame)
  {
    return frames[frame].num;
  }

  public int GetSpriteFrame(int spriteIndex)
  {
    return sprites[spriteIndex].frame;
  }

  public Bounds GetSpriteBounds(int spriteIndex)
  {
    return sprites[spriteIndex].bounds;
  }

  public bool GetSpriteActive(int spriteIndex)
  {
    return sprites[spriteIndex].isActive;
  }

  public int GetSpriteLayer(int spriteIndex)
  {
    return sprites[spriteIndex].layer;
  }

  public bool GetSpriteVisibility(int spriteIndex)
  {
    return sprites[spriteIndex].isVisible;
  }

  /// <summary>
  /// Returns -1 before Init or for an unknown animation name.
  /// </summary>
  public int GetNumFrames(string animName)
  {
    if (initialized)
    {
      if (animFrames.ContainsKey(animName.ToLower()))
        return animFrames[animName.ToLower()].Length;
      return -1;
    }
    else
      return -1;
  }

  /// <summary>
  /// Returns the stored array itself, so changing it changes the animation for every caller.
  /// Returns null before Init or for an unknown name.
  /// </summary>
  public int[] GetAnimFrames(string animName)
  {
    if (initialized)
    {
      if (animFrames.ContainsKey(animName.ToLower()))
        return animFrames[animName.ToLower()];
      return null;
    }
    else
      return null;
  }

  public float GetTimeScale(int frameIndex)
  {
    return frames[frameIndex].timeScale;
  }

  /// <summary>
  /// Width in source pixels multiplied by the frame scale, not converted to world units.
  /// </summary>
  public float GetFramePixelWidth(int frame)
  {
    return frames[frame].pixelArea.width * frames[frame].frameScale;
  }

  public float GetFrameUnitWidth(int frame)
  {
    return SpriteManager.PixelToUnit(frames[frame].pixelArea.width) * frames[frame].frameScale;
  }

  public Vector2 GetFrameUnitDims(int frame)
  {
    Vector2 retVect = new Vector2();
    float frameScale = frames[frame].frameScale;
    retVect.x = SpriteManager.PixelToUnit(frames[frame].pixelArea.width) * frameScale;
    retVect.y = SpriteManager.PixelToUnit(frames[frame].pixelArea.height) * frameScale;
    return retVect;
  }

  public Vector2 GetFramePixelDims(int frame)
  {
    Vector2 retVect = new Vector2();
    float frameScale = frames[frame].frameScale;
    retVect.x = frames[frame].pixelArea.width * frameScale;
    retVect.y = frames[frame].pixelArea.height * frameScale;
    return retVect;
  }

  /// <summary>
  /// Returns a copy of the sprite's four vertex colours in corner order. The sprite must have
  /// buffer space, or the start index is -1.
  /// </summary>
  public Color[] GetSpriteColors(int spriteIndex)
  {
    Color[] retColors = new Color[4];
    int strPos = sprites[spriteIndex].componentStartIndex;
    retColors[0] = colors[strPos];
    retColors[1] = colors[strPos + 1];
    retColors[2] = colors[strPos + 2];
    retColors[3] = colors[strPos + 3];
    return retColors;
  }

  public Vector2[] GetSpriteUv2s(int spriteIndex)
  {
    Vector2[] retVect = new Vector2[4];
    int strPos = sprites[spriteIndex].componentStartIndex;
    retVect[0] = uvs2[strPos];
    retVect[1] = uvs2[strPos + 1];
    retVect[2] = uvs2[strPos + 2];
    retVect[3] = uvs2[strPos + 3];
    return retVect;
  }

  public Transform GetSpriteTransform(int spriteIndex)
  {
    return sprites[spriteIndex].client;
  }

  /// <summary>
  /// Unlike the direct getters, these range checks return false rather than throwing when the
  /// arrays have not been created yet.
  /// </summary>
  public bool FrameIndexInRange(int frameIndex)
  {
    if (frames == null)
      return false;
    return frameIndex >= 0 && frameIndex < frames.Length;
  }

  public bool SpriteIndexInRange(int spriteIndex)
  {
    if (sprites == null)
      return false;
    return spriteIndex >= 0 && spriteIndex < sprites.Length;
  }

  public bool SpriteInUse(int spriteIndex)
  {
    if (!SpriteIndexInRange(spriteIndex))
      return false;
    return sprites[spriteIndex].inUse;
  }

  /// <summary>
  /// Sets all four vertices to one colour. There is no range check, so the sprite must be in use
  /// and have buffer space.
  /// </summary>
  public void SetSpriteColor(int spriteIndex, Color inColor)
  {
    int strPos = sprites[spriteIndex].componentStartIndex;
    for (int i = 0; i < 4; i++)
    {
      colors[strPos + i] = inColor;
    }
    colorsChanged = true;
  }

  public void SetSpriteColors(int spriteIndex, Color[] inColors)
  {
    int strPos = sprites[spriteIndex].componentStartIndex;
    for (int i = 0; i < 4; i++)
    {
      colors[strPos + i] = inColors[i];
    }
    colorsChanged = true;
  }

  public void SetSpriteUV2(int spriteIndex, Vector2 inUV2)
  {
    int strPos = sprites[spriteIndex].componentStartIndex;
    for (int i = 0; i < 4; i++)
    {
      uvs2[strPos + i] = inUV2;
    }
    uvs2Changed = true;
  }

  public void SetSpriteUV2s(int spriteIndex, Vector2[] inUV2s)
  {
    int strPos = sprites[spriteIndex].componentStartIndex;
    for (int i = 0; i < 4; i++)
    {
      uvs2[strPos + i] = inUV2s[i];
    }
    uvs2Changed = true;
  }

  /// <summary>
  /// Multiplies the current UVs component-wise about the texture origin, so repeated calls
  /// compound. Example: scale (0.5, 1) turns uv (0.375, 1) into (0.1875, 1).
  /// </summary>
  public void ScaleSpriteUVs(int spriteIndex, Vector2 scaleVector)
  {
    int strPos = sprites[spriteIndex].componentStartIndex;
    uvs[strPos] = Vector2.Scale(uvs[strPos], scaleVector);
    uvs[strPos + 1] = Vector2.Scale(uvs[strPos + 1], scaleVector);
    uvs[strPos + 2] = Vector2.Scale(uvs[strPos + 2], scaleVector);
    uvs[strPos + 3] = Vector2.Scale(uvs[strPos + 3], scaleVector);
    uvsChanged = true;
  }

  /// <summary>
  /// Restores the frame's UVs before scaling, so the result depends only on the scale passed in and
  /// not on earlier calls.
  /// </summary>
  public void SetSpriteUVScale(int spriteIndex, Vector2 scale)
  {
    UpdateUVs(spriteIndex);
    ScaleSpriteUVs(spriteIndex, scale);
  }

  public void SetSpriteMeshOffset(int spriteIndex, Vector3 offset)
  {
    if (sprites[spriteIndex].meshOffset != offset)
    {
      sprites[spriteIndex].meshOffset = offset;
      UpdateWorldVerts(spriteIndex);
    }
  }

  public Vector3 GetSpriteMeshOffset(int spriteIndex)
  {
    return sprites[spriteIndex].meshOffset;
  }

  /// <summary>
  /// Changing the layer re-sorts the triangle blocks at once; the mesh picks them up at the next
  /// UpdateMesh.
  /// </summary>
  public void SetSpriteLayer(int spriteIndex, int layer)
  {
    if (sprites[spriteIndex].layer != layer)
    {
      sprites[spriteIndex].layer = layer;
      SortDrawOrder();
    }
  }

  /// <summary>
  /// Both the vertex positions and the triangle order must change together, or the mirrored quad
  /// would face the other way.
  /// </summary>
  public void SetSpriteFlipX(int spriteIndex, bool doFlip)
  {
    if (sprites[spriteIndex].flipX != doFlip)
    {
      sprites[spriteIndex].flipX = doFlip;
      UpdateWorldVerts(spriteIndex);
      UpdateTris(spriteIndex);
    }
  }

  public void SetSpriteFlipY(int spriteIndex, bool doFlip)
  {
    if (sprites[spriteIndex].flipY != doFlip)
    {
      sprites[spriteIndex].flipY = doFlip;
      UpdateWorldVerts(spriteIndex);
      UpdateTris(spriteIndex);
    }
  }

  /// <summary>
  /// hidden is always set, even when visibility is unchanged. UpdateSheet reads it to decide
  /// whether to remove or refresh the sprite. Vertices are recomputed only when the visibility
  /// changes.
  /// </summary>
  public void SetSpriteVisibility(int spriteIndex, bool val)
  {
    sprites[spriteIndex].hidden = !val;
    if (sprites[spriteIndex].isVisible != val)
    {
      sprites[spriteIndex].isVisible = val;
      UpdateWorldVerts(spriteIndex);
    }
  }

  public void SetSpriteActive(int spriteIndex, bool val)
  {
    if (sprites[spriteIndex].isActive != val)
    {
      sprites[spriteIndex].isActive = val;
      UpdateWorldVerts(spriteIndex);
    }
  }

  public void SetSpriteActiveAndVisible(int spriteIndex, bool val)
  {
    if ((sprites[spriteIndex].isActive != val) || (sprites[spriteIndex].isVisible != val))
    {
      sprites[spriteIndex].isActive = val;
      sprites[spriteIndex].isVisible = val;
      UpdateWorldVerts(spriteIndex);
    }
  }

  public void SetSpriteCull(int spriteIndex, bool val)
  {
    sprites[spriteIndex].doCull = val;
  }

  /// <summary>
  /// Sets dontHide, which keeps UpdateSheet refreshing and possibly removing the sprite even while
  /// it is culled.
  /// </summary>
  public void SetSpriteHidden(int spriteIndex, bool val)
  {
    sprites[spriteIndex].dontHide = val;
  }

  /// <summary>
  /// Patrolling sprites are exempt from camera culling in UpdateSheet.
  /// </summary>
  public void SetSpritePatrolling(int spriteIndex, bool val)
  {
    sprites[spriteIndex].patrolling = val;
  }

  public void SetSpriteBottomPivot(int spriteIndex, bool val)
  {
    if (sprites[spriteIndex].useBottomPivot != val)
    {
      sprites[spriteIndex].useBottomPivot = val;
      UpdateWorldVerts(spriteIndex);
    }
  }

  /// <summary>
  /// Only the reference is swapped; the vertices follow the new client at the next
  /// UpdateWorldVerts.
  /// </summary>
  public void SetSpriteClient(int spriteIndex, Transform client)
  {
    sprites[spriteIndex].client = client;
  }

  /// <summary>
  /// Unity calls Reset when the component is added or reset in the editor, so the sheet is reparsed
  /// from scratch then.
  /// </summary>
  void Reset()
  {
    ForceInit();
  }
}
