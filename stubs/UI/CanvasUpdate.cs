// Stand-in for Unity UI (UnityEngine.UI): a plain headless replacement, not the package.
namespace UnityEngine.UI
{
    // The game only names the type (src/TMPro's Rebuild parameter), none of its members.
    public enum CanvasUpdate
    {
    }
}
