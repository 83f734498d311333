// Stand-in for the legacy UnityEngine.GUIElement, GUITexture and GUIText: stored values only (no drawing).
namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
    }

    public sealed class GUITexture : GUIElement
    {
        public Rect pixelInset { get; set; }

        public Texture texture { get; set; }

        public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    }

    public sealed class GUIText : GUIElement
    {
        public string text { get; set; } = string.Empty;

        public Color color { get; set; } = Color.white;

        public int fontSize { get; set; }

        public Vector2 pixelOffset { get; set; }
    }
}
