// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// The display: a fixed list of supported modes; SetResolution changes the current one.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        // Smallest first, as the engine lists them.
        static readonly int[,] modes = {
            { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 1024 }, { 1366, 768 },
            { 1600, 900 }, { 1680, 1050 }, { 1920, 1080 },
        };

        static int w = 1920, h = 1080;
        static bool full = true;

        public static int width { get { return w; } }
        public static int height { get { return h; } }

        public static bool fullScreen { get { return full; } set { full = value; } }

        public static Resolution[] resolutions
        {
            get
            {
                var list = new Resolution[modes.GetLength(0)];
                for (int i = 0; i < list.Length; i++)
                    list[i] = new Resolution { width = modes[i, 0], height = modes[i, 1] };
                return list;
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            w = width;
            h = height;
            full = fullscreen;
        }
    }

    public static class QualitySettings
    {
        static readonly string[] levels = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        static int level = levels.Length - 1;

        public static string[] names { get { return (string[])levels.Clone(); } }

        public static int GetQualityLevel() { return level; }

        // An index outside the list is clamped into it.
        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            level = Mathf.Clamp(index, 0, levels.Length - 1);
        }
    }

    public class UnityException : System.Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset(string text) { content = text ?? ""; }

        public string text { get { return content; } }
    }
}
