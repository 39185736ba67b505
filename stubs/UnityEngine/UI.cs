// Stand-in for the Unity engine: canvases, UI graphics and TextMeshPro text. They keep what is set on
// them; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
    }

    public class RectTransform : Transform
    {
        internal RectTransform(Transform plain)
        {
            Replace(plain);
        }

        public Vector2 anchorMin;
        public Vector2 anchorMax;
        public Vector2 pivot;
        public Vector2 sizeDelta;
        /// <summary>
        /// These are plain fields, so setting offsetMin or offsetMax leaves sizeDelta as it is,
        /// unlike Unity, where they are linked properties derived from the anchors and size.
        /// </summary>
        public Vector2 offsetMin;
        public Vector2 offsetMax;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
    }

    public class CanvasScaler : MonoBehaviour
    {
        public enum ScaleMode
        {
            ScaleWithScreenSize
        }

        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution;
    }

    public class GraphicRaycaster : MonoBehaviour
    {
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        Center
    }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text;
        public TextAlignmentOptions alignment;
        public float fontSize;
        public bool enableAutoSizing;
        public float fontSizeMin;
        public float fontSizeMax;
    }
}
