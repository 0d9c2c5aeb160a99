// Stand-in for the Unity engine's UI graphics (UnityEngine.UI Graphic, Text, Image, RawImage): nothing
// is drawn; they hold their colour, text, sprite or texture.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        // A UI graphic needs a RectTransform (RequireComponent in Unity); one replaces the plain Transform on first use.
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.AddComponent<RectTransform>();
    }

    public class Text : Graphic
    {
        string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }
}
