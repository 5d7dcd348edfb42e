// Unity 引擎的替身：Application、Debug、Screen 及本项目用到的枚举和值类型
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { WindowsEditor, OSXEditor, IPhonePlayer, Android }

    public enum LogType { Error, Warning, Log }

    public enum KeyCode { Return, Escape }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Only stored in this stub; in Unity, setting it changes when the device screen may sleep.
        /// </summary>
        public static int sleepTimeout;
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public class AudioClip : Object
    {
    }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.Android;   //这是安卓游戏
        public static string dataPath = AppContext.BaseDirectory + "Assets";
        public static string streamingAssetsPath = dataPath + "/StreamingAssets";
        public static string persistentDataPath = AppContext.BaseDirectory + "persistent";
        public static int targetFrameRate = 0;
        public static event Action<string, string, LogType> logMessageReceived;
        internal static bool mQuit = false;

        public static void Quit()
        {
            // Only sets a flag in this stub, whereas Unity's Quit shuts the running player down.
            mQuit = true;
        }

        /// <summary>
        /// 渲染器的替身：在引擎写截图的地方写一张空白图片
        /// </summary>
        public static void CaptureScreenshot(string filename)
        {
            string folder = platform == RuntimePlatform.Android ? persistentDataPath : dataPath.Replace("/Assets", "");
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(folder + "/" + filename, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg=="));
        }

        internal static void Log(object message, LogType type)
        {
            string text = Convert.ToString(message);
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            Action<string, string, LogType> handler = logMessageReceived;
            if (handler != null)
            {
                handler(text, Environment.StackTrace, type);
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Log(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Log(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Log(message, LogType.Error);
        }
    }
}
