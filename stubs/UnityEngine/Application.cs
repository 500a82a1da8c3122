// Stand-in for UnityEngine.Application, Screen and SystemInfo: fixed device values that the player sets.
using System;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// Always reports Android, whatever machine runs this stub; Unity reports the platform
        /// actually running.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string persistentDataPath { get; internal set; } = "data";
        public static string version => "1.0";

        // Set by Quit; the player stops its command loop.
        internal static bool QuitRequested;

        /// <summary>
        /// Only prints the URL; Unity's OpenURL opens it in the device's browser or handler.
        /// </summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }

        /// <summary>
        /// Only sets a flag for the player loop; Unity's Quit shuts the application down.
        /// </summary>
        public static void Quit()
        {
            QuitRequested = true;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1136;
        public static int height { get; internal set; } = 640;
    }

    public static class SystemInfo
    {
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.OpenGLES3;
        public static int graphicsShaderLevel => 50;
        public static bool supportsImageEffects => true;
        public static bool supportsRenderTextures => true;
    }

    public enum RuntimePlatform
    {
        WindowsPlayer = 2,
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType
    {
        OpenGLES2 = 8,
        OpenGLES3 = 11
    }
}
