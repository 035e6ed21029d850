// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour), written for this port.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int nextId = 1;
        internal int instanceId = nextId++;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value ?? ""; }
        public override string ToString() => name + " (" + GetType().FullName + ")";
        /// <summary>
        /// Equality here compares references only, so a destroyed object does not Equals null.
        /// Unity's Equals instead follows the same destroyed-counts-as-null rule as its ==
        /// operator.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => instanceId;

        internal Object CloneShallow() { var o = (Object)MemberwiseClone(); o.instanceId = nextId++; return o; }
        internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static T Instantiate<T>(T original) where T : Object => (T)Cloning.Instantiate(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloning.Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)Cloning.Instantiate(original, parent, worldPositionStays);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            var result = new List<T>();
            foreach (var go in Engine.SceneObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (go is T g) { result.Add(g); continue; }
                foreach (var c in go.components)
                    if (c is T tc && (includeInactive || !(c is Behaviour b) || b.enabled)) result.Add(tc);
            }
            return result.ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true;
        internal bool isAsset;
        Transform transformRef;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components) : this(name, false, false)
        {
            Engine.AddRoot(this);
            foreach (var t in components) AddComponent(t);
            if (activeInHierarchy) Lifecycle.Activate(this);
        }

        // Creates an object outside the scene's bookkeeping; the loader and Instantiate use it.
        internal GameObject(string name, bool asset, bool rect)
        {
            this.name = name;
            isAsset = asset;
            var t = rect ? new RectTransform() : new Transform();
            t.gameObjectRef = this;
            components.Add(t);
            transformRef = t;
        }

        public Transform transform => transformRef;
        internal void SetTransform(Transform t) { transformRef = t; components[0] = t; }
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfFlag;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = transformRef; t != null; t = t.parentRef)
                    if (!t.gameObjectRef.activeSelfFlag) return false;
                return !destroyed;
            }
        }
        internal bool InScene => !isAsset && !destroyed;
        /// <summary>
        /// This stub accepts any string as a tag. Unity throws when the tag is not defined in the
        /// project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public void SetActive(bool value)
        {
            if (activeSelfFlag == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            bool now = activeInHierarchy;
            if (!InScene) return;
            if (was && !now) Lifecycle.Deactivate(this);
            else if (!was && now) Lifecycle.Activate(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = AddComponentInternal(type);
            if (c != null && InScene && activeInHierarchy) Lifecycle.Activate(this);
            return c;
        }

        // Adds without lifecycle calls (the caller activates), honouring [RequireComponent].
        internal Component AddComponentInternal(Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (type == typeof(Transform)) return transformRef;
            if (type == typeof(RectTransform))
            {
                if (transformRef is RectTransform rt) return rt;
                return RectTransform.ReplaceTransform(this);
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rtype in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rtype != null && GetComponent(rtype) == null) AddComponentInternal(rtype);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = this;
            Serialization.FillDefaults(c);
            components.Add(c);
            return c;
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            var c = GetComponent(type);
            if (c != null) return c;
            foreach (var child in transformRef.children)
            {
                var r = child.gameObjectRef.GetComponentInChildren(type, includeInactive);
                if (r != null) return r;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            CollectInChildren(list, includeInactive);
            return list.ToArray();
        }
        void CollectInChildren<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components) if (!c.destroyed && c is T t) list.Add(t);
            foreach (var child in transformRef.children) child.gameObjectRef.CollectInChildren(list, includeInactive);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (var t = transformRef; t != null; t = t.parentRef)
            {
                if (!includeInactive && !t.gameObjectRef.activeInHierarchy) continue;
                var c = t.gameObjectRef.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        /// <summary>
        /// This stub finds only an object whose name matches exactly, and it does not walk a name
        /// containing '/' as a hierarchy path. Unity's GameObject.Find treats such a name as a
        /// path.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (var go in Engine.SceneObjects()) if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject => gameObjectRef;
        public Transform transform => gameObjectRef?.transform;
        public override string name { get => gameObjectRef?.name; set { if (gameObjectRef != null) gameObjectRef.name = value; } }

        public T GetComponent<T>() => gameObjectRef.GetComponent<T>();
        public T[] GetComponents<T>() => gameObjectRef.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObjectRef.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObjectRef.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => gameObjectRef.GetComponentInParent<T>();

        // Lifecycle bookkeeping (see Lifecycle).
        internal bool awoken, enabledCalled, started;
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (gameObjectRef == null || !gameObjectRef.InScene || !gameObjectRef.activeInHierarchy) return;
                if (value) Lifecycle.Activate(gameObjectRef);
                else Lifecycle.DisableComponent(this);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObjectRef != null && gameObjectRef.InScene && gameObjectRef.activeInHierarchy && enabledCalled;
    }

    public class MonoBehaviour : Behaviour
    {
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (destroyed || gameObjectRef == null || !gameObjectRef.InScene || !gameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            return Coroutine.Start(this, routine);
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.owner == this) routine.Stop();
        }
        public void StopAllCoroutines()
        {
            foreach (var c in coroutines.ToArray()) c.Stop();
        }
    }
}
