/*
 * Declares small TextMesh Pro types: an event enum for distance-transform progress, a text element
 * interface, and structs for page and sprite positions.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum Compute_DistanceTransform_EventTypes { Processing, Completed };


    /// <summary>
    /// Implementers supply a shared material, a rebuild step for a given CanvasUpdate, and an
    /// instance id.
    /// </summary>
    public interface ITextElement
    {
        Material sharedMaterial { get; }

        void Rebuild(CanvasUpdate update);

        int GetInstanceID();
    }


    /// <summary>
    /// A page runs from the first to the last character index, with its ascender, baseline and
    /// descender.
    /// </summary>
    public struct TMP_PageInfo
    {
        public int firstCharacterIndex;
        public int lastCharacterIndex;
        public float ascender;
        public float baseLine;
        public float descender;
    }


    /// <summary>
    /// Links a sprite index to the character and vertex indices where it appears.
    /// </summary>
    public struct TMP_SpriteInfo
    {
        public int spriteIndex;
        public int characterIndex;
        public int vertexIndex;
    }
}
