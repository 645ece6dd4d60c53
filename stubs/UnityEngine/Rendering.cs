// Stand-in for the game engine's rendering side, kept plain: renderers know whether the main camera
// sees them; cameras, lights, materials, clips, animators and particle systems keep the state that
// scripts set, so code reading it back sees it. Nothing is drawn; the engine is not on this machine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        bool _visible;
        bool _ownMaterial;

        /// <summary>Half size of the drawn thing, for the camera test.</summary>
        public float extent = 1f;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isVisible { get { return _visible; } }

        public Material sharedMaterial
        {
            get { return m_Material; }
            set { m_Material = value; _ownMaterial = false; }
        }

        /// <summary>This renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (!_ownMaterial)
                {
                    m_Material = m_Material == null ? new Material() : new Material(m_Material);
                    _ownMaterial = true;
                }
                return m_Material;
            }
            set { m_Material = value; _ownMaterial = true; }
        }

        internal void SetVisible(bool visible)
        {
            if (_visible == visible) return;
            _visible = visible;
            Engine.SendMessage(gameObject, visible ? "OnBecameVisible" : "OnBecameInvisible", null, false, false);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public int eventMask = -1;
        public float nearClipPlane = 0.3f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var go in Engine._objects)
                {
                    if (go._destroyed || go._isAsset || go.tag != "MainCamera" || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (var go in Engine._objects)
                {
                    if (go._destroyed || go._isAsset || !go.activeInHierarchy) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) list.Add(cam);
                }
                return list.ToArray();
            }
        }

        float HalfHeightAt(float depth) { return depth * (float)Math.Tan(fieldOfView * Math.PI / 360.0); }

        float Aspect { get { return Screen.width / (float)Screen.height; } }

        Vector3 ToView(Vector3 world) { return Quaternion.Inverse(transform.rotation) * (world - transform.position); }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = ToView(position);
            float h = HalfHeightAt(v.z);
            if (Math.Abs(h) < 1e-6f) return new Vector3(Screen.width / 2f, Screen.height / 2f, v.z);
            float nx = v.x / (h * Aspect), ny = v.y / h;
            return new Vector3((nx + 1) / 2 * Screen.width, (ny + 1) / 2 * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = HalfHeightAt(position.z);
            float nx = position.x / Screen.width * 2 - 1, ny = position.y / Screen.height * 2 - 1;
            Vector3 view = new Vector3(nx * h * Aspect, ny * h, position.z);
            return transform.position + transform.rotation * view;
        }

        /// <summary>Whether a thing of the given half size at a point is inside the view.</summary>
        internal bool Sees(Vector3 world, float extent)
        {
            Vector3 v = ToView(world);
            if (v.z + extent < nearClipPlane) return false;
            float h = HalfHeightAt(Math.Max(v.z, nearClipPlane));
            return Math.Abs(v.x) <= h * Aspect + extent && Math.Abs(v.y) <= h + extent;
        }
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
        public Color color = Color.white;
    }

    public static class RenderSettings
    {
        public static Color ambientLight = Color.white;
        public static Color fogColor = Color.white;
        public static float fogEndDistance = 300f;
    }

    public class AnimationClip : Object
    {
        public float length { get; internal set; }
    }

    public class AnimationState
    {
        public string name { get; internal set; }
        public float time { get; set; }
        public float length { get; internal set; }
    }

    /// <summary>Plays named clips for their length (one second unless the host gives one).</summary>
    public class Animation : Behaviour, Engine.ITicking
    {
        [Serializable]
        public class ClipLength
        {
            public string name;
            public float length;
        }

        public List<ClipLength> clipLengths = new List<ClipLength>();
        public string defaultClip = "default";

        readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
        readonly Queue<string> _queued = new Queue<string>();
        AnimationState _playing;

        public AnimationState this[string name] { get { return State(name); } }

        AnimationState State(string name)
        {
            if (!_states.TryGetValue(name, out var s))
            {
                float length = 1f;
                foreach (var c in clipLengths)
                {
                    if (c.name == name) length = c.length;
                }
                s = new AnimationState { name = name, length = length };
                _states[name] = s;
            }
            return s;
        }

        public AnimationClip GetClip(string name) { return new AnimationClip { name = name, length = State(name).length }; }

        public bool isPlaying { get { return _playing != null; } }

        public bool IsPlaying(string name) { return _playing != null && _playing.name == name; }

        /// <summary>The name of the clip playing now, for the host's view.</summary>
        public string playingClip { get { return _playing?.name; } }

        public bool Play() { return Play(defaultClip); }

        /// <summary>
        /// Any name plays here, as a one-second clip unless clipLengths names it. The engine
        /// returns false when no clip has that name.
        /// </summary>
        public bool Play(string animation)
        {
            _queued.Clear();
            _playing = State(animation);
            return true;
        }

        public AnimationState PlayQueued(string animation)
        {
            if (_playing == null) Play(animation);
            else _queued.Enqueue(animation);
            return State(animation);
        }

        public void Stop()
        {
            foreach (var s in _states.Values) s.time = 0;
            _playing = null;
            _queued.Clear();
        }

        /// <summary>
        /// The body is empty. In the engine, Sample applies the animated values at the states'
        /// current times.
        /// </summary>
        public void Sample() { }

        void Engine.ITicking.Advance(float dt)
        {
            if (_playing == null || !isActiveAndEnabled) return;
            _playing.time += dt;
            if (_playing.time < _playing.length) return;
            _playing.time = 0;
            _playing = _queued.Count > 0 ? State(_queued.Dequeue()) : null;
        }
    }

    public struct AnimatorStateInfo
    {
    }

    /// <summary>Keeps the parameters that scripts set.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();

        public void SetBool(string name, bool value) { _parameters[name] = value; }

        public bool GetBool(string name) { return _parameters.TryGetValue(name, out var v) && v is bool b && b; }

        public void SetTrigger(string name) { _parameters[name] = "trigger"; }
    }

    /// <summary>Plays for its duration (one second unless set), or until stopped when it loops.</summary>
    public class ParticleSystem : Component, Engine.ITicking
    {
        public struct EmissionModule
        {
            internal ParticleSystem _system;

            public bool enabled
            {
                get { return _system._emitting; }
                set { _system._emitting = value; }
            }
        }

        public float duration = 1f;
        public bool loop;

        bool _playing;
        float _time;
        internal bool _emitting = true;

        public bool isPlaying { get { return _playing; } }

        public EmissionModule emission { get { return new EmissionModule { _system = this }; } }

        public void Play()
        {
            _playing = true;
            _time = 0;
        }

        public void Stop() { _playing = false; }

        public void Clear(bool withChildren) { _time = 0; }

        void Engine.ITicking.Advance(float dt)
        {
            if (!_playing) return;
            _time += dt;
            if (!loop && _time >= duration) _playing = false;
        }
    }

    public sealed class Canvas : Behaviour
    {
        /// <summary>
        /// The body is empty. The engine rebuilds the layout of every canvas here.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
    }

    public static class GUI
    {
        /// <summary>
        /// This starts as the all-zero default of Matrix4x4, whereas the engine's GUI.matrix starts
        /// as the identity.
        /// </summary>
        public static Matrix4x4 matrix;
    }

    /// <summary>
    /// Immediate-mode buttons and labels: a button returns true once, in the frame after the host
    /// presses its label; what was drawn in the last frame is kept for the host's view.
    /// </summary>
    public static class GUILayout
    {
        static readonly List<string> _drawing = new List<string>();
        static string _pressed;
        static bool _pressUsed;

        public static IReadOnlyList<string> LastFrame { get; private set; } = new List<string>();

        /// <summary>The host presses an on-screen button by its label.</summary>
        public static void Press(string label)
        {
            _pressed = label;
            _pressUsed = false;
        }

        /// <summary>Whether the last press met a button of that label.</summary>
        public static bool LastPressHit { get; private set; }

        public static bool Button(string text)
        {
            _drawing.Add("[" + text + "]");
            if (_pressed != null && !_pressUsed && text == _pressed)
            {
                _pressUsed = true;
                return true;
            }
            return false;
        }

        public static void Label(string text) { _drawing.Add(text); }

        internal static void BeginFrame() { _drawing.Clear(); }

        internal static void EndFrame()
        {
            LastFrame = new List<string>(_drawing);
            if (_pressed != null)
            {
                LastPressHit = _pressUsed;
                _pressed = null;
            }
        }

        internal static void Clear()
        {
            _drawing.Clear();
            _pressed = null;
            LastFrame = new List<string>();
        }
    }
}
