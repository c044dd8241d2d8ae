// A stand-in for Unity's rendering, audio and animation types: they hold their values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Stores the values set on rendering, audio, animation and particle objects and gives them
    /// back. The real work is limited to copying a renderer's first material on first read, camera
    /// projection between world and viewport, and curve evaluation.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Color color { get; set; } = Color.white;
        internal Material() { }
        public Material(Material source)
        {
            color = source.color;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }
        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out object v) ? (float)v : 0;
        public void SetColor(string name, Color value) => properties[name] = value;
    }
    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        /// <summary>
        /// Does nothing here and the mesh keeps no normals, whereas Unity computes them from the
        /// triangles.
        /// </summary>
        public void RecalculateNormals() { }
    }
    public class Sprite : Object { }
    public class Texture : Object { }
    public class RenderTexture : Texture { }

    public class Renderer : Component
    {
        Material[] shared = new Material[0];
        [NonSerialized] Material instance;
        public bool enabled { get; set; } = true;
        // The first material, made this renderer's own copy on first use.
        public Material material
        {
            get
            {
                if (shared.Length == 0) return null;
                if (instance == null || shared[0] != instance) shared[0] = instance = new Material(shared[0]) { name = shared[0].name + " (Instance)" };
                return instance;
            }
            set { if (shared.Length == 0) shared = new Material[1]; shared[0] = value; }
        }
        /// <summary>
        /// Gives the shared materials without copying them, unlike Unity, which makes instanced
        /// copies when materials is read.
        /// </summary>
        public Material[] materials { get => (Material[])shared.Clone(); set => shared = (Material[])value.Clone(); }
        public Material[] sharedMaterials { get => (Material[])shared.Clone(); set => shared = (Material[])value.Clone(); }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
    }
    public class MeshRenderer : Renderer { }
    public class SpriteRenderer : Renderer { public Sprite sprite { get; set; } }
    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1;
        public float endWidth { get; set; } = 1;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
    }
    public class MeshFilter : Component
    {
        /// <summary>
        /// The same mesh as sharedMesh here, whereas Unity's mesh getter gives the filter its own
        /// copy on first use.
        /// </summary>
        public Mesh mesh { get; set; }
        public Mesh sharedMesh { get => mesh; set => mesh = value; }
    }

    public class Light : Behaviour { public Color color { get; set; } = Color.white; public float intensity { get; set; } = 1; }

    public class Camera : Behaviour
    {
        public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int cullingMask { get; set; } = -1;
        internal float fieldOfView { get; set; } = 60;
        /// <summary>
        /// Fixed at 16:9 here, whereas Unity takes it from the screen or the target texture.
        /// </summary>
        internal float aspect { get; set; } = 16f / 9f;
        public void Render() { }

        // A perspective projection: viewport x and y run 0..1 across the view, z is the distance along the view.
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            float h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * l.z, w = h * aspect;
            return new Vector3(l.x / (2 * w) + 0.5f, l.y / (2 * h) + 0.5f, l.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float h = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * v.z, w = h * aspect;
            return transform.position + transform.rotation * new Vector3((v.x - 0.5f) * 2 * w, (v.y - 0.5f) * 2 * h, v.z);
        }
    }

    [Serializable]
    internal struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value, float inTangent = 0, float outTangent = 0)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    // Cubic Hermite segments between keys, held at the end values outside them.
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] internal Keyframe[] keys = new Keyframe[0];
        internal AnimationCurve() { }
        internal AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time, t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
                return (2 * t3 - 3 * t2 + 1) * a.value + (t3 - 2 * t2 + t) * dt * a.outTangent
                    + (-2 * t3 + 3 * t2) * b.value + (t3 - t2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color; public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }
    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha; public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }
    [Serializable]
    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys { get; set; } = new GradientAlphaKey[0];
        public void SetKeys(GradientColorKey[] c, GradientAlphaKey[] a) { colorKeys = c; alphaKeys = a; }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxGradient
        {
            public Color colorMin, colorMax;
            public MinMaxGradient(Color color) { colorMin = colorMax = color; }
            public MinMaxGradient(Color min, Color max) { colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }
        public struct MainModule
        {
            internal ParticleSystem system;
            public float duration => system.duration;
            public MinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }
        float duration = 5;
        MinMaxGradient startColor = Color.white;
        public MainModule main => new MainModule { system = this };
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public bool isPlaying { get; private set; }
    }

    public class AudioClip : Object { }
    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only marks the source as playing and prints a line, and no sound is produced.
        /// </summary>
        public void Play() { isPlaying = true; Console.WriteLine("AudioSource.Play " + clip?.name + " on " + name); }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}
