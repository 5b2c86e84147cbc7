// Stand-in for TextMeshPro (TMPro) assets: plain headless replacements, not the package.
namespace TMPro
{
    /// <summary>A font asset; only assigned and passed around.</summary>
    public class TMP_FontAsset : UnityEngine.Object
    {
    }

    /// <summary>A colour gradient preset; only assigned to TMP_Text.colorGradientPreset.</summary>
    public class TMP_ColorGradient : UnityEngine.Object
    {
    }
}
