// Stand-in for Unity's player loop: scene roots, Awake/OnEnable/Start/Update order, coroutines, Invoke and deferred destroys.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Keeps scene roots, registered MonoBehaviours, running coroutines, pending Invoke calls,
    /// scheduled destroys and end-of-frame actions in static lists, which Reset clears after
    /// marking every old object and component destroyed. Frame advances time, then runs Start,
    /// FixedUpdate, Start again, Update, due Invoke calls, due coroutines, LateUpdate, due
    /// destroys, end-of-frame coroutines and actions, and due destroys once more. Each pass walks a
    /// copy of its list, so callbacks may add or remove entries while it runs. Activation and
    /// enable changes go through ActiveChanged and EnabledChanged, which guard Awake with m_Awoken
    /// and pair OnEnable with OnDisable through m_Live. A coroutine runs as a stack of enumerators:
    /// a yielded IEnumerator runs at once in the same step, and any other yield waits at least
    /// until the next frame.
    /// </summary>
    internal static class World
    {
        internal static readonly List<GameObject> Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
        static readonly List<Action> s_EndOfFrame = new List<Action>();

        class InvokeEntry
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Time;
            public float Repeat;
        }

        internal static void Reset()
        {
            foreach (GameObject root in Roots.ToArray())
            {
                Walk(root, go =>
                {
                    go.m_Destroyed = true;
                    go.m_Components.ForEach(c => c.m_Destroyed = true);
                });
            }
            Roots.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_EndOfFrame.Clear();
        }

        internal static void Walk(GameObject go, Action<GameObject> visit)
        {
            visit(go);
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                Walk(child.gameObject, visit);
            }
        }

        // Scene lookup by path "A/B/C" from a root (a single name is also searched below the roots);
        // with create, the missing parts are made as placeholders and only an active object is returned.
        internal static GameObject FindPath(string path, bool create)
        {
            string[] parts = path.TrimStart('/').Split(new[] { '/' }, 2);
            GameObject root = Roots.Find(r => r.name == parts[0] && r.activeSelf) ?? Roots.Find(r => r.name == parts[0]);
            if (root == null && parts.Length == 1 && !create)
            {
                foreach (GameObject r in Roots.ToArray())
                {
                    Walk(r, go =>
                    {
                        if (root == null && go.name == path && go.activeInHierarchy)
                        {
                            root = go;
                        }
                    });
                }
            }
            if (root == null && create)
            {
                root = new GameObject(parts[0], true);
            }
            Transform t = root == null || parts.Length == 1 ? root?.transform : root.transform.Find(parts[1], create);
            return t != null && (!create || t.gameObject.activeInHierarchy) ? t.gameObject : null;
        }

        internal static void Register(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Add(mb);
                if (mb.gameObject.activeInHierarchy && mb.gameObject.InScene)
                {
                    Awake(mb);
                }
            }
        }

        static void Awake(MonoBehaviour mb)
        {
            mb.m_Awoken = true;
            Messages.Invoke(mb, "Awake");
            if (mb.m_Enabled && !mb.m_Live && mb.isActiveAndEnabled)
            {
                mb.m_Live = true;
                Messages.Invoke(mb, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (!go.m_ActiveSelf && active)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed)
                {
                    continue;
                }
                if (active && !mb.m_Awoken)
                {
                    Awake(mb);
                }
                else if (active && mb.m_Enabled && !mb.m_Live)
                {
                    mb.m_Live = true;
                    Messages.Invoke(mb, "OnEnable");
                }
                else if (!active)
                {
                    StopCoroutines(mb, co => true);
                    if (mb.m_Live)
                    {
                        mb.m_Live = false;
                        Messages.Invoke(mb, "OnDisable");
                    }
                }
            }
            go.m_WasActivated |= active;
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.gameObject.m_ActiveSelf)
                {
                    ActiveChanged(child.gameObject, active);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour mb) || !mb.gameObject.activeInHierarchy || !mb.gameObject.InScene || mb.m_Destroyed)
            {
                return;
            }
            if (enabled && !mb.m_Awoken)
            {
                Awake(mb);
            }
            else if (enabled && !mb.m_Live)
            {
                mb.m_Live = true;
                Messages.Invoke(mb, "OnEnable");
            }
            else if (!enabled && mb.m_Live)
            {
                mb.m_Live = false;
                Messages.Invoke(mb, "OnDisable");
            }
        }

        // One frame of Unity's player loop.
        internal static void Frame()
        {
            Time.Advance();
            RunStarts();
            // FixedUpdate runs exactly once per frame here, while Unity runs it zero or more times
            // a frame according to the elapsed time and Time.fixedDeltaTime.
            Broadcast("FixedUpdate");
            RunStarts();
            Broadcast("Update");
            RunInvokes();
            ResumeCoroutines(IsDue);
            Broadcast("LateUpdate");
            RunDestroys();
            ResumeCoroutines(co => co.Waiting is WaitForEndOfFrame);
            Action[] endOfFrame = s_EndOfFrame.ToArray();
            s_EndOfFrame.Clear();
            foreach (Action a in endOfFrame)
            {
                a();
            }
            RunDestroys();
        }

        internal static void AtEndOfFrame(Action action)
        {
            s_EndOfFrame.Add(action);
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started && mb.m_Live && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    Messages.Invoke(mb, "Start");
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Started && mb.m_Live && !mb.m_Destroyed && mb.m_Enabled && Messages.Has(mb, message))
                {
                    Messages.Invoke(mb, message);
                }
            }
        }

        // Sends a message with an argument to every live MonoBehaviour (application pause, focus, quit).
        internal static void SendToAll(string message, object value)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Live && !mb.m_Destroyed)
                {
                    Messages.Send(mb, message, value);
                }
            }
        }

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { Owner = owner, Routine = routine, MethodName = routine.GetType().Name };
            co.Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.Done)
            {
                IEnumerator top = co.Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (!moved)
                {
                    co.Stack.Pop();
                    if (co.Stack.Count == 0)
                    {
                        Finish(co);
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.Waiting = y;
                co.ResumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w)
                {
                    co.WaitUntilTime = Time.time + w.m_Seconds;
                }
                return;
            }
        }

        static bool IsDue(Coroutine co)
        {
            if (Time.frameCount < co.ResumeFrame)
            {
                return false;
            }
            switch (co.Waiting)
            {
                case WaitForSeconds _:
                    return Time.time >= co.WaitUntilTime - 1e-5f;
                case Coroutine other:
                    return other.Done;
                case AsyncOperation op:
                    return op.isDone;
                case WaitForEndOfFrame _:
                    return false;
                default:
                    return true;
            }
        }

        static void ResumeCoroutines(Predicate<Coroutine> ready)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (!co.Done && ready(co))
                {
                    Step(co);
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.Done = true;
            s_Coroutines.Remove(co);
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.Owner == (object)owner && match(co))
                {
                    Finish(co);
                }
            }
        }

        // Invoke
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + delay, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(e => e.Owner == (object)owner && (method == null || e.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Exists(e => e.Owner == (object)owner && (method == null || e.Method == method));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.ToArray())
            {
                if (e.Owner.m_Destroyed)
                {
                    s_Invokes.Remove(e);
                }
                else if (Time.time >= e.Time - 1e-5f && s_Invokes.Contains(e))
                {
                    if (e.Repeat < 0f)
                    {
                        s_Invokes.Remove(e);
                    }
                    else
                    {
                        e.Time += Math.Max(e.Repeat, Time.Step);
                    }
                    Messages.Invoke(e.Owner, e.Method);
                }
            }
        }

        // Destroy
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_Destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, float> d in s_Destroys.ToArray())
            {
                if (Time.time >= d.Value - 1e-5f)
                {
                    s_Destroys.Remove(d);
                    DestroyNow(d.Key);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy && go.InScene)
                {
                    ActiveChanged(go, false);
                }
                Walk(go, DestroyParts);
                Transform t = go.transform;
                if (t.m_Parent != null)
                {
                    t.m_Parent.m_Children.Remove(t);
                    t.m_Parent = null;
                }
                Roots.Remove(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    EndBehaviour(mb);
                }
                c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void DestroyParts(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    EndBehaviour(mb);
                }
                c.m_Destroyed = true;
            }
            go.m_Destroyed = true;
        }

        static void EndBehaviour(MonoBehaviour mb)
        {
            StopCoroutines(mb, co => true);
            CancelInvoke(mb, null);
            if (mb.m_Live)
            {
                mb.m_Live = false;
                Messages.Invoke(mb, "OnDisable");
            }
            if (mb.m_Awoken)
            {
                Messages.Invoke(mb, "OnDestroy");
            }
            s_Behaviours.Remove(mb);
        }
    }
}
