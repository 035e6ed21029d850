// Stand-in for Unity's serialization and Object.Instantiate cloning (which fields Unity saves, their defaults, deep copies), written for this port.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        // Serialized = (public and not [NonSerialized]) or [SerializeField], base classes first.
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var result)) return result;
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
            var list = new List<FieldInfo>();
            foreach (var t in chain)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    bool marked = f.IsDefined(typeof(SerializeField), true);
                    if (!(marked || (f.IsPublic && !f.IsNotSerialized))) continue;
                    if (!CanSerialize(f.FieldType, f.DeclaringType)) continue;
                    list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        internal static FieldInfo FindField(Type type, string name)
        {
            foreach (var f in SerializedFields(type)) if (f.Name == name) return f;
            return null;
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        internal static bool IsDictionary(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>);

        internal static bool IsSerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t)
            && !typeof(Object).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System") && !t.IsGenericTypeDefinition;

        static bool CanSerialize(Type t, Type declaring)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            // Every value type passes here, but Unity serializes a struct of its own kind only
            // when it carries [Serializable].
            if (t.IsValueType) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType(), declaring);
            if (IsList(t)) return CanSerialize(t.GetGenericArguments()[0], declaring);
            // Dictionaries are not Unity-serializable; the stand-ins' own (Animator clips) are.
            if (IsDictionary(t)) return declaring.Assembly == typeof(Object).Assembly;
            return IsSerializableClass(t);
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return t.IsValueType ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
            return Activator.CreateInstance(t, true);
        }

        // Unity's defaults for serialized fields left null: empty strings, lists and arrays, new
        // [Serializable] instances (AnimationCurve among them).
        internal static void FillDefaults(object obj, int depth = 0)
        {
            if (obj == null || depth > 7) return;
            foreach (var f in SerializedFields(obj.GetType()))
            {
                var t = f.FieldType;
                var v = f.GetValue(obj);
                if (v == null)
                {
                    if (t == typeof(string)) v = "";
                    else if (t.IsArray) v = Array.CreateInstance(t.GetElementType(), 0);
                    else if (IsList(t) || IsDictionary(t)) v = Activator.CreateInstance(t);
                    else if (IsSerializableClass(t)) v = NewInstance(t);
                    else continue;
                    f.SetValue(obj, v);
                }
                if (IsSerializableClass(t)) FillDefaults(v, depth + 1);
            }
        }

        // Copy of a serialized value; Unity objects in the map are replaced by their clones.
        internal static object DeepCopy(object value, Dictionary<Object, Object> map, int depth = 0)
        {
            if (value == null) return null;
            var t = value.GetType();
            if (value is Object o) return map != null && map.TryGetValue(o, out var mapped) ? mapped : o;
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (depth > 10) return value;
            if (value is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(DeepCopy(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (IsList(t))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (var e in (IList)value) copy.Add(DeepCopy(e, map, depth + 1));
                return copy;
            }
            if (IsDictionary(t))
            {
                var copy = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)value) copy[e.Key] = DeepCopy(e.Value, map, depth + 1);
                return copy;
            }
            if (t.IsValueType && !t.IsDefined(typeof(SerializableAttribute), false)) return value;
            if (!t.IsValueType && !IsSerializableClass(t)) return value;
            var result = t.IsValueType ? value : NewInstance(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth = 0)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                var v = f.GetValue(src);
                if (v == null && !typeof(Object).IsAssignableFrom(f.FieldType)) continue;
                f.SetValue(dst, DeepCopy(v, map, depth));
            }
        }
    }

    internal static class Cloning
    {
        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                var shallow = original.CloneShallow();
                shallow.name = original.name + "(Clone)";
                return shallow;
            }

            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component src, Component dst)>();
            var root = CloneTree(srcRoot, null, map, pairs);
            foreach (var (src, dst) in pairs)
            {
                Serialization.CopyFields(src, dst, map);
                Serialization.FillDefaults(dst);
            }
            root.name = srcRoot.name + "(Clone)";

            var rt = root.transform;
            var st = srcRoot.transform;
            if (parent == null || worldPositionStays)
            {
                rt.m_LocalPosition = st.position;
                rt.m_LocalRotation = st.rotation;
                rt.m_LocalScale = st.lossyScale;
            }
            if (parent != null) rt.SetParent(parent, worldPositionStays);
            if (rt.parentRef == null) Engine.AddRoot(root);
            if (root.activeInHierarchy) Lifecycle.Activate(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name, false, src.transform is RectTransform)
            {
                activeSelfFlag = src.activeSelfFlag,
                tag = src.tag,
                layer = src.layer
            };
            // Kept out of the scene until the whole tree exists.
            go.isAsset = true;
            map[src] = go;
            map[src.transform] = go.transform;
            pairs.Add((src.transform, go.transform));
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectRef = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            if (parent != null)
            {
                go.transform.parentRef = parent;
                parent.children.Add(go.transform);
            }
            foreach (var child in src.transform.children)
                if (!child.destroyed) CloneTree(child.gameObject, go.transform, map, pairs);
            if (parent == null) MarkScene(go);
            return go;
        }

        internal static void MarkScene(GameObject go)
        {
            go.isAsset = false;
            foreach (var c in go.transform.children) MarkScene(c.gameObject);
        }
    }
}
