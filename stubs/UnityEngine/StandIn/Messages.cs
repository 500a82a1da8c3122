// Stand-in for Unity's message dispatch: methods found by name with reflection (private ones too), cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.StandIn
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<(Type, string, bool), MethodInfo> s_Cache = new Dictionary<(Type, string, bool), MethodInfo>();

        // Player-loop messages take no parameters; SendMessage also finds a method with one.
        static MethodInfo Find(Type type, string name, bool oneParameter)
        {
            if (!s_Cache.TryGetValue((type, name, oneParameter), out MethodInfo found))
            {
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags | BindingFlags.DeclaredOnly))
                    {
                        int count = m.GetParameters().Length;
                        if (m.Name == name && !m.IsGenericMethodDefinition && (count == 0 || (oneParameter && count == 1)))
                        {
                            found = m;
                            if (count == 0)
                            {
                                break;
                            }
                        }
                    }
                }
                s_Cache[(type, name, oneParameter)] = found;
            }
            return found;
        }

        internal static bool Has(MonoBehaviour mb, string name)
        {
            return Find(mb.GetType(), name, false) != null;
        }

        // Calls a message; exceptions are printed as Unity does and the loop goes on.
        internal static void Invoke(MonoBehaviour mb, string name)
        {
            Call(mb, Find(mb.GetType(), name, false), null);
        }

        internal static bool Send(Component c, string name, object value)
        {
            return Call(c, Find(c.GetType(), name, true), value);
        }

        static bool Call(Component c, MethodInfo m, object value)
        {
            if (m == null)
            {
                return false;
            }
            try
            {
                object result = m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { value }, null);
                if (result is IEnumerator routine && c is MonoBehaviour mb)
                {
                    World.StartCoroutine(mb, routine);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        // SendMessage: every component of the object with a method of that name.
        internal static bool Send(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!c.m_Destroyed && Send(c, name, value))
                {
                    any = true;
                }
            }
            // Having no receiver gives false and logs nothing, while Unity's SendMessage with its
            // default RequireReceiver option logs an error.
            return any;
        }
    }
}
