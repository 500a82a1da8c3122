// Stand-in for UnityEngine.GameObject: active state, tag/layer, components, lookups by path and tag, placeholder growth.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_WasActivated;
        // Blank stand-in for an engine asset: lookups inside it create what is missing.
        internal bool IsPlaceholder;
        // A root that is not in the scene (a loaded prefab, or a clone being built): no messages run under it.
        internal bool m_Asset;
        Transform m_Transform;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool placeholder, bool asset = false)
        {
            this.name = name;
            IsPlaceholder = placeholder;
            m_Asset = asset;
            tag = "Untagged";
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset)
            {
                StandIn.World.Roots.Add(this);
            }
        }

        internal bool InScene
        {
            get { return !m_Transform.root.gameObject.m_Asset && !m_Destroyed; }
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag { get; set; }

        public int layer { get; set; }

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf)
                    {
                        return false;
                    }
                }
                return !m_Destroyed;
            }
        }

        public void SetActive(bool value)
        {
            bool wasActive = activeInHierarchy && InScene;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy && InScene;
            if (wasActive != isActive)
            {
                StandIn.World.ActiveChanged(this, isActive);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                return SwapToRectTransform();
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (IsPlaceholder)
            {
                StandIn.Placeholders.FillReferences(c);
            }
            StandIn.World.ComponentAdded(c);
            return c;
        }

        // UI objects carry a RectTransform in place of the Transform.
        internal RectTransform SwapToRectTransform()
        {
            if (m_Transform is RectTransform rt)
            {
                return rt;
            }
            Transform old = m_Transform;
            rt = new RectTransform();
            rt.m_GameObject = this;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform c in old.m_Children)
            {
                c.m_Parent = rt;
            }
            if (old.m_Parent != null)
            {
                old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            }
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            return rt;
        }

        // Finds a component without growing a placeholder.
        internal Component FindComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c) && !c.m_Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public Component GetComponent(Type type)
        {
            Component c = FindComponent(type);
            // Where Unity returns null for a missing component, a placeholder adds a blank one of
            // the asked concrete component type and returns that.
            if (c == null && IsPlaceholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
            {
                c = AddComponent(type);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component[] GetComponents(Type type)
        {
            return m_Components.FindAll(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();
        }

        public T[] GetComponents<T>()
        {
            return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            Component[] found = GetComponentsInChildren(type, includeInactive);
            return found.Length > 0 ? found[0] : null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            StandIn.World.Walk(this, go =>
            {
                if (includeInactive || go.activeInHierarchy)
                {
                    result.AddRange(go.GetComponents(type));
                }
            });
            // A placeholder holding none gives the blank one that the lookup makes.
            if (result.Count == 0 && IsPlaceholder && (includeInactive || activeInHierarchy) && GetComponent(type) is Component blank)
            {
                result.Add(blank);
            }
            return result.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive), c => (T)(object)c);
        }

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!StandIn.Messages.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }

        // Path "A/B/C" from a root; on placeholders the missing parts are created.
        public static GameObject Find(string name)
        {
            GameObject found = StandIn.World.FindPath(name, false);
            // With no active match, this falls back to the creating lookup, which can give an
            // object built along the path where Unity's Find returns null.
            return found != null && found.activeInHierarchy ? found : StandIn.World.FindPath(name, true);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject root in StandIn.World.Roots.ToArray())
            {
                GameObject found = null;
                StandIn.World.Walk(root, go =>
                {
                    if (found == null && go.tag == tag && go.activeInHierarchy)
                    {
                        found = go;
                    }
                });
                if (found != null)
                {
                    return found;
                }
            }
            // When no active object carries the tag, a new placeholder named and tagged with it is
            // returned; Unity returns null here instead.
            var made = new GameObject(tag, true);
            made.tag = tag;
            return made;
        }
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }
}
