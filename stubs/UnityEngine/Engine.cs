// Stand-in for the Unity engine: the player loop (scenes, lifecycle messages, coroutines, Invoke, triggers, pointer), Time, Input and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string methodName;
        internal Func<bool> ready;
        internal int lastStepFrame;
        internal bool stopped;
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // No maximumDeltaTime cap applies here; Unity clamps a long frame's deltaTime, by
            // default to about a third of a second.
            deltaTime = dt * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            // This advances by the simulated dt rather than by wall-clock time as in Unity.
            realtimeSinceStartup += dt;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = timeSinceLevelLoad = realtimeSinceStartup = 0;
            timeScale = 1;
            frameCount = 0;
        }
    }

    public static class Input
    {
        internal static bool down;
        internal static Vector3 pointer;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        /// <summary>
        /// Only button 0 ever reports a press; in Unity buttons 1 and 2 report the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && down; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
    }

    namespace SceneManagement
    {
        public static class SceneManager
        {
            /// <summary>Loads at the end of the current frame, or at once when called outside a frame.</summary>
            public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex); }
        }
    }

    /// <summary>
    /// The host's side of the engine: registers scene builders, runs frames on simulated time, presses the
    /// pointer and holds keys. Nothing in the game calls it.
    /// </summary>
    public static class Engine
    {
        static int lastId;
        static bool loading, inFrame;
        static int? pendingScene;
        static GameObject pressed;
        static bool pressPending, releasePending;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour mb, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static Dictionary<(int, int), (Collider2D a, Collider2D b)> contacts = new Dictionary<(int, int), (Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static readonly List<(FieldInfo field, object value)> statics = new List<(FieldInfo, object)>();

        /// <summary>Exceptions thrown by scripts; like the engine, they are logged and play goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static int sceneIndex { get; private set; } = -1;

        static Engine()
        {
            foreach (Type t in typeof(Engine).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(MonoBehaviour))))
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && !f.IsInitOnly) statics.Add((f, f.GetValue(null)));
            }
        }

        public static void RegisterScene(int index, Action build) { scenes[index] = build; }

        /// <summary>Takes a host-made object out of the scene: a template for Instantiate, with no callbacks.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            foreach (GameObject g in Tree(root)) g.isPrefab = true;
            return root;
        }

        public static void Press(Vector2 screenPoint)
        {
            Input.pointer = screenPoint;
            pressPending = true;
        }

        public static void Release() { releasePending = true; }

        public static void SetKey(KeyCode key, bool held)
        {
            if (held) Input.keys.Add(key); else Input.keys.Remove(key);
        }

        /// <summary>The app closes: OnApplicationQuit goes to the live behaviours.</summary>
        public static void Quit()
        {
            // Only OnApplicationQuit is sent and every object stays live; Unity goes on to disable
            // and destroy all objects, which sends OnDisable and OnDestroy.
            foreach (MonoBehaviour mb in Behaviours().Where(mb => mb.awoken).ToList()) Call(mb, "OnApplicationQuit");
        }

        /// <summary>A fresh start for the next test, as the engine's domain reload gives: no objects, time at 0,
        /// the scripts' static fields back to their initial values.</summary>
        public static void Reset()
        {
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear();
            destroys.Clear();
            coroutines.Clear();
            invokes.Clear();
            contacts.Clear();
            scenes.Clear();
            Errors.Clear();
            Input.keys.Clear();
            Input.down = pressPending = releasePending = false;
            pendingScene = null;
            sceneIndex = -1;
            Time.Reset();
            foreach (var (field, value) in statics) field.SetValue(null, value);
        }

        /// <summary>One frame of dt unscaled seconds: physics triggers, pointer, Start, Update, Invoke,
        /// coroutines, then end-of-frame destroys and a pending scene load.</summary>
        public static void Frame(float dt)
        {
            inFrame = true;
            Time.Advance(dt);
            // Objects made or shown since the last frame start before the physics and mouse messages (as in the
            // engine's fixed step), and those made by these messages before Update.
            StartPending();
            Triggers();
            Pointer();
            StartPending();
            foreach (MonoBehaviour mb in Behaviours().Where(mb => mb.started).ToList())
                if (!mb.destroyed && mb.isActiveAndEnabled) Call(mb, "Update");
            foreach (var inv in invokes.Where(i => i.at <= Time.time).ToList())
            {
                invokes.Remove(inv);
                if (!inv.mb.destroyed) Call(inv.mb, inv.method);
            }
            // Each waiting coroutine is queued again as it is checked, so they resume in the order they last yielded.
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.stopped || c.lastStepFrame == Time.frameCount) continue;
                Requeue(c);
                if (Ready(c)) Step(c);
            }
            Input.down = false;
            foreach (var d in destroys.Where(d => d.at <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.obj);
            }
            inFrame = false;
            if (pendingScene is int index)
            {
                pendingScene = null;
                Load(index);
            }
        }

        static void StartPending()
        {
            List<MonoBehaviour> toStart;
            while ((toStart = Behaviours().Where(mb => mb.awoken && !mb.started && mb.isActiveAndEnabled).ToList()).Count > 0)
                foreach (MonoBehaviour mb in toStart)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
        }

        internal static int NextId() { return ++lastId; }
        internal static void Register(GameObject go) { objects.Add(go); }
        internal static GameObject[] Live() { return objects.Where(g => !g.isPrefab).ToArray(); }

        internal static void LoadScene(int index)
        {
            if (inFrame) pendingScene = index; else Load(index);
        }

        static void Load(int index)
        {
            foreach (GameObject g in objects.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
            destroys.Clear();
            invokes.Clear();
            contacts.Clear();
            Time.timeSinceLevelLoad = 0;
            sceneIndex = index;
            loading = true;
            try { scenes[index](); }
            finally { loading = false; }
            foreach (GameObject g in objects.ToList())
                if (!g.isPrefab && !g.destroyed && g.activeInHierarchy) Wake(g);
        }

        static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.children.ToList())
                foreach (GameObject g in Tree(child.gameObject)) yield return g;
        }

        static IEnumerable<MonoBehaviour> Behaviours()
        {
            return Live().SelectMany(g => g.components).OfType<MonoBehaviour>();
        }

        static void Wake(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList()) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.onEnabled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnabled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnabled) return;
            mb.onEnabled = false;
            Call(mb, "OnDisable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (loading || go.isPrefab || go.destroyed) return;
            // The object itself and those of its children that are active themselves.
            foreach (GameObject g in Tree(go).Where(g => g == go || g.activeSelf).ToList())
                foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (nowActive && g.activeInHierarchy)
                    {
                        Wake(mb);
                    }
                    else if (!nowActive)
                    {
                        StopCoroutines(mb, c => true);
                        Disable(mb);
                    }
                }
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (loading || !mb.awoken || mb.gameObject.isPrefab || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Wake(mb); else Disable(mb);
        }

        internal static Component Attach(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            if (c is Transform t)
            {
                Transform old = go.transform;
                go.transform = t;
                go.components.Insert(0, t);
                if (old != null)
                {
                    go.components.Remove(old);
                    old.destroyed = true;
                    t.localPosition = old.localPosition;
                    t.localScale = old.localScale;
                    t.localEulerAngles = old.localEulerAngles;
                    t.parentTransform = old.parentTransform;
                    if (t.parentTransform != null) t.parentTransform.children[t.parentTransform.children.IndexOf(old)] = t;
                    foreach (Transform child in old.children)
                    {
                        child.parentTransform = t;
                        t.children.Add(child);
                    }
                }
            }
            else
            {
                go.components.Add(c);
            }
            return c;
        }

        internal static void Added(Component c)
        {
            if (c is MonoBehaviour mb && !loading && !c.gameObject.isPrefab && c.gameObject.activeInHierarchy) Wake(mb);
        }

        // ---- Serialization: Unity's defaults for AddComponent and the field copy of Instantiate.

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType))
                        yield return f;
        }

        static bool Serializable(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || SerializableClass(t)
                   || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static bool SerializableClass(Type t)
        {
            return t.IsClass && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
                   && (t.Attributes & TypeAttributes.Serializable) != 0 && !(t.Namespace ?? "").StartsWith("System");
        }

        static object NewInstance(Type t)
        {
            return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
        }

        /// <summary>Null serialized fields get the engine's defaults: empty lists and arrays, "" and new serializable classes.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            // Defaults stop after eight nested levels (depth 0 to 7), while Unity's serializer
            // goes ten levels deep.
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                if (f.GetValue(target) != null || typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                object value = t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : t == typeof(string) ? "" : NewInstance(t);
                if (SerializableClass(t)) FillDefaults(value, depth + 1);
                f.SetValue(target, value);
            }
        }

        internal static Dictionary<Object, Object> Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CopyTree(source, null, map, pairs);
            foreach (var (from, to) in pairs)
                foreach (FieldInfo f in SerializedFields(from.GetType()))
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
            if (parent != null) root.transform.SetParent(parent, false);
            if (!loading && root.activeInHierarchy) ActiveChanged(root, true);
            return map;
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name) { tag = source.tag };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            foreach (Component c in source.components)
            {
                Component copy = c.GetType() == typeof(Transform) ? go.transform : Attach(go, c.GetType());
                map[c] = copy;
                pairs.Add((c, copy));
            }
            if (parent != null)
            {
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            foreach (Transform child in source.transform.children) CopyTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return copy;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) newList.Add(CloneValue(item, map));
                    return newList;
            }
            Type t = value.GetType();
            if (!SerializableClass(t)) return value;
            object clone = NewInstance(t);
            foreach (FieldInfo f in SerializedFields(t)) f.SetValue(clone, CloneValue(f.GetValue(value), map));
            return clone;
        }

        // ---- Destroy

        internal static void ScheduleDestroy(Object obj, float delay) { destroys.Add((obj, Time.time + delay)); }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<GameObject> tree = Tree(go).ToList();
                List<MonoBehaviour> scripts = tree.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
                scripts.ForEach(Disable);
                foreach (MonoBehaviour mb in scripts.Where(mb => mb.awoken)) Call(mb, "OnDestroy");
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    g.components.ForEach(c => Forget(c));
                    objects.Remove(g);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
                invokes.RemoveAll(i => i.mb == mb);
            }
        }

        // ---- Messages, coroutines and Invoke

        static void Call(Component target, string method, object arg = null)
        {
            int count = arg == null ? 0 : 1;
            var key = (target.GetType(), method, count);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = target.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == count);
                methods[key] = m;
            }
            if (m == null) return;
            try
            {
                m.Invoke(target, count == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        static void Report(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static void Invoke(MonoBehaviour mb, string method, float delay) { invokes.Add((mb, method, Time.time + delay)); }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = mb, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Starts the named IEnumerator method of the behaviour; StopCoroutine(string) stops it by that name.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour mb, string methodName)
        {
            MethodInfo m = mb.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            // A name with no matching parameterless method makes m null and throws here, whereas
            // Unity logs an error and starts nothing.
            var routine = (IEnumerator)m.Invoke(mb, null);
            Coroutine c = StartCoroutine(mb, routine);
            if (c != null) c.methodName = methodName;
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == (object)mb && match(c)).ToList())
            {
                c.stopped = true;
                coroutines.Remove(c);
            }
        }

        static void Requeue(Coroutine c)
        {
            coroutines.Remove(c);
            coroutines.Add(c);
        }

        static bool Ready(Coroutine c)
        {
            try
            {
                return c.ready == null || c.ready();
            }
            catch (Exception e)
            {
                Report(e);
                c.stopped = true;
                coroutines.Remove(c);
                return false;
            }
        }

        static void Step(Coroutine c)
        {
            c.lastStepFrame = Time.frameCount;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more || c.stopped)
            {
                coroutines.Remove(c);
                return;
            }
            Requeue(c);
            switch (c.routine.Current)
            {
                case WaitForSeconds w:
                    float at = Time.time + w.seconds;
                    c.ready = () => Time.time >= at;
                    break;
                case WaitUntil u:
                    c.ready = u.predicate;
                    break;
                // Any other yielded value, including a Coroutine, resumes on the next frame; Unity
                // waits until a yielded Coroutine has finished.
                default:
                    c.ready = null;
                    break;
            }
        }

        // ---- Physics triggers and the pointer

        static bool Contains(BoxCollider2D c, Vector2 p)
        {
            Vector2 centre = (Vector2)c.transform.position + c.offset;
            return Math.Abs(p.x - centre.x) <= c.size.x / 2 && Math.Abs(p.y - centre.y) <= c.size.y / 2;
        }

        static bool Overlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector2 d = (Vector2)a.transform.position + a.offset - ((Vector2)b.transform.position + b.offset);
            return Math.Abs(d.x) < (a.size.x + b.size.x) / 2 && Math.Abs(d.y) < (a.size.y + b.size.y) / 2;
        }

        static List<BoxCollider2D> Colliders()
        {
            return Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<BoxCollider2D>().Where(c => c.enabled).ToList();
        }

        static void Send(Collider2D to, string message, Collider2D other)
        {
            foreach (MonoBehaviour mb in to.gameObject.components.OfType<MonoBehaviour>().Where(mb => mb.awoken).ToList())
                Call(mb, message, other);
        }

        static void Triggers()
        {
            List<BoxCollider2D> all = Colliders();
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            // Every pair of enabled box colliders on different objects is tested, and neither
            // isTrigger nor a rigidbody is required; Unity sends trigger messages only when at
            // least one collider is a trigger and one of the objects has a Rigidbody2D.
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if (all[i].gameObject != all[j].gameObject && Overlap(all[i], all[j]))
                        now[(all[i].id, all[j].id)] = (all[i], all[j]);
            var before = contacts;
            contacts = now;
            foreach (var pair in now.Where(p => !before.ContainsKey(p.Key)).Select(p => p.Value))
            {
                Send(pair.Item1, "OnTriggerEnter2D", pair.Item2);
                Send(pair.Item2, "OnTriggerEnter2D", pair.Item1);
            }
            foreach (var (a, b) in before.Where(p => !now.ContainsKey(p.Key)).Select(p => p.Value))
            {
                if (!all.Contains(a) || !all.Contains(b)) continue;
                Send(a, "OnTriggerExit2D", b);
                Send(b, "OnTriggerExit2D", a);
            }
        }

        /// <summary>The pointer goes to the collider under it nearest the camera; on a tie, the oldest.</summary>
        static void Pointer()
        {
            if (pressPending)
            {
                pressPending = false;
                Input.down = true;
                Camera cam = Camera.main;
                Vector2 world = cam ? (Vector2)cam.ScreenToWorldPoint(Input.pointer) : (Vector2)Input.pointer;
                BoxCollider2D hit = Colliders().Where(c => Contains(c, world)).OrderBy(c => c.transform.position.z).ThenBy(c => c.id).FirstOrDefault();
                pressed = hit ? hit.gameObject : null;
                if (hit) SendMouse("OnMouseDown");
            }
            if (releasePending)
            {
                releasePending = false;
                if (pressed) SendMouse("OnMouseUp");
                pressed = null;
            }
        }

        static void SendMouse(string message)
        {
            foreach (MonoBehaviour mb in pressed.components.OfType<MonoBehaviour>().Where(mb => mb.isActiveAndEnabled).ToList())
                Call(mb, message);
        }
    }
}
