// Plain stand-in for the Unity engine: UnityEngine.UI graphics and controls.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class Slider : MonoBehaviour
    {
        float v;

        // Between Unity's default minValue 0 and maxValue 1.
        public float value
        {
            get { return v; }
            set { v = Mathf.Clamp01(value); }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Toggle : MonoBehaviour
    {
        /// <summary>
        /// Unlike Unity's Toggle, setting isOn here invokes no onValueChanged.
        /// </summary>
        public bool isOn { get; set; }
    }
}
