// Stand-ins for rendering, animation and audio: nothing is drawn or heard. Components keep the values they
// are given (sprites, colours, line points, Animator parameters); sounds and particles are logged.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>The screen the host's points are given in.</summary>
        public const int ScreenWidth = 1080, ScreenHeight = 1920;
        public float depth;
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (var go in Engine.LiveObjects())
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        var cam = go.GetComponent<Camera>();
                        if (cam != null && cam.enabled) return cam;
                    }
                return null;
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // The camera is always treated as orthographic and its rotation is ignored, and the
            // screen is always 1080 by 1920, unlike Unity, which uses the camera's projection, its
            // rotation and the current screen size.
            float unit = orthographicSize * 2f / ScreenHeight;
            var c = transform.position;
            return new Vector3(c.x + (p.x - ScreenWidth / 2f) * unit, c.y + (p.y - ScreenHeight / 2f) * unit, p.z + c.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            float unit = orthographicSize * 2f / ScreenHeight;
            var c = transform.position;
            return new Vector3((p.x - c.x) / unit + ScreenWidth / 2f, (p.y - c.y) / unit + ScreenHeight / 2f, p.z - c.z);
        }

        /// <summary>One frame of the renderer: each image effect on the camera gets OnRenderImage, in order.</summary>
        internal void Render()
        {
            var source = new RenderTexture(ScreenWidth, ScreenHeight, 24);
            foreach (var c in gameObject.GetComponents<MonoBehaviour>())
            {
                if (!c.enabled) continue;
                var dest = new RenderTexture(ScreenWidth, ScreenHeight, 24);
                if (Engine.Send(c, "OnRenderImage", source, dest)) source = dest;
            }
        }
    }

    public class Renderer : Behaviour
    {
        public Material material;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class LineRenderer : Renderer
    {
        public Vector3[] points = new Vector3[0];
        public float widthMultiplier = 1f;
        public float startWidth, endWidth;
        public int positionCount
        {
            get => points.Length;
            set { var p = new Vector3[value]; System.Array.Copy(points, p, System.Math.Min(value, points.Length)); points = p; }
        }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public void SetPositions(Vector3[] positions) { points = (Vector3[])positions.Clone(); }
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
    }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5, RGB24 = 3 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// This stub always gives an empty array, unlike Unity, which gives the texture's pixels
        /// encoded as PNG.
        /// </summary>
        public byte[] EncodeToPNG() => new byte[0];
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which gives null for a shader it
        /// can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader?.name ?? ""; }
        public void SetFloat(string name, float value) => values[name] = value;
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;
        public void SetVector(string name, Vector4 value) => values[name] = value;
    }

    public static class Graphics
    {
        /// <summary>How many frames went through each material's shader ("" for a plain copy).</summary>
        public static readonly Dictionary<string, int> Blits = new Dictionary<string, int>();

        internal static void Reset() => Blits.Clear();

        public static void Blit(Texture source, RenderTexture dest) => Count("");

        public static void Blit(Texture source, RenderTexture dest, Material mat) => Count(mat?.shader?.name ?? "");

        static void Count(string shader)
        {
            Blits.TryGetValue(shader, out int n);
            Blits[shader] = n + 1;
            if (n == 0) Debug.Log("Graphics.Blit through " + (shader == "" ? "no material" : shader));
        }
    }

    public class ParticleSystem : Component
    {
        public Color startColor = Color.white;
        public bool isPlaying;
        public void Play() { isPlaying = true; Debug.Log("particles: Play " + name); }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
        public void Emit(int count) { Debug.Log("particles: Emit " + count + " " + name); }
    }

    /// <summary>Keeps its parameters; the host's "screen" lists the Animators whose "Open" is true.</summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public List<string> triggers = new List<string>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        /// <summary>
        /// Each trigger stays in the list for good, unlike Unity, where a transition that uses a
        /// trigger clears it.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool isPlaying;
        public void Play() { isPlaying = true; Debug.Log("audio: Play " + (clip != null ? clip.name : "none") + " on " + name); }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip c) => Debug.Log("audio: PlayOneShot " + (c != null ? c.name : "none") + " on " + name);
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }
}
