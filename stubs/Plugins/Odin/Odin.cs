// Stand-in for Odin Inspector (Sirenix): the serialized asset base class and the ForEach helper; no inspector.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public class SerializedScriptableObject : ScriptableObject
    {
    }
}

namespace Sirenix.Utilities
{
    public static class LinqExtensions
    {
        /// <summary>Calls the action on each element, in order, and returns the source.</summary>
        public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source)
            {
                action(item);
            }
            return source;
        }
    }
}
