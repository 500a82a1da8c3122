// Stand-in for Unity's Instantiate: copies a hierarchy with its components and remaps references that point inside it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine.StandIn
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            if (original is GameObject go)
            {
                return CloneHierarchy(go, parent, worldSpace, null);
            }
            if (original is Component c)
            {
                Object result = null;
                CloneHierarchy(c.gameObject, parent, worldSpace, map => result = (Object)map[c]);
                return result;
            }
            // Other objects are shallow copies, so reference fields such as a Material's property
            // table stay shared with the original; Unity's copy of a material is independent of
            // it.
            var copy = (Object)s_MemberwiseClone.Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        static GameObject CloneHierarchy(GameObject src, Transform parent, bool worldSpace, Action<Dictionary<object, object>> pick)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject dst = CopyObjects(src, map, pairs);
            dst.name = src.name + "(Clone)";
            dst.m_Asset = true;
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                CopyFields(p.Key, p.Value, map);
            }
            pick?.Invoke(map);

            // Bring it into the scene, then run Awake/OnEnable on the whole copy.
            dst.m_Asset = false;
            World.Roots.Add(dst);
            if (parent == null || worldSpace)
            {
                dst.transform.localPosition = src.transform.position;
                dst.transform.localRotation = src.transform.rotation;
            }
            if (parent != null)
            {
                dst.transform.SetParent(parent, worldSpace);
            }
            foreach (KeyValuePair<Component, Component> p in pairs)
            {
                if (p.Value is MonoBehaviour mb)
                {
                    World.Register(mb);
                }
            }
            if (dst.activeInHierarchy && dst.InScene)
            {
                World.ActiveChanged(dst, true);
            }
            return dst;
        }

        static GameObject CopyObjects(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var dst = new GameObject(src.name, src.IsPlaceholder, true);
            dst.m_ActiveSelf = src.m_ActiveSelf;
            dst.tag = src.tag;
            dst.layer = src.layer;
            dst.hideFlags = src.hideFlags;
            if (src.transform is RectTransform srcRect)
            {
                RectTransform rect = dst.SwapToRectTransform();
                rect.sizeDelta = srcRect.sizeDelta;
            }
            map[src] = dst;
            map[src.transform] = dst.transform;
            dst.transform.localPosition = src.transform.localPosition;
            dst.transform.localRotation = src.transform.localRotation;
            dst.transform.localScale = src.transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed)
                {
                    continue;
                }
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = dst;
                if (c is Behaviour b)
                {
                    ((Behaviour)copy).m_Enabled = b.m_Enabled;
                }
                dst.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.transform.m_Children)
            {
                if (child.m_Destroyed)
                {
                    continue;
                }
                GameObject childCopy = CopyObjects(child.gameObject, map, pairs);
                childCopy.m_Asset = false;
                childCopy.transform.m_Parent = dst.transform;
                dst.transform.m_Children.Add(childCopy.transform);
            }
            return dst;
        }

        // Unity copies serialized fields; stand-in components (this assembly) keep all their state.
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            bool all = src.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    if ((all && !f.IsInitOnly) || (Placeholders.IsSerialized(f) && IsSerializedType(f.FieldType)))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                    }
                }
            }
        }

        // The field types Unity's serializer keeps: values, strings, engine objects, arrays, lists and [Serializable] classes.
        static bool IsSerializedType(Type type)
        {
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsArray
                || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                || (type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly);
        }

        static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null field of a plain serializable class stays null here; Unity's serializer,
            // outside SerializeReference, gives such a field a new default instance in the copy.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
            {
                return value;
            }
            if (value is Object o)
            {
                return map.TryGetValue(o, out object mapped) ? mapped : o;
            }
            // A value that copies itself (PlayMaker's FSM) gives its copy.
            if (value is ICloneable cloneable && !(value is Array))
            {
                return cloneable.Clone();
            }
            if (value is Array array)
            {
                var copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++)
                {
                    copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    list.Add(CopyValue(item, map, depth + 1));
                }
                return list;
            }
            // Serializable plain classes and structs are copied by value, as Unity's serializer does.
            if (depth < 8 && type.IsDefined(typeof(SerializableAttribute), false) && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type))
            {
                object copy = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        f.SetValue(copy, CopyValue(f.GetValue(value), map, depth + 1));
                    }
                }
                return copy;
            }
            return value;
        }
    }
}
