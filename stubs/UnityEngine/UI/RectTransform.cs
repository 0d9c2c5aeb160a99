// Stand-in for the Unity engine's RectTransform: a Transform with a UI rectangle. Anchors are taken as
// collapsed to one point, so the rectangle's size is sizeDelta, placed around a centre pivot.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        [SerializeField] Vector2 m_SizeDelta = new Vector2(100, 100);
        [SerializeField] Vector2 m_AnchoredPosition;
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size) => m_SizeDelta[(int)axis] = size;
    }
}
