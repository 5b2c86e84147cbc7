// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
namespace UnityEngine
{
    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }
}
