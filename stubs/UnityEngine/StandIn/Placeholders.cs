// Stand-in for Unity's asset data: blank placeholder objects whose serialized references are filled with blanks on demand.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Placeholders
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 3;
        static int s_Depth;

        // Unity's rule: public fields, or private ones marked [SerializeField]; never static, readonly, const or [NonSerialized].
        internal static bool IsSerialized(FieldInfo f)
        {
            return !f.IsStatic && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), true));
        }

        // Children of prefabs that the game counts (childCount) instead of looking up, as the host names them (Player.AddPrefabChildren).
        internal static readonly Dictionary<string, string[]> s_CountedChildren = new Dictionary<string, string[]>();

        // The host's plainest form of prefabs (Player.AddPrefabForm), by path or by folder ("Map/Story/"):
        // applied to each one Resources.Load makes, the form of its own path before that of its folder.
        internal static readonly Dictionary<string, Action<GameObject>> s_Forms = new Dictionary<string, Action<GameObject>>();

        internal static void ApplyForm(string path, Object asset)
        {
            if (asset is GameObject go && path != null
                && (s_Forms.TryGetValue(path, out Action<GameObject> form) || s_Forms.TryGetValue(path.Substring(0, path.LastIndexOf('/') + 1), out form)))
            {
                form(go);
            }
        }

        // A blank asset as Resources.Load gives it for a path without a text file.
        internal static Object Asset(Type type, string name)
        {
            if (type == typeof(GameObject) || type == typeof(Object))
            {
                var go = new GameObject(name, true, true);
                if (name != null && s_CountedChildren.TryGetValue(name, out string[] paths))
                {
                    foreach (string path in paths)
                    {
                        go.transform.Find(path, true);
                    }
                }
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                return new GameObject(name, true, true).GetComponent(type);
            }
            if (type.IsAbstract)
            {
                return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = name;
                Fill(so, null);
                return so;
            }
            var blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        internal static void FillReferences(Component c)
        {
            Fill(c, c.gameObject);
        }

        static void Fill(object target, GameObject owner)
        {
            if (s_Depth >= MaxDepth)
            {
                return;
            }
            s_Depth++;
            try
            {
                for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(Flags))
                    {
                        // A field hidden from the inspector cannot have been set on the asset, so it keeps its default.
                        if (IsSerialized(f) && !f.IsDefined(typeof(HideInInspector), true) && IsEmpty(f.GetValue(target)))
                        {
                            object blank = Blank(f.FieldType, f.Name, owner);
                            if (blank != null)
                            {
                                f.SetValue(target, blank);
                            }
                        }
                    }
                }
            }
            finally
            {
                s_Depth--;
            }
        }

        static bool IsEmpty(object value)
        {
            return value == null || (value is Object o && o.m_Destroyed);
        }

        static object Blank(Type type, string name, GameObject owner)
        {
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray && type.GetArrayRank() == 1)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (!typeof(Object).IsAssignableFrom(type))
            {
                return null;
            }
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (owner == null)
                {
                    return Asset(type, name);
                }
                GameObject child = owner.transform.Find(name, true).gameObject;
                if (type == typeof(GameObject))
                {
                    return child;
                }
                return type.IsAbstract ? child.FindComponent(type) : child.GetComponent(type);
            }
            return Asset(type, name);
        }
    }
}
