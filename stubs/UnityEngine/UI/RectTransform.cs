// Stand-in for Unity's RectTransform: a Transform with the UI layout values (held, not laid out).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
