// Stand-in for the Unity engine (UnityEngine): Debug, Gizmos, Application, Cursor, Screen and Animator.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void Log(object message, Object context) => Write("", message);
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogError(object message, Object context) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Error: ", exception);
        public static void LogException(Exception exception, Object context) => Write("Error: ", exception);

        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0f, bool depthTest = true)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f, bool depthTest = true)
        {
        }

        // One line per message: line breaks inside the message are flattened.
        private static void Write(string prefix, object message)
        {
            string text = (message?.ToString() ?? "Null").Replace("\r", "").Replace('\n', ' ');
            lock (Console.Out)
            {
                Console.Out.WriteLine(prefix + text);
            }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public static class Application
    {
        private static string _persistentDataPath;

        public static bool isPlaying => true;
        public static bool isEditor => false;

        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath is null)
                {
                    _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
                    Directory.CreateDirectory(_persistentDataPath);
                }
                return _persistentDataPath;
            }
        }
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        internal string _name;
        internal float _normalizedTime;

        public float normalizedTime => _normalizedTime;
        public bool IsName(string name) => _name == name;
    }

    // Keeps its parameters and the last state it was asked to play; nothing is animated.
    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private AnimatorStateInfo _state;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void SetFloat(string name, float value) => _parameters[name] = value;
        public float GetFloat(string name) => _parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
        public void SetBool(string name, bool value) => _parameters[name] = value;
        public bool GetBool(string name) => _parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetTrigger(string name) => _parameters[name] = true;
        public void ResetTrigger(string name) => _parameters.Remove(name);

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) =>
            _state = new AnimatorStateInfo { _name = stateName, _normalizedTime = normalizedTime };
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) =>
            Play(stateName, layer, normalizedTimeOffset);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _state;
    }
}
