// Stand-in for the Unity engine's TextMesh component, written for this project's scripts; not the
// engine's code. Nothing is drawn: the text and colour are kept for whoever shows the scene.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }
}
