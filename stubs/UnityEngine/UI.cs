// A plain stand-in for the Unity engine's UI module, not the module itself: only the members that
// the game's scripts and the example call.
namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Button : MonoBehaviour
    {
    }

    public class Slider : MonoBehaviour
    {
        public float value;
    }
}
