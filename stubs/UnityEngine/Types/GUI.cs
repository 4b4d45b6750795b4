// Stand-in for UnityEngine: the legacy GUI elements GUITexture and GUIText. Nothing is drawn; they
// keep the values the game sets and reads back.
namespace UnityEngine
{
    public sealed class GUITexture : Behaviour
    {
        public Rect pixelInset { get; set; }
    }

    public sealed class GUIText : Behaviour
    {
        public GUIText()
        {
            text = "";
        }

        public string text { get; set; }
    }
}
