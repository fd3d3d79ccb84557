// Stand-in for the Unity engine's player loop (UnityEngine): not the engine, just the part of it the
// start needs. It registers the scenes that the start builds in code, keeps prefabs out of the scene,
// sets serialized fields, copies objects for Instantiate and runs frames: Awake, Start, FixedUpdate,
// the physics step, Update and coroutines, then Destroy and LoadLevel at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int pendingLevel = -1;

        /// <summary>Set by Application.Quit: the run ends.</summary>
        public static bool Quit { get; internal set; }

        /// <summary>Registers the code that builds scene n for Application.LoadLevel(n).</summary>
        public static void Scene(int index, Action build) { scenes[index] = build; }

        /// <summary>Keeps an object and its children out of the scene, as a prefab asset.</summary>
        public static GameObject Prefab(GameObject prefab)
        {
            prefab.asset = true;
            return prefab;
        }

        /// <summary>Sets a public or [SerializeField] field, as loading a scene would.</summary>
        public static void Set(object target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Members | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>Starts the run afresh at frame 0 with scene n.</summary>
        public static void Boot(int index)
        {
            Time.frameCount = 0;
            Time.time = 0;
            Quit = false;
            Load(index);
        }

        static void Load(int index)
        {
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Physics.contacts.Clear();
            pendingLevel = -1;
            scenes[index]();
            foreach (GameObject g in objects.ToList())
                if (g.transform.parent == null && InScene(g)) Awaken(g);
        }

        /// <summary>The objects in the scene, prefabs and destroyed ones left out.</summary>
        public static List<GameObject> SceneObjects()
        {
            return objects.Where(g => !g.destroyed && InScene(g)).ToList();
        }

        /// <summary>The active objects in the scene.</summary>
        public static List<GameObject> Live()
        {
            return SceneObjects().Where(g => g.activeInHierarchy).ToList();
        }

        internal static bool InScene(GameObject g)
        {
            while (g.transform.parent != null) g = g.transform.parent.gameObject;
            return !g.asset;
        }

        internal static IEnumerable<GameObject> Tree(GameObject g)
        {
            yield return g;
            foreach (Transform child in g.transform.children.ToList())
                foreach (GameObject d in Tree(child.gameObject)) yield return d;
        }

        internal static void Awaken(GameObject root)
        {
            foreach (GameObject g in Tree(root).Where(g => g.activeInHierarchy).ToList())
                foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
                    if (!b.awoken)
                    {
                        b.awoken = true;
                        Send(b, "Awake", null);
                    }
        }

        /// <summary>Calls a script's message method, if it has one, as the engine does; a coroutine is started.</summary>
        internal static void Send(Component c, string message, object argument)
        {
            if (!(c is MonoBehaviour b) || b.destroyed) return;
            if (!messages.TryGetValue((c.GetType(), message), out MethodInfo m))
                messages[(c.GetType(), message)] = m = c.GetType().GetMethod(message, Members);
            if (m == null) return;
            try
            {
                object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { argument });
                if (result is IEnumerator routine) b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, copies);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position ?? source.transform.position;
            copy.transform.rotation = rotation ?? source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in copies)
                if (pair.Key is Component from && !(from is Transform))
                    for (Type t = from.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(Members | BindingFlags.DeclaredOnly))
                            if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly)
                                f.SetValue(pair.Value, Remap(f.GetValue(from), copies));
            Awaken(copy);
            return copies[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.active = source.activeSelf;
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components.Skip(1))
                copies[c] = copy.AddComponent(c.GetType());
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, copies).transform.SetParent(copy.transform);
            return copy;
        }

        /// <summary>References to parts of the copied object point at the copy's parts; others stay.</summary>
        static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object o) return copies.TryGetValue(o, out Object copy) ? copy : o;
            // Only arrays are copied element by element. Any other value, a List included, is
            // shared with the original, whereas Unity's Instantiate gives the copy its own
            // serialized lists.
            if (!(value is Array array)) return value;
            Array result = (Array)array.Clone();
            for (int i = 0; i < array.Length; i++) result.SetValue(Remap(array.GetValue(i), copies), i);
            return result;
        }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.time = (Time.frameCount - 1) * Time.deltaTime;
            // Exactly one FixedUpdate pass runs per frame, whereas Unity runs as many fixed steps
            // as the elapsed real time calls for, which may be none or several.
            Run("FixedUpdate");
            Physics.Simulate();
            Resume(true);
            // No LateUpdate pass follows, unlike Unity, so a script's LateUpdate is never called
            // in this stub.
            Run("Update");
            Resume(false);
            foreach (Object o in destroyQueue.ToList()) Remove(o);
            destroyQueue.Clear();
            if (pendingLevel >= 0) Load(pendingLevel);
        }

        /// <summary>Sends the message to each live behaviour, after its Start if it has not started.</summary>
        static void Run(string message)
        {
            foreach (MonoBehaviour b in Live().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                if (b.enabled && b.gameObject.activeInHierarchy && !b.gameObject.destroyed)
                {
                    if (!b.started)
                    {
                        b.started = true;
                        Send(b, "Start", null);
                    }
                    Send(b, message, null);
                }
        }

        static void Resume(bool fixedStep)
        {
            foreach (Coroutine c in coroutines.ToList())
            {
                GameObject g = c.owner.gameObject;
                if (c.owner.destroyed || g.destroyed || !g.activeInHierarchy)
                {
                    coroutines.Remove(c);
                    continue;
                }
                object wait = c.routine.Current;
                bool ready = fixedStep ? wait is WaitForFixedUpdate
                    : wait is WaitForSeconds ? Time.time >= c.until - 1e-4f
                    : !(wait is WaitForFixedUpdate) && c.frame < Time.frameCount;
                if (ready) Step(c);
            }
        }

        internal static void Step(Coroutine c)
        {
            c.frame = Time.frameCount;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e); more = false; }
            if (!more) coroutines.Remove(c);
            else if (c.routine.Current is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        static void Remove(Object o)
        {
            if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            GameObject g = (GameObject)o;
            foreach (GameObject d in Tree(g).ToList())
            {
                d.destroyed = true;
                d.components.ForEach(x => x.destroyed = true);
                objects.Remove(d);
            }
            g.transform.SetParent(null);
        }
    }

    public static class Time
    {
        /// <summary>
        /// deltaTime is fixed at 0.02 in this stub, so 50 frames always make one second, while
        /// Unity reports the real duration of the last frame.
        /// </summary>
        public static float deltaTime { get { return 0.02f; } }
        public static float fixedDeltaTime { get { return 0.02f; } }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }

        /// <summary>Scene n replaces this one at the end of the frame.</summary>
        public static void LoadLevel(int index) { Engine.pendingLevel = index; }

        public static void Quit() { Engine.Quit = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("[frame " + Time.frameCount + "] " + message); }
        public static void LogError(object message) { Console.WriteLine("[frame " + Time.frameCount + "] Error: " + message); }

        /// <summary>Nothing is drawn: there is no renderer.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir) { }
    }

    /// <summary>Nothing is drawn: there is no renderer.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
