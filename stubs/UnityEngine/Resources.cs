// Stand-in for UnityEngine.Resources, TextAsset, AsyncOperation and ResourceRequest: text assets from files, everything else blank placeholders.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;

        internal TextAsset(string name, byte[] bytes)
        {
            this.name = name;
            m_Bytes = bytes;
        }

        public string text
        {
            get
            {
                // Skip a UTF-8 byte order mark as Unity does.
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }

        public byte[] bytes => m_Bytes;

        public override string ToString() => text;
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_Done;
        Action<AsyncOperation> m_Completed;

        public bool isDone => m_Done;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_Done)
                {
                    value(this);
                }
                else
                {
                    m_Completed += value;
                }
            }
            remove { m_Completed -= value; }
        }

        // Finishes at the end of the current frame.
        internal void FinishAtEndOfFrame()
        {
            StandIn.World.AtEndOfFrame(Finish);
        }

        internal void Finish()
        {
            m_Done = true;
            m_Completed?.Invoke(this);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;

        public Object asset => m_Asset;
    }

    public static class Resources
    {
        // The folder of text assets: 'Resources' beside the running assembly unless the player sets another.
        internal static string Folder = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path)
        {
            return Load(path, null);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type type)
        {
            if (type == null || type == typeof(Object) || type == typeof(TextAsset))
            {
                TextAsset text = LoadText(path);
                if (text != null || type == typeof(TextAsset))
                {
                    return text;
                }
            }
            // A missing asset of a non-text type gives a placeholder of that type here, where
            // Unity returns null.
            Object asset = StandIn.Placeholders.Asset(type ?? typeof(GameObject), Path.GetFileName(path));
            StandIn.Placeholders.ApplyForm(path, asset);
            // A component asset whose authored values the game computes with: its fields from a JSON text asset at the same path.
            TextAsset values = asset is Component ? LoadText(path) : null;
            if (values != null)
            {
                Newtonsoft.Json.JsonConvert.PopulateObject(values.text, asset);
            }
            return asset;
        }

        static TextAsset LoadText(string path)
        {
            string dir = Path.Combine(Folder, Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
            {
                return null;
            }
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
            {
                if (Path.GetFileNameWithoutExtension(file) == name && !file.EndsWith(".meta"))
                {
                    return new TextAsset(name, File.ReadAllBytes(file));
                }
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            var request = new ResourceRequest();
            // The asset is loaded at once and only completion waits for the end of the frame;
            // Unity loads in the background.
            request.m_Asset = Load(path);
            request.FinishAtEndOfFrame();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded here; the operation only completes at the end of the frame.
            var op = new AsyncOperation();
            op.FinishAtEndOfFrame();
            return op;
        }
    }
}
