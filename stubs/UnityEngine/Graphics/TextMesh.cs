// Stand-in for Unity's UnityEngine.TextMesh (engine not available here): 3D text that keeps its string; nothing is drawn.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
