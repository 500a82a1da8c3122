// The host's part of Unity: sets up the world, runs frames and feeds typed input (touch, drag, back, clicks) to the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Drives the simulated game for a host or a command script. Setup resets world, time and
    /// input, seeds Random with 0 and loads player prefs before anything runs. Each input helper
    /// sets Input's one-frame flags or raises the touch, drag and pinch events, then advances with
    /// Frame, which clears those flags after World.Frame so each press or key is seen by one frame
    /// only. Paths are looked up through the scene path search first, then among shown objects
    /// only, where a step "Name#N" picks the N-th shown object of that name. Run redirects Console
    /// output to the given writer, echoes each command, turns a thrown exception into an "error:"
    /// line and keeps going, and sends OnApplicationQuit when the input ends or Application.Quit is
    /// requested, while the quit command sends it itself.
    /// </summary>
    public static class Player
    {
        const int DragFrames = 5;

        public static event Action<Vector2> TouchStarted;
        public static event Action<Vector2> TouchEnded;
        public static event Action<Vector2, Vector2> Dragging;
        public static event Action<Vector2, Vector2> DragEnded;
        public static event Action<float> Pinching;

        public static void Setup(string dataDir, SystemLanguage language)
        {
            World.Reset();
            Time.Reset();
            Input.Clear();
            Random.InitState(0);
            Application.QuitRequested = false;
            Directory.CreateDirectory(dataDir);
            Application.persistentDataPath = Path.GetFullPath(dataDir);
            Application.systemLanguage = language;
            Resources.Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            PlayerPrefs.Load();
        }

        // The host's part of a prefab whose asset file is not here: the children the game counts instead of looking up.
        public static void AddPrefabChildren(string prefabName, params string[] childPaths)
        {
            Placeholders.s_CountedChildren[prefabName] = childPaths;
        }

        // The host's plainest working form of a prefab whose asset file is not here, by its path or its folder's ("Map/Story/").
        public static void AddPrefabForm(string path, Action<GameObject> form)
        {
            Placeholders.s_Forms[path] = form;
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Frame();
            }
        }

        public static void Wait(float seconds)
        {
            float end = Time.time + seconds;
            do
            {
                Frame();
            }
            while (Time.time < end - 1e-4f);
        }

        // One frame; the one-frame input edges (down, up, key down) end with it.
        static void Frame()
        {
            World.Frame();
            Input.s_Down = new bool[3];
            Input.s_Up = new bool[3];
            Input.s_KeysDown.Clear();
        }

        static GameObject Lookup(string path)
        {
            GameObject go = path.Contains('#') ? null : World.FindPath(path, false);
            if (go == null || !go.activeInHierarchy)
            {
                // As a tap, which reaches only what is shown: a shown object of the same path (a row cloned from a hidden template) wins.
                string[] parts = path.TrimStart('/').Split('/');
                go = FindShown(World.Roots.Select(r => r.transform), parts, 0).FirstOrDefault() ?? go;
            }
            if (go == null)
            {
                throw new InvalidOperationException("no object at " + path);
            }
            if (!go.activeInHierarchy)
            {
                throw new InvalidOperationException(path + " is inactive");
            }
            return go;
        }

        // The shown objects at a path in hierarchy order; a step "Name#N" takes only the N-th shown object of that name (rows of a list).
        static IEnumerable<GameObject> FindShown(IEnumerable<Transform> level, string[] parts, int i)
        {
            string[] step = parts[i].Split('#');
            int seen = 0;
            foreach (Transform t in level.ToArray())
            {
                if (t.gameObject.name != step[0] || !t.gameObject.activeInHierarchy || (step.Length > 1 && ++seen != int.Parse(step[1])))
                {
                    continue;
                }
                if (i == parts.Length - 1)
                {
                    yield return t.gameObject;
                    continue;
                }
                foreach (GameObject g in FindShown(t.m_Children, parts, i + 1))
                {
                    yield return g;
                }
            }
        }

        // As NGUI's UICamera: the OnClick message to the object's components, then one frame.
        public static void Click(string path)
        {
            Messages.Send(Lookup(path), "OnClick", null);
            Frame();
        }

        // As NGUI's UIInput: sets `value`, then `Submit()`, then one frame.
        public static void Type(string path, string text)
        {
            foreach (Component c in Lookup(path).m_Components.ToArray())
            {
                PropertyInfo value = c.GetType().GetProperty("value", BindingFlags.Public | BindingFlags.Instance);
                if (value != null && value.PropertyType == typeof(string) && value.CanWrite)
                {
                    value.SetValue(c, text);
                    c.GetType().GetMethod("Submit", BindingFlags.Public | BindingFlags.Instance, System.Type.EmptyTypes)?.Invoke(c, null);
                }
            }
            Frame();
        }

        public static void Back()
        {
            Input.s_KeysDown.Add(KeyCode.Escape);
            Frame();
        }

        public static void Touch(float x, float y)
        {
            var p = new Vector2(x, y);
            Press(p);
            Frame();
            Frame();
            Release(p);
            TouchEnded?.Invoke(p);
            Frame();
        }

        public static void Drag(float x1, float y1, float x2, float y2)
        {
            var from = new Vector2(x1, y1);
            var to = new Vector2(x2, y2);
            Press(from);
            Frame();
            Vector2 last = from;
            for (int i = 1; i <= DragFrames; i++)
            {
                Vector2 p = Vector2.Lerp(from, to, i / (float)DragFrames);
                Input.mousePosition = p;
                Dragging?.Invoke(p, p - last);
                last = p;
                Frame();
            }
            Release(to);
            DragEnded?.Invoke(to, to - from);
            TouchEnded?.Invoke(to);
            Frame();
        }

        // A two-finger pinch: the fingers' distance changes by delta pixels (positive apart), over a few frames.
        public static void Pinch(float delta)
        {
            for (int i = 0; i < DragFrames; i++)
            {
                Pinching?.Invoke(delta / DragFrames);
                Frame();
            }
        }

        static void Press(Vector2 p)
        {
            Input.mousePosition = p;
            Input.s_Down[0] = true;
            Input.s_Held[0] = true;
            TouchStarted?.Invoke(p);
        }

        static void Release(Vector2 p)
        {
            Input.mousePosition = p;
            Input.s_Held[0] = false;
            Input.s_Up[0] = true;
        }

        // The active hierarchy, one object a line, indented two spaces a level.
        public static string Show(string path = null)
        {
            var sb = new StringBuilder();
            if (path == null)
            {
                foreach (GameObject root in World.Roots.ToArray())
                {
                    // As Unity's hierarchy: objects hidden from it (the HTTP pump) are left out.
                    if (root.activeSelf && (root.hideFlags & HideFlags.HideInHierarchy) == 0)
                    {
                        Show(root, 0, sb);
                    }
                }
            }
            else
            {
                Show(Lookup(path), 0, sb);
            }
            return sb.ToString();
        }

        static void Show(GameObject go, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(go.name);
            var parts = new List<string>();
            foreach (Component c in go.m_Components)
            {
                if (c is Transform || c.m_Destroyed || (c is Behaviour b && !b.enabled))
                {
                    continue;
                }
                string part = c.GetType().Name;
                foreach (string prop in new[] { "text", "spriteName", "value" })
                {
                    PropertyInfo pi = c.GetType().GetProperty(prop, BindingFlags.Public | BindingFlags.Instance);
                    if (pi != null && pi.PropertyType == typeof(string) && pi.CanRead && pi.GetIndexParameters().Length == 0)
                    {
                        part += " " + prop + "=\"" + pi.GetValue(c) + "\"";
                    }
                }
                parts.Add(part);
            }
            if (parts.Count > 0)
            {
                sb.Append(" [").Append(string.Join(", ", parts)).Append(']');
            }
            if (go.transform.localPosition != Vector3.zero)
            {
                sb.Append(" pos=").Append(Format(go.transform.localPosition));
            }
            if (go.transform.localScale != Vector3.one)
            {
                sb.Append(" scale=").Append(Format(go.transform.localScale));
            }
            sb.Append('\n');
            foreach (Transform child in go.transform.m_Children)
            {
                if (child.gameObject.activeSelf)
                {
                    Show(child.gameObject, depth + 1, sb);
                }
            }
        }

        static string Format(Vector3 v)
        {
            // Rounded to hundredths; adding 0 turns -0 into 0.
            Func<float, double> round = f => Math.Round(f, 2) + 0.0;
            return string.Format(CultureInfo.InvariantCulture, "({0}, {1}, {2})", round(v.x), round(v.y), round(v.z));
        }

        public static void Pause()
        {
            World.SendToAll("OnApplicationPause", true);
            World.SendToAll("OnApplicationFocus", false);
            Frame();
        }

        public static void Resume()
        {
            World.SendToAll("OnApplicationFocus", true);
            World.SendToAll("OnApplicationPause", false);
            Frame();
        }

        public static void Quit()
        {
            World.SendToAll("OnApplicationQuit", null);
        }

        // Runs commands one a line until the input ends, `quit`, or Application.Quit.
        public static void Run(TextReader commands, TextWriter output)
        {
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                string line;
                while (!Application.QuitRequested && (line = commands.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    output.WriteLine("> " + line);
                    try
                    {
                        if (!Command(line, output))
                        {
                            return;
                        }
                    }
                    catch (Exception e)
                    {
                        output.WriteLine("error: " + e.Message);
                    }
                }
                Quit();
            }
            finally
            {
                output.Flush();
                Console.SetOut(console);
            }
        }

        static bool Command(string line, TextWriter output)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            Func<int, float> num = i => float.Parse(words[i], CultureInfo.InvariantCulture);
            switch (words[0])
            {
                case "frames":
                    Frames((int)num(1));
                    break;
                case "wait":
                    Wait(num(1));
                    break;
                case "click":
                    Click(line.Substring(words[0].Length).Trim());
                    break;
                case "type":
                    Type(words[1], words.Length > 2 ? line.Substring(line.IndexOf(words[1], words[0].Length) + words[1].Length).TrimStart() : "");
                    break;
                case "back":
                    Back();
                    break;
                case "touch":
                    Touch(num(1), num(2));
                    break;
                case "drag":
                    Drag(num(1), num(2), num(3), num(4));
                    break;
                case "pinch":
                    Pinch(num(1));
                    break;
                case "show":
                    output.Write(Show(words.Length > 1 ? line.Substring(words[0].Length).Trim() : null));
                    break;
                case "pause":
                    Pause();
                    break;
                case "resume":
                    Resume();
                    break;
                case "quit":
                    Quit();
                    return false;
                default:
                    throw new InvalidOperationException("unknown command " + words[0]);
            }
            return true;
        }
    }
}
