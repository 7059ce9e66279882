// Stands in for Unity's engine, which can't run here: the UI components and the scene management namespace.
namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text;
        public int resizeTextMaxSize;
    }

    public class Shadow : Behaviour
    {
        public Vector2 effectDistance = new Vector2(1, -1);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
