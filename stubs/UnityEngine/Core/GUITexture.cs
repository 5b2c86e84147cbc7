// Stand-in for the Unity engine (UnityEngine): a plain headless replacement, not the engine.
// A flat screen-space image; headless, so it only holds its values.
namespace UnityEngine
{
    public class GUITexture : Behaviour
    {
        public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        public Texture texture;
        public Rect pixelInset;
    }
}
