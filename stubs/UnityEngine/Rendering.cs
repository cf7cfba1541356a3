// Stand-in for the Unity engine's rendering, asset and media types (Camera, Renderer and its
// kinds, MeshFilter, Mesh, Material, Texture, TextAsset, AudioClip, AudioSource, Animator,
// ParticleSystem, TouchScreenKeyboard), written for this project from the way the game's
// scripts call them. It is not Unity's code. Nothing is drawn or heard: each type keeps the state
// the scripts set, for the scripts themselves and for the player's printout.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera looking down +z from its transform. The centre of the
    /// screen is the camera's x, y; half the screen height spans the effective orthographic size
    /// (orthographicSize, divided by a tk2dCamera's ZoomFactor when the object has one).</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;

        /// <summary>The first live, active, enabled camera whose object is tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return Live().FirstOrDefault(c => c.gameObject.tag == "MainCamera");
            }
        }

        /// <summary>Live, active, enabled cameras, in the order their objects were made.</summary>
        public static Camera[] allCameras
        {
            get { return Live().ToArray(); }
        }

        static IEnumerable<Camera> Live()
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                foreach (Camera c in go.GetComponents<Camera>())
                {
                    if (c.enabled)
                        yield return c;
                }
            }
        }

        /// <summary>Half the screen height in world units, zoom included.</summary>
        public float EffectiveOrthographicSize
        {
            get
            {
                var tk = GetComponent<tk2dCamera>();
                float zoom = tk == null || tk.ZoomFactor == 0f ? 1f : tk.ZoomFactor;
                return orthographicSize / zoom;
            }
        }

        float UnitsPerPixel
        {
            get { return 2f * EffectiveOrthographicSize / Screen.height; }
        }

        /// <summary>Screen pixels (y up from the bottom) to world; screen z is the distance in front
        /// of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float upp = UnitsPerPixel;
            var local = new Vector3((position.x - Screen.width * 0.5f) * upp, (position.y - Screen.height * 0.5f) * upp, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>World to screen pixels; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float upp = UnitsPerPixel;
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / upp + Screen.width * 0.5f, local.y / upp + Screen.height * 0.5f, local.z);
        }

        /// <summary>A ray from the camera's plane at the screen point, along the camera's view.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName = "Default";
        public int sortingOrder;
        private Material _material;

        public Material material
        {
            get { return _material; }
            set { _material = value; }
        }

        /// <summary>The axis-aligned box around the object's unit square (corners at ±0.5),
        /// scaled by lossyScale and turned by the rotation, centred at the position; 1 unit deep.</summary>
        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                var b = new Bounds(t.TransformPoint(new Vector3(-0.5f, -0.5f, 0f)), Vector3.zero);
                b.Encapsulate(t.TransformPoint(new Vector3(0.5f, -0.5f, 0f)));
                b.Encapsulate(t.TransformPoint(new Vector3(-0.5f, 0.5f, 0f)));
                b.Encapsulate(t.TransformPoint(new Vector3(0.5f, 0.5f, 0f)));
                Vector3 c = b.center, e = b.extents;
                return new Bounds(new Vector3(c.x, c.y, t.position.z), new Vector3(e.x * 2f, e.y * 2f, 1f));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;

        /// <summary>The name of the sprite shown (the host sets it; there are no pixels).</summary>
        public string spriteName = string.Empty;
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private int[] _triangles = new int[0];
        private Vector2[] _uv = new Vector2[0];
        private Vector2[] _uv2 = new Vector2[0];

        // Like the engine's, the arrays are copied in and out.
        public Vector3[] vertices
        {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])_triangles.Clone(); }
            set { _triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])_uv2.Clone(); }
            set { _uv2 = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }
    }

    public class Material : Object
    {
    }

    public class Texture : Object
    {
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        /// <summary>Host: a text file shipped with the game.</summary>
        public TextAsset(string name, string text)
        {
            this.name = name;
            _text = text ?? string.Empty;
        }

        public string text
        {
            get { return _text; }
        }

        public override string ToString()
        {
            return _text;
        }
    }

    public class AudioClip : Object
    {
        /// <summary>Host: a blank placeholder clip (a name, no samples).</summary>
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>Keeps the state of a source (clip, volume, pitch, playing); nothing is heard, and
    /// a clip plays until Stop.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        private bool _playing;

        public bool isPlaying
        {
            get { return _playing && clip != null; }
        }

        public void Play()
        {
            _playing = true;
        }

        public void Stop()
        {
            _playing = false;
        }
    }

    /// <summary>Keeps the parameters the scripts set. The host can hang animation events on a
    /// parameter value: when a script changes the parameter to that value, the named method is
    /// sent to the animator's object after a delay, while the animator is enabled.</summary>
    public class Animator : Behaviour
    {
        // Lists rather than dictionaries: Instantiate gives a copy its own lists.
        private List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
        private List<AnimationEvent> events = new List<AnimationEvent>();
        private List<AnimationEvent> pending = new List<AnimationEvent>();

        sealed class AnimationEvent
        {
            public string parameter;
            public object value;
            public float delay;
            public float due;
            public string method;
            public object arg;
        }

        /// <summary>Host: when a script changes <paramref name="parameter"/> to
        /// <paramref name="value"/>, send <paramref name="method"/> with <paramref name="arg"/> to
        /// this object <paramref name="delay"/> seconds later.</summary>
        public void AddEvent(string parameter, object value, float delay, string method, object arg = null)
        {
            events.Add(new AnimationEvent { parameter = parameter, value = value, delay = delay, method = method, arg = arg });
        }

        public void SetInteger(string name, int value)
        {
            Set(name, value, 0);
        }

        public int GetInteger(string name)
        {
            int i = parameters.FindIndex(p => p.Key == name);
            return i < 0 ? 0 : (int)parameters[i].Value;
        }

        public void SetBool(string name, bool value)
        {
            Set(name, value, false);
        }

        void Set(string name, object value, object unset)
        {
            int i = parameters.FindIndex(p => p.Key == name);
            object old = i < 0 ? unset : parameters[i].Value;
            if (i >= 0)
                parameters.RemoveAt(i);
            parameters.Add(new KeyValuePair<string, object>(name, value));
            if (old.Equals(value) || !isActiveAndEnabled)
                return;
            foreach (AnimationEvent e in events.Where(e => e.parameter == name && e.value.Equals(value)))
                pending.Add(new AnimationEvent { due = Time.time + e.delay, method = e.method, arg = e.arg });
        }

        internal override void EngineTick()
        {
            foreach (AnimationEvent p in pending.Where(p => Time.time >= p.due - 1e-4f).ToList())
            {
                pending.Remove(p);
                if (!destroyed && isActiveAndEnabled)
                    Engine.SendMessage(gameObject, p.method, p.arg);
            }
        }
    }

    /// <summary>Keeps the playing state: a looping system plays until Stop; one that does not
    /// loop stops by itself <see cref="duration"/> seconds after Play.</summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public bool loop = true;
        public bool enableEmission = true;
        private bool _playing;
        private float _playedAt = float.NegativeInfinity;

        public bool isPlaying
        {
            get { return _playing && (loop || Time.time < _playedAt + duration); }
        }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps._playing = true;
                ps._playedAt = Time.time;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                ps._playing = false;
        }

        /// <summary>Playing, or (not looping) within duration of the last Play.</summary>
        public bool IsAlive(bool withChildren = true)
        {
            return Systems(withChildren).Any(ps => ps.isPlaying || (!ps.loop && Time.time < ps._playedAt + ps.duration));
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren)
                return new[] { this };
            var all = new List<ParticleSystem> { this };
            all.AddRange(GetComponentsInChildren<ParticleSystem>().Where(ps => ps != this));
            return all;
        }
    }

    public static class TouchScreenKeyboard
    {
        public static bool hideInput;
    }
}
