// Stand-in for the Unity engine (UnityEngine): input, screen, camera and application settings.
// Unity reads these from the device; here the host (player/) sets them before a frame. A key or
// button is "down" on the first frame it is held and "up" on the first frame after its release.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete, LeftShift, RightShift, LeftControl,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        UpArrow, DownArrow, LeftArrow, RightArrow,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        private static readonly bool[] buttons = new bool[3], lastButtons = new bool[3];

        public static Vector3 mousePosition { get; set; }

        /// <summary>The host holds or releases a key for the coming frames.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) keys.Add(key);
            else keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool held) => buttons[button] = held;

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !keys.Contains(key) && lastKeys.Contains(key);
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttons[button] && !lastButtons[button];
        public static bool GetMouseButtonUp(int button) => !buttons[button] && lastButtons[button];

        internal static void EndFrame()
        {
            lastKeys.Clear();
            lastKeys.UnionWith(keys);
            Array.Copy(buttons, lastButtons, buttons.Length);
        }

        internal static void Clear()
        {
            keys.Clear();
            Array.Clear(buttons, 0, buttons.Length);
            EndFrame();
        }
    }

    public enum SleepTimeout
    {
        NeverSleep = -1,
        SystemSetting = -2,
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static SleepTimeout sleepTimeout { get; set; }
    }

    /// <summary>
    /// An orthographic camera at z -10 where a world unit is a screen pixel and the screen's
    /// lower left corner is the world's origin. Camera.main is the scene's first one.
    /// </summary>
    public class Camera : Behaviour
    {
        public static Camera main => FindObjectOfType<Camera>();

        public Vector3 WorldToScreenPoint(Vector3 p) => new Vector3(p.x, p.y, p.z - transform.position.z);

        public Vector3 ScreenToWorldPoint(Vector3 p) => new Vector3(p.x, p.y, p.z + transform.position.z);
    }

    public enum RuntimePlatform
    {
        OSXEditor, OSXPlayer, WindowsPlayer, OSXWebPlayer, OSXDashboardPlayer, WindowsWebPlayer,
        WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, Unknown,
    }

    /// <summary>The application's settings, given by the host.</summary>
    public static class Application
    {
        public static bool isEditor { get; set; }
        public static string loadedLevelName { get; set; } = "Main";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string dataPath { get; set; } = "src/Assets";
        public static string persistentDataPath { get; set; } = "data";

        /// <summary>Receives what the game asks of the web page that plays it.</summary>
        public static Action<string, object[]> ExternalCallHandler { get; set; }

        public static void ExternalCall(string functionName, params object[] args)
        {
            if (ExternalCallHandler != null) ExternalCallHandler(functionName, args);
            else Debug.Log("ExternalCall with no page: " + functionName);
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
        public static void LogException(Exception e) => Console.WriteLine(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
    }
}
