// Plain stand-in for the Unity engine: renderers, placeholder assets, lights, cameras, animators, audio, gizmos.
using System.Collections.Generic;

namespace UnityEngine
{
    // Placeholder assets: blank, made by the host.
    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color> { ["_Color"] = new Color(1, 1, 1, 1) };

        public Material()
        {
        }

        public Material(Material source)
        {
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            mainTextureOffset = source.mainTextureOffset;
        }

        // The "_Color" property.
        public Color color
        {
            get { return colors["_Color"]; }
            set { colors["_Color"] = value; }
        }

        public Vector2 mainTextureOffset { get; set; }

        public bool HasProperty(string name) => colors.ContainsKey(name);

        public void SetColor(string name, Color value) => colors[name] = value;
    }

    public class Renderer : Component
    {
        Material assigned, own;

        public int sortingOrder { get; set; }

        // The renderer's own copy of the assigned material, made when first read.
        public Material material
        {
            get { return own ?? (own = assigned ? new Material(assigned) : new Material()); }
            set
            {
                assigned = value;
                own = null;
            }
        }

        internal override void Cloned()
        {
            assigned = own ?? assigned;
            own = null;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
    }

    public class Camera : Behaviour
    {
        // The first active camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Component c in Engine.components)
                {
                    if (c is Camera cam && Engine.Live(cam) && cam.gameObject.tag == "MainCamera")
                    {
                        return cam;
                    }
                }
                return null;
            }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed values; Unity reports the actual size of the screen or window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    // No state machine: it keeps the parameters and the state last played.
    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new();
        string state;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool applyRootMotion { get; set; }

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;

        /// <summary>
        /// A trigger is kept as a bool that stays true; Unity resets a trigger once a transition
        /// uses it.
        /// </summary>
        public void SetTrigger(string name) => bools[name] = true;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => state = stateName;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);

        internal override void Cloned()
        {
            bools = new Dictionary<string, bool>(bools);
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string state;

        internal AnimatorStateInfo(string state)
        {
            this.state = state;
        }

        public bool IsName(string name) => state != null && name == state;
    }

    // There is no audio device: a sound ends at once; playCount tells the host how often it played.
    public class AudioSource : Behaviour
    {
        float vol = 1;

        public int playCount;

        public float volume
        {
            get { return vol; }
            set { vol = Mathf.Clamp01(value); }
        }

        public AudioClip clip { get; set; }
        public bool isPlaying => false;

        public void Play() => playCount++;
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = new Color(1, 1, 1, 1);

        public static void DrawLine(Vector3 from, Vector3 to) => Host.gizmoLines.Add((color, from, to));

        public static void DrawCube(Vector3 center, Vector3 size) => Host.gizmoCubes.Add((color, center, size));
    }
}
