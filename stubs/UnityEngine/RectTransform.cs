// Stand-in for the Unity engine's RectTransform, written for this project's scripts; not the engine's
// code. With the anchors at the parent's centre (the only layout kept here), the anchored position is
// the x and y of the local position.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }
}
