// Stand-in for the Unity engine's devices: input from the loop's typed lines, cameras and renderers listed
// on the printed screen, GUI drawn as text, and sounds printed as lines.
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode
    {
        C,
        L,
        N,
        R,
        V
    }

    /// Buttons and keys are held while their frame's line names them; axes are 0 unless named.
    public static class Input
    {
        static HashSet<string> held = new HashSet<string>(), last = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();

        internal static void Next(HashSet<string> buttons, Dictionary<string, float> values)
        {
            last = held;
            held = buttons;
            axes = values;
        }

        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => held.Contains(buttonName) && !last.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => !held.Contains(buttonName) && last.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
    }

    public class Event
    {
        public static Event current { get; } = new Event();
        public Vector2 mousePosition;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        /// The first enabled Camera on an active object tagged MainCamera.
        public static Camera main => Host.objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(camera => camera && camera.enabled);
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public enum AudioRolloffMode
    {
        Linear
    }

    /// Playing prints a line with the clip, the volume and the object.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float spatialBlend;
        public bool playOnAwake = true;
        public AudioRolloffMode rolloffMode;

        public void Play() => Sound(clip, volume);
        public void PlayOneShot(AudioClip clip, float volumeScale) => Sound(clip, volume * volumeScale);

        void Sound(AudioClip sound, float level)
        {
            if (sound)
                Host.output.WriteLine($"sound {sound.name} volume {level:0.###} on {name}");
        }
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        internal Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Color GetColor(string name) => colors.TryGetValue(name, out Color color) ? color : default;
        public void SetColor(string name, Color color) => colors[name] = color;

        internal Material Copy() => new Material { name = name + " (Instance)", colors = new Dictionary<string, Color>(colors) };
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material shared;
        bool own;

        /// The material's _Color as the screen shows it, if it has one.
        internal string ColorText => shared && shared.colors.TryGetValue("_Color", out Color color) ? " color " + color : "";

        /// The renderer's own copy, made the first time it is read.
        public Material material
        {
            get
            {
                if (!own && shared)
                    shared = shared.Copy();
                own = true;
                return shared;
            }
            set
            {
                shared = value;
                own = false;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5;
    }

    public enum ScaleMode
    {
        ScaleToFit
    }

    public class GUIStyle
    {
        public static GUIStyle none { get; } = new GUIStyle();
    }

    /// Draws as lines of text, in order, for the printed screen.
    public static class GUI
    {
        internal static StringBuilder drawn = new StringBuilder();
        internal static bool click;

        public static Color color { get; set; } = Color.white;

        public static void Box(Rect position, string text) => Draw("box", position, text);
        public static void Box(Rect position, string text, GUIStyle style) => Draw("box", position, text);

        /// True when this frame's click falls inside it.
        public static bool Button(Rect position, string text)
        {
            Draw("button", position, text);
            return click && position.Contains(Event.current.mousePosition);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) => drawn.AppendLine($"texture {position} {image.name}");

        static void Draw(string kind, Rect position, string text) => drawn.AppendLine($"{kind} {position} {color}: {text.Replace("\n", "\n    ")}");
    }
}
