// Stand-in for Unity's prefab assets: reads the port's prefab .json files into GameObject trees, written for this port.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace StandIn
{
    internal static class PrefabLoader
    {
        sealed class Context
        {
            public string file;
            public GameObject root;
            public readonly List<(object target, JsonElement json)> pending = new List<(object, JsonElement)>();
        }

        static Dictionary<string, Type> fullNames;
        static Dictionary<string, List<Type>> shortNames;

        // The tree is an asset: outside the scene, no messages until it is instantiated.
        internal static GameObject Load(string file, string fileName, Dictionary<string, Object> cache)
        {
            var ctx = new Context { file = fileName };
            JsonDocument doc;
            try
            {
                doc = JsonDocument.Parse(File.ReadAllText(file),
                    new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            }
            catch (Exception e)
            {
                Debug.LogError("prefab " + fileName + ": " + e.Message);
                return null;
            }
            using (doc)
            {
                ctx.root = Build(doc.RootElement, null, fileName, ctx);
                cache[file] = ctx.root;
                // References need the whole tree, so fields are set once it exists.
                foreach (var (target, json) in ctx.pending) SetMembers(target, json, ctx);
            }
            return ctx.root;
        }

        static GameObject Build(JsonElement node, Transform parent, string defaultName, Context ctx)
        {
            string name = node.TryGetProperty("name", out var n) && n.ValueKind == JsonValueKind.String ? n.GetString() : defaultName;
            // Every object built from a prefab file gets a RectTransform here, even one with no UI
            // components. A Unity prefab object carries a RectTransform only if it was saved with
            // one. GetComponent of Transform still finds it, because RectTransform derives from
            // Transform, as the cast on the next line relies on.
            var go = new GameObject(name, true, true);
            var rt = (RectTransform)go.transform;
            if (parent != null)
            {
                rt.parentRef = parent;
                parent.children.Add(rt);
            }
            foreach (var p in node.EnumerateObject())
            {
                switch (p.Name)
                {
                    case "name": break;
                    case "active": go.activeSelfFlag = p.Value.GetBoolean(); break;
                    case "position": rt.localPosition = (Vector3)Convert(p.Value, typeof(Vector3), null, ctx); break;
                    case "size": rt.sizeDelta = (Vector2)Convert(p.Value, typeof(Vector2), null, ctx); break;
                    case "anchorMin": rt.anchorMin = (Vector2)Convert(p.Value, typeof(Vector2), null, ctx); break;
                    case "anchorMax": rt.anchorMax = (Vector2)Convert(p.Value, typeof(Vector2), null, ctx); break;
                    case "pivot": rt.pivot = (Vector2)Convert(p.Value, typeof(Vector2), null, ctx); break;
                    case "components":
                        foreach (var c in p.Value.EnumerateObject())
                        {
                            var type = ResolveType(c.Name);
                            if (type == null) { Debug.LogError("prefab " + ctx.file + ": no component type '" + c.Name + "'"); continue; }
                            var comp = go.components.FirstOrDefault(x => x.GetType() == type) ?? go.AddComponentInternal(type);
                            if (comp != null) ctx.pending.Add((comp, c.Value));
                        }
                        break;
                    case "children":
                        foreach (var child in p.Value.EnumerateArray()) Build(child, rt, "GameObject", ctx);
                        break;
                    default:
                        Debug.LogError("prefab " + ctx.file + ": unknown key '" + p.Name + "' on " + name);
                        break;
                }
            }
            return go;
        }

        static void SetMembers(object target, JsonElement json, Context ctx)
        {
            if (json.ValueKind != JsonValueKind.Object)
            {
                Debug.LogError("prefab " + ctx.file + ": expected an object for " + target.GetType().Name);
                return;
            }
            foreach (var p in json.EnumerateObject())
            {
                var type = target.GetType();
                var field = Serialization.FindField(type, p.Name);
                try
                {
                    if (field != null)
                    {
                        field.SetValue(target, Convert(p.Value, field.FieldType, field.GetValue(target), ctx));
                        continue;
                    }
                    var prop = FindProperty(type, p.Name);
                    if (prop != null)
                    {
                        object current = prop.CanRead && prop.GetIndexParameters().Length == 0 ? prop.GetValue(target) : null;
                        prop.SetValue(target, Convert(p.Value, prop.PropertyType, current, ctx));
                        continue;
                    }
                    Debug.LogError("prefab " + ctx.file + ": " + type.Name + " has no serialized field or settable property '" + p.Name + "'");
                }
                catch (Exception e) when (!(e is OutOfMemoryException))
                {
                    var inner = e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e;
                    Debug.LogError("prefab " + ctx.file + ": cannot set " + type.Name + "." + p.Name + ": " + inner.Message);
                }
            }
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                var p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (p != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        static float[] Numbers(JsonElement v, int min, int max, Type t)
        {
            if (v.ValueKind != JsonValueKind.Array) throw new FormatException("expected [numbers] for " + t.Name);
            var a = v.EnumerateArray().Select(e => (float)e.GetDouble()).ToArray();
            if (a.Length < min || a.Length > max) throw new FormatException("expected " + min + " to " + max + " numbers for " + t.Name);
            return a;
        }

        static object Convert(JsonElement v, Type t, object current, Context ctx)
        {
            if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
            if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            if (t == typeof(bool)) return v.GetBoolean();
            if (t.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString()) : Enum.ToObject(t, v.GetInt64());
            if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(v.GetDouble(), t);
            if (t == typeof(Vector2)) { var a = Numbers(v, 2, 3, t); return new Vector2(a[0], a[1]); }
            if (t == typeof(Vector3)) { var a = Numbers(v, 2, 3, t); return new Vector3(a[0], a[1], a.Length > 2 ? a[2] : 0); }
            if (t == typeof(Vector4)) { var a = Numbers(v, 2, 4, t); return new Vector4(a[0], a[1], a.Length > 2 ? a[2] : 0, a.Length > 3 ? a[3] : 0); }
            if (t == typeof(Color)) { var a = Numbers(v, 3, 4, t); return new Color(a[0], a[1], a[2], a.Length > 3 ? a[3] : 1); }
            if (t == typeof(Rect)) { var a = Numbers(v, 4, 4, t); return new Rect(a[0], a[1], a[2], a[3]); }
            if (t == typeof(Quaternion)) { var a = Numbers(v, 3, 3, t); return Quaternion.Euler(a[0], a[1], a[2]); }
            if (t == typeof(Keyframe) && v.ValueKind == JsonValueKind.Array) { var a = Numbers(v, 2, 4, t); return a.Length == 4 ? new Keyframe(a[0], a[1], a[2], a[3]) : new Keyframe(a[0], a[1]); }
            if (t == typeof(AnimationCurve) && v.ValueKind == JsonValueKind.Array)
                return new AnimationCurve((Keyframe[])Convert(v, typeof(Keyframe[]), null, ctx));
            if (typeof(Object).IsAssignableFrom(t) || (t.IsInterface && v.ValueKind == JsonValueKind.String))
                return Reference(v.GetString(), t, ctx);
            if (t.IsArray)
            {
                var items = v.EnumerateArray().ToArray();
                var arr = Array.CreateInstance(t.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) arr.SetValue(Convert(items[i], t.GetElementType(), null, ctx), i);
                return arr;
            }
            if (Serialization.IsList(t))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (var e in v.EnumerateArray()) list.Add(Convert(e, t.GetGenericArguments()[0], null, ctx));
                return list;
            }
            if (Serialization.IsDictionary(t))
            {
                var dict = (IDictionary)Activator.CreateInstance(t);
                var args = t.GetGenericArguments();
                foreach (var p in v.EnumerateObject())
                {
                    object key = args[0] == typeof(string) ? p.Name
                        : args[0].IsEnum ? Enum.Parse(args[0], p.Name)
                        : System.Convert.ChangeType(p.Name, args[0], System.Globalization.CultureInfo.InvariantCulture);
                    dict[key] = Convert(p.Value, args[1], null, ctx);
                }
                return dict;
            }
            if (v.ValueKind == JsonValueKind.Object && !t.IsInterface && !t.IsAbstract)
            {
                var inst = current ?? Serialization.NewInstance(t);
                if (current == null && !t.IsValueType) Serialization.FillDefaults(inst);
                SetMembers(inst, v, ctx);
                return inst;
            }
            throw new FormatException("cannot read " + v.ValueKind + " as " + t.Name);
        }

        // "@Some/Path" is a resource; anything else a path from the prefab's root ("" is the root).
        static object Reference(string path, Type t, Context ctx)
        {
            if (path == null) return null;
            if (path.StartsWith("@"))
            {
                var asset = Resources.Load(path.Substring(1), t.IsInterface ? typeof(Component) : t);
                if (asset != null && t.IsInterface && asset is Component c) asset = c.gameObject.GetComponent(t);
                if (asset == null) Debug.LogError("prefab " + ctx.file + ": no resource '" + path.Substring(1) + "' of type " + t.Name);
                return asset;
            }
            var go = path.Length == 0 ? ctx.root : ctx.root.transform.Find(path)?.gameObject;
            if (go == null) { Debug.LogError("prefab " + ctx.file + ": no object at path '" + path + "'"); return null; }
            if (t.IsAssignableFrom(typeof(GameObject))) return go;
            var comp = go.GetComponent(t);
            if (comp == null) Debug.LogError("prefab " + ctx.file + ": object '" + path + "' has no " + t.Name);
            return comp;
        }

        internal static Type ResolveType(string key)
        {
            var t = Lookup(key);
            if (t != null) return t;
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().ToArray())
                foreach (var r in asm.GetReferencedAssemblies())
                    try { Assembly.Load(r); } catch { }
            fullNames = null;
            return Lookup(key);
        }

        static Type Lookup(string key)
        {
            if (fullNames == null)
            {
                fullNames = new Dictionary<string, Type>();
                shortNames = new Dictionary<string, List<Type>>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try { types = asm.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types.Where(x => x != null).ToArray(); }
                    foreach (var type in types)
                    {
                        if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsGenericTypeDefinition) continue;
                        fullNames[type.FullName] = type;
                        if (!shortNames.TryGetValue(type.Name, out var list)) shortNames[type.Name] = list = new List<Type>();
                        if (!list.Contains(type)) list.Add(type);
                    }
                }
            }
            if (fullNames.TryGetValue(key, out var t)) return t;
            if (shortNames.TryGetValue(key, out var l))
            {
                if (l.Count == 1) return l[0];
                Debug.LogError("prefab component name '" + key + "' is ambiguous: " + string.Join(", ", l.Select(x => x.FullName)));
            }
            return null;
        }
    }
}
