// Stand-in for Unity's rendering types: Camera, Material, Shader, textures, lights and IMGUI; state holders, nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSaveInEditor = 4,
        NotEditable = 8,
        DontSaveInBuild = 16,
        DontUnloadUnusedAsset = 32,
        DontSave = 52,
        HideAndDontSave = 61
    }

    public sealed class Camera : Behaviour
    {
        static readonly List<Camera> s_All = new List<Camera>();

        public Camera()
        {
            s_All.Add(this);
        }

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                s_All.RemoveAll(c => c.m_Destroyed);
                return s_All.Find(c => c.gameObject.tag == "MainCamera" && c.isActiveAndEnabled);
            }
        }

        public float fieldOfView { get; set; } = 60f;
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; }
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        // Nothing is drawn.
        public void Render()
        {
        }

        float PixelWidth => Screen.width * rect.width;
        float PixelHeight => Screen.height * rect.height;

        // Half the visible height at distance z: orthographic size, or tan(fov/2) * z for a perspective camera.
        float HalfHeight(float z)
        {
            // For a perspective camera at depth zero this falls back to orthographicSize, so
            // ScreenToWorldPoint spreads points over a plane through the camera; Unity returns the
            // camera position there.
            return orthographic || z == 0f ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            float half = HalfHeight(local.z);
            float aspect = PixelWidth / PixelHeight;
            return new Vector3((local.x / (half * aspect) * 0.5f + 0.5f) * PixelWidth + Screen.width * rect.x,
                (local.y / half * 0.5f + 0.5f) * PixelHeight + Screen.height * rect.y, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3((position.x - Screen.width * rect.x) / PixelWidth, (position.y - Screen.height * rect.y) / PixelHeight, position.z));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float half = HalfHeight(position.z);
            float aspect = PixelWidth / PixelHeight;
            return transform.TransformPoint(new Vector3((position.x - 0.5f) * 2f * half * aspect, (position.y - 0.5f) * 2f * half, position.z));
        }
    }

    public sealed class Shader : Object
    {
        internal Shader()
        {
        }

        public static Shader Find(string name)
        {
            // Any name gives a new shader here, where Unity returns null for a shader it cannot
            // find; isSupported is likewise always true.
            return new Shader { name = name };
        }

        public bool isSupported => true;
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        internal Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader == null ? "" : shader.name;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetColor(string name, Color value) => m_Values[name] = value;
        public void SetTexture(string name, Texture value) => m_Values[name] = value;
        public float GetFloat(string name) => m_Values.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public Color GetColor(string name) => m_Values.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
        public Texture GetTexture(string name) => m_Values.TryGetValue(name, out object v) ? v as Texture : null;
    }

    public class Texture : Object
    {
        protected internal Texture()
        {
        }

        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D()
        {
        }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class RenderTexture : Texture
    {
        internal RenderTexture()
        {
        }

        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        public int depth { get; set; }
    }

    public static class Graphics
    {
        /// <summary>
        /// Copies nothing here; Unity draws source into dest through mat.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    public sealed class Light : Behaviour
    {
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class Gizmos
    {
        public static void DrawIcon(Vector3 center, string name)
        {
        }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public int fontSize { get; set; }
    }

    public sealed class GUISkin : Object
    {
        public GUIStyle label { get; set; } = new GUIStyle();
    }

    public static class GUI
    {
        public static GUISkin skin { get; set; } = new GUISkin();
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
        }
    }
}
