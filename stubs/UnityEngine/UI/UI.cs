// Stand-in for UnityEngine.UI's Image, Text and RawImage: plain components that keep their state.
namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
    }

    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture { get; set; }
    }
}
