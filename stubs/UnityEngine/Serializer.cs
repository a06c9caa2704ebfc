// Stand-in for Unity's serializer (the Unity engine is not here): which fields a component keeps, Instantiate as a
// deep copy whose inner references point at the copies, and the defaults the missing scene files would give.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    internal static class Serializer
    {
        static readonly Assembly stubs = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        /// <summary>
        /// In this stub, values nested deeper than this come out null in a copy, and no defaults
        /// are made past it. Unity's serializer has a depth limit of ten levels.
        /// </summary>
        const int MaxDepth = 8;

        // Unity keeps public and [SerializeField] fields of serializable types; the stand-ins' own types keep all
        // their state but for the engine's bookkeeping.
        internal static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (fieldCache.TryGetValue(type, out result)) return result;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    if (t.Assembly == stubs ? !IsStorable(f.FieldType) : (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || !IsSerializable(f.FieldType, 0)))
                        continue;
                    list.Add(f);
                }
            result = list.ToArray();
            fieldCache[type] = result;
            return result;
        }

        static bool IsStorable(Type t) { return !typeof(Delegate).IsAssignableFrom(t); }

        internal static bool IsSerializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && depth == 0 && IsSerializable(t.GetElementType(), 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return depth == 0 && IsSerializable(t.GetGenericArguments()[0], 1);
            if (t.IsValueType && t.Assembly == stubs) return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t)
                && (t.IsValueType || t.IsClass) && t.Assembly != typeof(object).Assembly;
        }

        static bool IsPlainSerializable(Type t)
        {
            return t.IsClass && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializable(t, 1);
        }

        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
        }

        // ---- Instantiate ---------------------------------------------------------------------------------------

        internal static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o)
            {
                Object mapped;
                return map != null && map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string) return value;
            if (depth > MaxDepth) return null;
            if (value is Array a)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)value) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != stubs) return value;
            object result = t.IsValueType ? value : New(t);
            CopyFields(value, result, map, depth + 1);
            return result;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        internal static Object Instantiate(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)New(original.GetType());
                CopyFields(original, copy, null, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(source, null, map, pairs);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map, 0);
            root.name = source.name + "(Clone)";
            root.transform.localPosition = source.transform.position;
            root.transform.localRotation = source.transform.rotation;
            Engine.MoveIntoScene(root, !Engine.buildingPrefab);
            Engine.Reconcile(root);
            return original is GameObject ? root : map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var copy = new GameObject(source.name, true, source.transform is RectTransform);
            copy.activeFlag = source.activeFlag;
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.placeholder = source.placeholder;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                if (c.destroyed) continue;
                Component cc = c is Transform ? copy.transform : (Component)New(c.GetType());
                if (!(c is Transform)) copy.Attach(cc);
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledQuietly(b.enabled);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            if (parent != null)
            {
                copy.transform.parentTransform = parent;
                parent.children.Add(copy.transform);
            }
            foreach (Transform child in source.transform.children.ToList())
                CloneTree(child.gameObject, copy.transform, map, pairs);
            return copy;
        }

        // ---- defaults of the missing scene files ---------------------------------------------------------------

        // What Unity's serializer gives a prefab or scene object: no null strings, arrays or lists, an instance of each
        // [Serializable] class; and what the missing scene file would give a scene object: each unset reference to a
        // GameObject or a component filled with the loaded object of that type, else a new blank object carrying it.
        internal static void FillDefaults(GameObject go) { FillDefaults(go, 0); }

        static void FillDefaults(GameObject go, int depth)
        {
            foreach (Component c in go.components.ToList())
                if (c.GetType().Assembly != stubs) FillFields(c, go, depth);
        }

        static void FillFields(object target, GameObject owner, int depth)
        {
            foreach (FieldInfo f in Fields(target.GetType()))
            {
                if (f.GetValue(target) != null || Resources.explicitNulls.Contains(new KeyValuePair<object, string>(target, f.Name))) continue;
                try
                {
                    object value = Default(f.FieldType, f.Name, owner, depth);
                    if (value != null) f.SetValue(target, value);
                }
                catch (Exception e) { Debug.LogError("Defaults of " + target.GetType().Name + "." + f.Name + ": " + e.Message); }
            }
        }

        static object Default(Type t, string fieldName, GameObject owner, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (depth >= MaxDepth) return null;
            if (IsPlainSerializable(t))
            {
                object value = New(t);
                FillFields(value, owner, depth + 1);
                return value;
            }
            // References are the scene file's wiring: a prefab's data file holds all of its own.
            if (!owner.inScene) return null;
            if (t == typeof(GameObject)) return Placeholder(fieldName, owner, false);
            if (!typeof(Component).IsAssignableFrom(t)) return null;
            if (t.Assembly != stubs)
            {
                Component loaded = Engine.FindObjects<Component>(true).FirstOrDefault(t.IsInstanceOfType);
                if (loaded != null) return loaded;
            }
            if (t.IsAbstract) return null;
            GameObject holder = Placeholder(fieldName, owner, t == typeof(RectTransform));
            if (typeof(Transform).IsAssignableFrom(t)) return holder.transform;
            Component made = holder.GetComponent(t) ?? holder.AddComponent(t);
            FillDefaults(holder, depth + 1);
            return made;
        }

        // A scene field named for a prefab gets an object outside the scene, as a prefab asset is; any other a child.
        static GameObject Placeholder(string fieldName, GameObject owner, bool rect)
        {
            bool asset = fieldName.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0;
            var go = new GameObject(fieldName, asset, rect || owner.transform is RectTransform) { placeholder = true };
            if (!asset) go.transform.SetParent(owner.transform, false);
            return go;
        }
    }
}
