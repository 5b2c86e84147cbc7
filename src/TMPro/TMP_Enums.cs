using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Enum to determine if a character is a regular character or sprite.
    /// </summary>
    public enum TMP_TextElementType { Character, Sprite };


    /// <summary>
    /// Predefined vertex sorting modes for geometry.
    /// </summary>
    public enum VertexSortingOrder { Normal, Reverse, Depth };


    /// <summary>
    /// Interface required by the tweening engine.
    /// </summary>
    internal interface ITweenValue
    {
        void TweenValue(float floatPercentage);

        /// <summary>
        /// ignoreTimeScale and duration are read-only, so the tween engine cannot change them
        /// through this interface.
        /// </summary>
        bool ignoreTimeScale { get; }

        float duration { get; }

        bool ValidTarget();
    }
}
