// Stand-in for Unity's player loop and message dispatch (the frame loop that calls MonoBehaviour messages), written for this port.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace StandIn
{
    public static class Engine
    {
        /// <summary>
        /// Each frame advances time by exactly this step, whereas Unity's frame time varies with
        /// the real time each frame takes.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static int frameCount;
        internal static Assembly gameAssembly;
        internal static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mousePending = new HashSet<int>(), mouseNow = new HashSet<int>();

        internal static double Now => frameCount * (double)FrameTime;

        public static IReadOnlyList<GameObject> RootObjects => roots.ToArray();
        public static List<string> Errors { get; } = new List<string>();

        public static void PressKey(KeyCode key) => keysPending.Add(key);
        public static void MouseUp(int button) => mousePending.Add(button);

        public static void Reset()
        {
            foreach (var go in roots.ToArray()) Lifecycle.DestroyNow(go);
            roots.Clear();
            foreach (var c in coroutines.ToArray()) c.Stop();
            coroutines.Clear();
            pendingDestroys.Clear();
            frameCount = 0;
            keysPending.Clear(); keysNow.Clear(); mousePending.Clear(); mouseNow.Clear();
            Random.InitState(0);
            Errors.Clear();
        }

        public static void Run(float seconds)
        {
            int n = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < n; i++) Frame();
        }

        // input runs first in the frame, as Unity's event system does in its Update, so what it
        // starts sees this frame's input flags and resumes from a yield in the next frame.
        public static void Frame(Action input = null)
        {
            frameCount++;
            keysNow.Clear(); keysNow.UnionWith(keysPending); keysPending.Clear();
            mouseNow.Clear(); mouseNow.UnionWith(mousePending); mousePending.Clear();
            if (input != null)
            {
                try { input(); }
                catch (Exception e) { Debug.LogException(e); }
            }

            var objects = SceneObjects();
            // Objects are visited depth first in root order. Unity gives no fixed order between
            // scripts unless a script execution order is set.
            foreach (var go in objects)
                foreach (var c in go.components.ToArray())
                {
                    if (c.started || !c.enabledCalled || c.destroyed || !go.activeInHierarchy) continue;
                    c.started = true;
                    if (Lifecycle.Call(c, "Start") is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
                }
            // Only Update and LateUpdate are sent each frame; Unity also sends FixedUpdate, OnGUI
            // and other per-frame messages.
            CallAll(objects, "Update");
            Coroutine.RunFrame();
            CallAll(objects, "LateUpdate");
            Canvas.ForceUpdateCanvases();

            foreach (var d in pendingDestroys.ToArray())
            {
                if (d.due > Now + 1e-6) continue;
                pendingDestroys.Remove(d);
                if (!Object.IsNull(d.obj)) Lifecycle.DestroyNow(d.obj);
            }
            keysNow.Clear();
            mouseNow.Clear();
        }

        static void CallAll(List<GameObject> objects, string message)
        {
            foreach (var go in objects)
                foreach (var c in go.components.ToArray())
                    if (c.started && c.enabledCalled && !c.destroyed && go.activeInHierarchy) Lifecycle.Call(c, message);
        }

        public static void RunInitializeOnLoadMethods(Assembly game)
        {
            gameAssembly = game;
            foreach (var t in game.GetTypes())
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // All such methods run here in one pass, in type order. Unity instead orders
                    // them by the attribute's load type, before or after the first scene loads.
                    if (!m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)) || m.GetParameters().Length != 0) continue;
                    try { m.Invoke(null, null); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
        }

        // Every scene object, depth first from the roots in order.
        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (var r in roots.ToArray()) Collect(r.transform, list);
            return list;
        }
        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (var c in t.children) Collect(c, list);
        }

        internal static void ScheduleDestroy(Object obj, float delay) => pendingDestroys.Add((obj, Now + Math.Max(0f, delay)));

        internal static void AddRoot(GameObject go) { if (!go.isAsset && !roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!roots.Remove(go)) return;
            roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go);
        }
    }

    // Calls the messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) and
    // keeps each component's state for them.
    internal static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(Component) && m == null; t = t.BaseType)
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            cache[(type, name)] = m;
            return m;
        }

        internal static object Call(Component c, string name)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return null;
        }

        static bool Enabled(Component c) => !(c is Behaviour b) || b.enabled;

        // Awake (once) and OnEnable for every component of an object and its children that is now
        // active; a callback that deactivates the object stops the walk.
        internal static void Activate(GameObject go)
        {
            if (!go.InScene || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed || c.gameObject != go) continue;
                if (!go.activeInHierarchy) return;
                if (!c.awoken) { c.awoken = true; Call(c, "Awake"); }
                if (!go.activeInHierarchy) return;
                if (!c.enabledCalled && !c.destroyed && Enabled(c)) { c.enabledCalled = true; Call(c, "OnEnable"); }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (child.parent == go.transform) Activate(child.gameObject);
            }
        }

        // OnDisable for every enabled component of an object and its children; their coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c.enabledCalled && !c.destroyed) { c.enabledCalled = false; Call(c, "OnDisable"); }
            }
            foreach (var child in go.transform.children.ToArray()) Deactivate(child.gameObject);
        }

        internal static void DisableComponent(Component c)
        {
            if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var t = go.transform;
                DestroyTree(go);
                if (t.parentRef != null) t.parentRef.children.Remove(t);
                else Engine.RemoveRoot(go);
                t.parentRef = null;
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            go.transform.destroyed = true;
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c.enabledCalled) { c.enabledCalled = false; Call(c, "OnDisable"); }
            if (c.awoken) Call(c, "OnDestroy");
            if (c is MonoBehaviour mb) mb.StopAllCoroutines();
            c.destroyed = true;
        }
    }
}
