// Stand-in for the Unity engine's RectTransform: a Transform with a UI rectangle. Anchors are taken as
// collapsed to one point, so the rectangle's size is sizeDelta, placed around the pivot.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 s = sizeDelta;
            s[(int)axis] = size;
            sizeDelta = s;
        }
    }
}
