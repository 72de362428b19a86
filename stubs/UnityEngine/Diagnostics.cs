// Stand-in for the Unity engine (UnityEngine): Debug, Gizmos, Cursor and Animator.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        public static void LogError(object message) => Write("Error: ", message);
        public static void LogException(Exception exception) => Write("Error: ", exception);

        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest = true)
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
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    // Nothing is animated: the game's animator manager times its clips itself.
    public sealed class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer, float normalizedTime)
        {
        }
    }
}
