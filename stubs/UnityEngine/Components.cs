// Stand-in for the Unity engine: the built-in components and assets the game uses (Camera, Animator, particles, renderers, colliders, audio, Rigidbody, Social).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None, UpArrow, DownArrow, LeftArrow, RightArrow, Space }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    /// <summary>Orthographic: orthographicSize is half the view height in world units; Screen gives the pixels.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public bool orthographic = true;

        public static Camera main
        {
            get { return Engine.Live().Where(g => g.activeInHierarchy && g.CompareTag("MainCamera")).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled); }
        }

        /// <summary>
        /// The projection ignores the camera's rotation and its orthographic flag and always maps
        /// as an unrotated orthographic camera; Unity uses the camera's full view and projection
        /// matrices.
        /// </summary>
        float UnitsPerPixel { get { return orthographicSize * 2 / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            Vector3 d = world - transform.position;
            return new Vector3(d.x / UnitsPerPixel + Screen.width / 2f, d.y / UnitsPerPixel + Screen.height / 2f, d.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (screen.x - Screen.width / 2f) * UnitsPerPixel, p.y + (screen.y - Screen.height / 2f) * UnitsPerPixel, p.z + screen.z);
        }
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    public class AnimationClip : Object
    {
        public float length;
    }

    /// <summary>Records the parameters set on it for a reader; its clips are the lengths the host gave.</summary>
    public class Animator : Behaviour
    {
        public List<float> clipLengths = new List<float>();
        public List<string> triggers = new List<string>();
        public Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public Dictionary<string, int> ints = new Dictionary<string, int>();

        public void SetTrigger(string name) { triggers.Add(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out bool v) && v; }
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) { return ints.TryGetValue(name, out int v) ? v : 0; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // The layer index is ignored and the length is the first clip length the host gave, or
            // 0 when there is none; Unity reports the state actually playing on that layer.
            return new AnimatorStateInfo { length = clipLengths.FirstOrDefault() };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return clipLengths.Select(l => new AnimatorClipInfo { clip = new AnimationClip { length = l } }).ToArray();
        }
    }

    public class ParticleSystem : Component
    {
        [SerializeField] bool playing = true;
        public Gradient lifetimeColor;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal ColorOverLifetimeModule(ParticleSystem system) { this.system = system; }
            public Gradient color { get { return system.lifetimeColor; } set { system.lifetimeColor = value; } }
        }
    }

    public class Sprite : Object { }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> loaded = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>Host-only: makes a shader findable by name.</summary>
        public static Shader Load(string name)
        {
            return loaded[name] = new Shader { name = name };
        }

        public static Shader Find(string name) { return loaded.TryGetValue(name, out Shader s) ? s : null; }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        public readonly Shader shader;
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public Material(Shader shader) { this.shader = shader; }
        public void SetFloat(int nameID, float value) { floats[nameID] = value; }
        public float GetFloat(int nameID) { return floats.TryGetValue(nameID, out float v) ? v : 0; }
    }

    public class Renderer : Behaviour
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7;

        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            // Torque changes angularVelocity at once, in world axes, and ignores rotation and
            // inertia, so Force acts like Acceleration and Impulse like VelocityChange. Unity
            // applies torque in the physics step, in local axes, scaled by the inertia tensor.
            // Example: (0,0,10) with Acceleration and deltaTime 0.02 adds 0.2 to z.
            angularVelocity += mode == ForceMode.Acceleration || mode == ForceMode.Force ? torque * Time.deltaTime : torque;
            if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity * (maxAngularVelocity / angularVelocity.magnitude);
        }
    }

    public class AudioClip : Object
    {
        float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        public bool GetData(float[] target, int offsetSamples)
        {
            Array.Copy(data, offsetSamples * channels, target, 0, Math.Min(target.Length, data.Length - offsetSamples * channels));
            return true;
        }

        public bool SetData(float[] source, int offsetSamples)
        {
            Array.Copy(source, 0, data, offsetSamples * channels, Math.Min(source.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [SerializeField] bool playing;

        /// <summary>
        /// This stays true until Stop, however short the clip; in Unity it turns false once a
        /// non-looping clip finishes.
        /// </summary>
        public bool isPlaying { get { return playing; } }
        public void Play() { playing = clip != null; }
        public void Stop() { playing = false; }
    }

    public class Canvas : Behaviour { }

    /// <summary>The play platform (a sign-in service): keeps the scores and achievement progress reported to it.</summary>
    public static class Social
    {
        public static readonly List<(string board, long score)> scores = new List<(string, long)>();
        public static readonly Dictionary<string, double> achievements = new Dictionary<string, double>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            scores.Add((board, score));
            Debug.Log("Social: score " + score + " to " + board);
            // The callback always reports success at once; the real platform answers later and can
            // report failure, for example when no user is signed in.
            callback?.Invoke(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            achievements[achievementID] = progress;
            Debug.Log("Social: achievement " + achievementID + " at " + progress);
            callback?.Invoke(true);
        }
    }

    namespace Audio
    {
        public class AudioMixer : Object { }
        public class AudioMixerGroup : Object { }
    }

    namespace PostProcessing
    {
        public static class GraphicsUtils
        {
            public static void Destroy(Object obj) { Object.Destroy(obj); }
        }
    }

    namespace UI
    {
        public class Graphic : Behaviour
        {
            public Color color = Color.white;
        }

        public class Text : Graphic
        {
            public string text = "";
        }

        public class Image : Graphic
        {
            public enum Type { Simple, Sliced, Tiled, Filled }
            public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
            public enum Origin360 { Bottom, Right, Top, Left }

            public Sprite sprite;
            public Type type;
            public FillMethod fillMethod;
            public int fillOrigin;
            public float fillAmount = 1;
            public bool fillClockwise = true;

            /// <summary>
            /// SetNativeSize does nothing here; Unity resizes the image's RectTransform to the
            /// sprite's pixel size.
            /// </summary>
            public void SetNativeSize() { }
        }

        public class Button : Behaviour
        {
            public bool interactable = true;
        }

        public class Slider : Behaviour
        {
            public float value;
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
    }
}
