// Stand-in for the game engine's player loop: the object registry, the script lifecycle (Awake,
// OnEnable, Start, Update, FixedUpdate, LateUpdate, OnGUI, OnDisable, OnDestroy), coroutines,
// Invoke, SendMessage, Instantiate, Destroy and scene loading. The host drives it one frame at a
// time; the engine itself is not on this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the player loop by reflection over registered objects and components. AddComponent
    /// files each component into per-kind lists (behaviours, renderers, 2D colliders and bodies,
    /// ticking parts), and Forget takes it back out. A counter held by SuspendLifecycle,
    /// ResumeLifecycle and Clone holds back Awake and OnEnable until it returns to zero, so a built
    /// or cloned tree gets its fields before any script runs. Step(dt) goes through Start,
    /// FixedUpdate with Physics2D and fixed-step coroutines, then Update, update hooks, invokes,
    /// scheduled actions, coroutines, ticking, LateUpdate, destroys, visibility, OnGUI and a second
    /// destroy pass, and only then a requested scene load or quit. Messages are looked up once per
    /// type, name and argument count and cached, and exceptions they throw are passed to
    /// Debug.LogException rather than rethrown.
    /// </summary>
    public static class Engine
    {
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static readonly List<Renderer> _renderers = new List<Renderer>();
        internal static readonly List<Collider2D> _colliders = new List<Collider2D>();
        internal static readonly List<Rigidbody2D> _bodies = new List<Rigidbody2D>();
        static readonly List<ITicking> _ticking = new List<ITicking>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<Timed> _invokes = new List<Timed>();
        static readonly List<Timed> _scheduled = new List<Timed>();
        static readonly List<Timed> _destroyQueue = new List<Timed>();
        static readonly List<Action> _updateHooks = new List<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> _methodCache = new Dictionary<(Type, string, int), MethodInfo>();
        static int _suspend;
        static bool _sceneLoadPending;
        static bool _quitPending;

        /// <summary>Components whose state moves on with time each frame (clips, particles).</summary>
        internal interface ITicking
        {
            void Advance(float dt);
        }

        class Timed
        {
            public MonoBehaviour Owner;
            public Object Target;
            public string Name;
            public Action Action;
            public float At;
            public bool Scaled;
        }

        /// <summary>Builds the main scene; set by the host. SceneManager.LoadScene calls it again.</summary>
        public static Action SceneBuilder;

        /// <summary>Where log lines go; the host prints them.</summary>
        public static Action<string> LogSink = Console.WriteLine;

        /// <summary>Error lines logged since the last ResetWorld.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Raised by ResetWorld, so the other stand-ins forget their state too.</summary>
        internal static event Action WorldReset;

        /// <summary>True once Application.Quit has been carried out.</summary>
        public static bool HasQuit { get; private set; }

        public static IEnumerable<GameObject> SceneObjects
        {
            get { return _objects.Where(o => !o._isAsset && !o._destroyed); }
        }

        /// <summary>Lifecycle calls wait while the host builds objects, as in a scene being loaded.</summary>
        public static void SuspendLifecycle() { _suspend++; }

        /// <summary>Runs Awake and OnEnable on everything active that has not had them yet.</summary>
        public static void ResumeLifecycle()
        {
            if (--_suspend > 0) return;
            foreach (var go in _objects.ToArray())
            {
                if (!go._destroyed && !go._isAsset && go._transform._parent == null) RunActivation(go._transform);
            }
        }

        /// <summary>Turns a built object tree into an asset (a prefab): never in the scene, never updated.</summary>
        public static void MakeAsset(GameObject go)
        {
            foreach (var t in go._transform.SelfAndDescendants()) t._go._isAsset = true;
        }

        /// <summary>Calls the editor's Reset hook of a component, as the editor does when it is added.</summary>
        public static void CallReset(Component c)
        {
            var m = FindMethod(c.GetType(), "Reset", 0);
            if (m != null) m.Invoke(c, null);
        }

        /// <summary>Destroys every object and forgets all pending work, for a new start in the same process.</summary>
        public static void ResetWorld()
        {
            foreach (var go in _objects.ToArray())
            {
                if (!go._destroyed && go._transform._parent == null) DestroyNow(go, false);
            }
            _objects.Clear();
            _behaviours.Clear();
            _renderers.Clear();
            _colliders.Clear();
            _bodies.Clear();
            _ticking.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _scheduled.Clear();
            _destroyQueue.Clear();
            _updateHooks.Clear();
            _suspend = 0;
            _sceneLoadPending = false;
            _quitPending = false;
            HasQuit = false;
            Errors.Clear();
            Physics2D.ResetContacts();
            Time.ResetClock();
            Input.Clear();
            GUILayout.Clear();
            WorldReset?.Invoke();
        }

        internal static void Log(string line)
        {
            LogSink?.Invoke(line);
        }

        internal static void LogError(string line)
        {
            Errors.Add(line);
            LogSink?.Invoke(line);
        }

        internal static void AddUpdateHook(Action hook)
        {
            if (!_updateHooks.Contains(hook)) _updateHooks.Add(hook);
        }

        /// <summary>Runs an action after a delay in game time (scaled) or real time.</summary>
        internal static void Schedule(float delay, bool scaled, Action action)
        {
            float now = scaled ? Time.time : Time.unscaledTime;
            _scheduled.Add(new Timed { Action = action, At = now + delay, Scaled = scaled });
        }

        // ---------------------------------------------------------------- registry and lifecycle

        internal static void Register(GameObject go)
        {
            _objects.Add(go);
        }

        internal static GameObject Find(string name)
        {
            foreach (var go in _objects)
            {
                if (go._destroyed || go._isAsset || !go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    if (go._transform._parent != null) continue;
                    string[] parts = name.Split(new[] { '/' }, 2);
                    if (go.name != parts[0]) continue;
                    var t = go._transform.Find(parts[1]);
                    if (t != null && t._go.activeInHierarchy) return t._go;
                }
                else if (go.name == name)
                {
                    return go;
                }
            }
            return null;
        }

        internal static Component AddComponent(GameObject go, Type type, bool runLifecycle)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go._transform is RectTransform)) SwapToRectTransform(go);
                return go._transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (req.type == typeof(RectTransform) && !(go._transform is RectTransform)) SwapToRectTransform(go);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c._go = go;
            go._components.Add(c);
            if (c is Renderer r) _renderers.Add(r);
            if (c is Collider2D col) _colliders.Add(col);
            if (c is Rigidbody2D rb) _bodies.Add(rb);
            if (c is ITicking tk) _ticking.Add(tk);
            if (c is MonoBehaviour mb)
            {
                _behaviours.Add(mb);
                if (runLifecycle && _suspend == 0 && !go._isAsset && go.activeInHierarchy) ActivateBehaviour(mb);
            }
            return c;
        }

        static void SwapToRectTransform(GameObject go)
        {
            Transform old = go._transform;
            var rt = new RectTransform
            {
                _go = go,
                _parent = old._parent,
                localPosition = old.localPosition,
                localRotation = old.localRotation,
                localScale = old.localScale
            };
            rt._children.AddRange(old._children);
            foreach (var c in rt._children) c._parent = rt;
            if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
            go._components[go._components.IndexOf(old)] = rt;
            go._transform = rt;
            old._destroyed = true;
        }

        static void RunActivation(Transform t)
        {
            if (t._destroyed || !t._go._activeSelf || t._go._isAsset) return;
            foreach (var c in t._go._components.ToArray())
            {
                if (c is MonoBehaviour mb) ActivateBehaviour(mb);
            }
            foreach (var child in t._children.ToArray()) RunActivation(child);
        }

        static void ActivateBehaviour(MonoBehaviour mb)
        {
            if (mb._destroyed || !mb._go.activeInHierarchy) return;
            if (!mb._awakeCalled)
            {
                mb._awakeCalled = true;
                CallMessage(mb, "Awake");
            }
            if (mb.m_Enabled && !mb._onEnableCalled && !mb._destroyed && mb._go.activeInHierarchy)
            {
                mb._onEnableCalled = true;
                CallMessage(mb, "OnEnable");
            }
        }

        static void DeactivateBehaviour(MonoBehaviour mb)
        {
            StopCoroutines(mb, null);
            if (mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                CallMessage(mb, "OnDisable");
            }
        }

        internal static void OnDeactivating(GameObject go)
        {
            // Collected before the flag changes, handled after, as the engine calls OnDisable on an
            // object that already reads as inactive.
            var subtree = go._transform.SelfAndDescendants().Where(t => t._go.activeInHierarchy).ToList();
            go._activeSelf = false;
            Deactivate(subtree);
        }

        static void Deactivate(IEnumerable<Transform> subtree)
        {
            foreach (var t in subtree)
            {
                foreach (var c in t._go._components.ToArray())
                {
                    if (c is MonoBehaviour mb) DeactivateBehaviour(mb);
                    if (c is Renderer r) r.SetVisible(false);
                }
            }
        }

        internal static void OnActivated(GameObject go)
        {
            if (_suspend > 0 || go._isAsset) return;
            RunActivation(go._transform);
        }

        internal static void OnReparented(GameObject go, bool wasActive)
        {
            if (_suspend > 0 || go._isAsset) return;
            bool now = go.activeInHierarchy;
            if (now && !wasActive) RunActivation(go._transform);
            else if (!now && wasActive) Deactivate(go._transform.SelfAndDescendants().ToList());
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || mb._destroyed || !mb._awakeCalled || !mb._go.activeInHierarchy) return;
            if (mb.m_Enabled && !mb._onEnableCalled)
            {
                mb._onEnableCalled = true;
                CallMessage(mb, "OnEnable");
            }
            else if (!mb.m_Enabled && mb._onEnableCalled)
            {
                mb._onEnableCalled = false;
                CallMessage(mb, "OnDisable");
            }
        }

        static bool Runs(MonoBehaviour mb)
        {
            return !mb._destroyed && mb._awakeCalled && mb.m_Enabled && mb._go.activeInHierarchy;
        }

        // ---------------------------------------------------------------- messages

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (_methodCache.TryGetValue(key, out var cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(AnyInstance))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethod)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            _methodCache[key] = found;
            return found;
        }

        static void CallMessage(MonoBehaviour mb, string name, params object[] args)
        {
            var m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return;
            Invoke(mb, m, args);
        }

        static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                object result = m.Invoke(mb, args.Length == 0 ? null : args);
                if (result is IEnumerator routine && (m.Name == "Start" || m.Name == "Awake")) StartCoroutine(mb, routine, null);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static bool SendMessage(GameObject go, string name, object value, bool hasValue, bool require)
        {
            bool found = false;
            foreach (var c in go._components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb._destroyed) continue;
                MethodInfo m = null;
                if (hasValue)
                {
                    m = FindMethod(mb.GetType(), name, 1);
                    if (m != null && value != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) m = null;
                }
                if (m != null)
                {
                    Invoke(mb, m, new[] { value });
                    found = true;
                    continue;
                }
                m = FindMethod(mb.GetType(), name, 0);
                if (m != null)
                {
                    Invoke(mb, m, new object[0]);
                    found = true;
                }
            }
            if (!found && require) Debug.LogError("SendMessage " + name + " has no receiver!");
            return found;
        }

        /// <summary>Sends a message to every running script, as the engine does on quit and pause.</summary>
        public static void Broadcast(string name, params object[] args)
        {
            foreach (var mb in _behaviours.ToArray())
            {
                if (Runs(mb)) CallMessage(mb, name, args);
            }
        }

        // ---------------------------------------------------------------- coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (owner._destroyed || !owner._go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { _owner = owner, _name = name };
            co._stack.Push(routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co._done)
            {
                var top = co._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co._done = true;
                    return;
                }
                if (co._done) return;
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) co._done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co._stack.Push(nested);
                    continue;
                }
                co._wait = y;
                co._resumeFrame = Time.frameCount + 1;
                co._resumeAt = y is WaitForSeconds ws ? Time.time + ws._seconds : 0f;
                co._waitFixed = y is WaitForFixedUpdate;
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (co._waitFixed || Time.frameCount < co._resumeFrame || Time.time < co._resumeAt) return false;
            switch (co._wait)
            {
                case Coroutine other: return other._done;
                case YieldInstruction yi: return !yi.KeepWaiting;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                default: return true;
            }
        }

        static void RunCoroutines(bool fixedStep)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done) continue;
                if (co._owner._destroyed || !co._owner._go.activeInHierarchy)
                {
                    co._done = true;
                    continue;
                }
                if (fixedStep)
                {
                    if (!co._waitFixed) continue;
                    co._waitFixed = false;
                    Step(co);
                }
                else if (Ready(co))
                {
                    Step(co);
                }
            }
            _coroutines.RemoveAll(c => c._done);
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (var co in _coroutines)
            {
                if (co._owner == (object)owner && (name == null || co._name == name)) co._done = true;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float delay)
        {
            _invokes.Add(new Timed { Owner = owner, Name = name, At = Time.time + Math.Max(0f, delay) });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            _invokes.RemoveAll(i => i.Owner == (object)owner && (name == null || i.Name == name));
        }

        static void RunInvokes()
        {
            foreach (var inv in _invokes.Where(i => i.At <= Time.time).ToList())
            {
                if (!_invokes.Remove(inv)) continue;
                if (inv.Owner._destroyed) continue;
                var m = FindMethod(inv.Owner.GetType(), inv.Name, 0);
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + inv.Owner.GetType().Name + "." + inv.Name + " couldn't be called.");
                    continue;
                }
                Invoke(inv.Owner, m, new object[0]);
            }
            foreach (var s in _scheduled.Where(i => i.At <= (i.Scaled ? Time.time : Time.unscaledTime)).ToList())
            {
                _scheduled.Remove(s);
                try { s.Action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---------------------------------------------------------------- the frame

        /// <summary>Runs one frame of the player loop lasting dt seconds of real time.</summary>
        public static void Step(float dt)
        {
            Time.BeginFrame(dt);
            CallStarts();

            while (Time.NextFixedStepDue())
            {
                Time.BeginFixed();
                foreach (var mb in _behaviours.ToArray())
                {
                    if (mb._startCalled && Runs(mb)) CallMessage(mb, "FixedUpdate");
                }
                Physics2D.Simulate(Time.fixedDeltaTime);
                RunCoroutines(true);
                Time.EndFixed();
            }

            CallStarts();
            foreach (var mb in _behaviours.ToArray())
            {
                if (mb._startCalled && Runs(mb)) CallMessage(mb, "Update");
            }
            foreach (var hook in _updateHooks.ToArray())
            {
                try { hook(); }
                catch (Exception e) { Debug.LogException(e); }
            }
            RunInvokes();
            RunCoroutines(false);
            foreach (var tk in _ticking.ToArray()) tk.Advance(Time.deltaTime);
            foreach (var mb in _behaviours.ToArray())
            {
                if (mb._startCalled && Runs(mb)) CallMessage(mb, "LateUpdate");
            }

            ProcessDestroys();
            UpdateVisibility();

            GUILayout.BeginFrame();
            foreach (var mb in _behaviours.ToArray())
            {
                if (mb._startCalled && Runs(mb)) CallMessage(mb, "OnGUI");
            }
            GUILayout.EndFrame();

            ProcessDestroys();
            Input.EndFrame();

            if (_sceneLoadPending)
            {
                _sceneLoadPending = false;
                LoadSceneNow();
            }
            if (_quitPending && !HasQuit)
            {
                // A phone app always passes through pause before it ends.
                Broadcast("OnApplicationPause", true);
                Broadcast("OnApplicationQuit");
                PlayerPrefs.Save();
                HasQuit = true;
            }
        }

        static void CallStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var mb in _behaviours.ToArray())
                {
                    if (!mb._startCalled && Runs(mb))
                    {
                        mb._startCalled = true;
                        any = true;
                        CallMessage(mb, "Start");
                    }
                }
            }
        }

        static void UpdateVisibility()
        {
            Camera main = Camera.main;
            foreach (var r in _renderers.ToArray())
            {
                if (r._destroyed || r._go._isAsset) continue;
                // Visibility here depends only on Camera.main and is checked once per frame after
                // LateUpdate, while Unity counts a renderer as visible when any camera renders it,
                // the editor's scene view included.
                bool visible = r.enabled && r._go.activeInHierarchy && main != null && main.Sees(r.transform.position, r.extent);
                r.SetVisible(visible);
            }
        }

        internal static void RequestSceneLoad() { _sceneLoadPending = true; }

        internal static void RequestQuit() { _quitPending = true; }

        static void LoadSceneNow()
        {
            foreach (var go in _objects.ToArray())
            {
                if (!go._destroyed && !go._isAsset && !go._keepOnLoad && go._transform._parent == null) DestroyNow(go, true);
            }
            _objects.RemoveAll(o => o._destroyed);
            SceneBuilder?.Invoke();
        }

        // ---------------------------------------------------------------- destroy

        internal static void DestroyLater(Object obj, float delay)
        {
            if ((object)obj == null || obj._destroyed) return;
            // Without a delay it goes at the end of this frame, whatever the clock reads then.
            _destroyQueue.Add(new Timed { Target = obj, At = delay <= 0 ? float.NegativeInfinity : Time.time + delay });
        }

        static void ProcessDestroys()
        {
            foreach (var d in _destroyQueue.Where(x => x.At <= Time.time).ToList())
            {
                _destroyQueue.Remove(d);
                if (d.Target._destroyed) continue;
                if (d.Target is GameObject go) DestroyNow(go, true);
                else if (d.Target is Component c) DestroyComponent(c);
            }
        }

        static void DestroyNow(GameObject go, bool callbacks)
        {
            if (go._destroyed) return;
            var subtree = go._transform.SelfAndDescendants().ToList();
            if (callbacks && go.activeInHierarchy && !go._isAsset) OnDeactivating(go);
            foreach (var t in subtree)
            {
                foreach (var c in t._go._components.ToArray())
                {
                    if (callbacks && c is MonoBehaviour mb && mb._awakeCalled) CallMessage(mb, "OnDestroy");
                }
            }
            if (go._transform._parent != null) go._transform._parent._children.Remove(go._transform);
            foreach (var t in subtree)
            {
                foreach (var c in t._go._components) Forget(c);
                t._go._destroyed = true;
                _objects.Remove(t._go);
            }
        }

        static void DestroyComponent(Component c)
        {
            // A Transform is skipped here without any message, while Unity refuses to destroy a
            // Transform and logs an error that says to destroy the GameObject instead.
            if (c is Transform) return;
            if (c is MonoBehaviour mb)
            {
                DeactivateBehaviour(mb);
                if (mb._awakeCalled) CallMessage(mb, "OnDestroy");
            }
            if (c is Renderer r) r.SetVisible(false);
            c._go._components.Remove(c);
            Forget(c);
        }

        static void Forget(Component c)
        {
            c._destroyed = true;
            if (c is MonoBehaviour mb)
            {
                _behaviours.Remove(mb);
                StopCoroutines(mb, null);
                CancelInvoke(mb, null);
            }
            if (c is Renderer r) _renderers.Remove(r);
            if (c is Collider2D col) _colliders.Remove(col);
            if (c is Rigidbody2D rb) _bodies.Remove(rb);
            if (c is ITicking tk) _ticking.Remove(tk);
        }

        // ---------------------------------------------------------------- instantiate

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original._destroyed)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null) throw new ArgumentException("Only objects and components can be instantiated here.");

            var map = new Dictionary<Object, Object>();
            SuspendLifecycle();
            GameObject clone;
            try
            {
                clone = CloneTree(source._transform, null, map);
                clone.name = source.name + "(Clone)";
                clone._transform.localPosition = position ?? source._transform.position;
                clone._transform.localRotation = rotation ?? source._transform.rotation;
                clone._transform.localScale = source._transform.lossyScale;
                foreach (var pair in map)
                {
                    if (pair.Key is Component oc && !(oc is Transform)) CopyFields(oc, (Component)pair.Value, map);
                }
            }
            finally
            {
                _suspend--;
            }
            if (_suspend == 0) RunActivation(clone._transform);
            if (original is Component comp) return map[comp];
            return clone;
        }

        static GameObject CloneTree(Transform src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = src is RectTransform ? new GameObject(src._go.name, typeof(RectTransform)) : new GameObject(src._go.name);
            go.tag = src._go.tag;
            go.layer = src._go.layer;
            go._activeSelf = src._go._activeSelf;
            Transform t = go._transform;
            t.localPosition = src.localPosition;
            t.localRotation = src.localRotation;
            t.localScale = src.localScale;
            if (src is RectTransform srt && t is RectTransform rt)
            {
                rt.rect = srt.rect;
                rt.anchoredPosition = srt.anchoredPosition;
                rt.pivot = srt.pivot;
                rt.screenRect = srt.screenRect;
            }
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            map[src._go] = go;
            map[src] = t;
            foreach (var c in src._go._components)
            {
                if (c is Transform || c._destroyed) continue;
                map[c] = AddComponent(go, c.GetType(), false);
            }
            foreach (var child in src._children) CloneTree(child, t, map);
            return go;
        }

        /// <summary>Copies what the engine serializes: public and [SerializeField] fields.</summary>
        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(AnyInstance))
                {
                    if (!IsSerialized(f)) continue;
                    object value = f.GetValue(from);
                    if (TryCopyValue(value, f.FieldType, map, out object copy)) f.SetValue(to, copy);
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            return (t.IsValueType && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool TryCopyValue(object value, Type declared, Dictionary<Object, Object> map, out object copy)
        {
            copy = null;
            if (!IsSerializableType(declared)) return false;
            if (value == null) return true;
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out var mapped) ? mapped : o;
                return true;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string)
            {
                copy = value;
                return true;
            }
            if (value is Array array)
            {
                var result = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    TryCopyValue(array.GetValue(i), t.GetElementType(), map, out var item);
                    result.SetValue(item, i);
                }
                copy = result;
                return true;
            }
            if (value is IList list)
            {
                var result = (IList)Activator.CreateInstance(t);
                Type element = t.GetGenericArguments()[0];
                foreach (var e in list)
                {
                    TryCopyValue(e, element, map, out var item);
                    result.Add(item);
                }
                copy = result;
                return true;
            }
            object fresh = t.IsValueType ? value : Activator.CreateInstance(t, true);
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!IsSerialized(f)) continue;
                if (TryCopyValue(f.GetValue(value), f.FieldType, map, out var item)) f.SetValue(fresh, item);
            }
            copy = fresh;
            return true;
        }
    }
}
