// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, its messages (sent by reflection) and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken;
        internal bool _live;
        internal bool _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine is null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (_destroyed || !_gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return EngineLoop.StartCoroutine(this, routine);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _routine;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;
        internal Wait _wait;
        internal int _resumeFrame;
        internal Coroutine _waitFor;

        internal enum Wait
        {
            NextFrame,
            EndOfFrame,
            Coroutine
        }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _routine = routine;
            _stack.Push(routine);
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Awake / OnEnable / OnDisable bookkeeping shared by AddComponent, SetActive, SetParent, Instantiate and Destroy.
    internal static class Lifecycle
    {
        internal static void Attached(Component component)
        {
            EngineLoop.Register(component);
            if (component is MonoBehaviour mb && component._gameObject.activeInHierarchy)
            {
                Wake(mb);
                if (mb.enabled && !mb._live && !mb._destroyed && mb._gameObject.activeInHierarchy)
                {
                    Enable(mb);
                }
            }
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb._destroyed)
                {
                    if (!mb._awoken)
                    {
                        Wake(mb);
                    }
                    if (!go.activeInHierarchy)
                    {
                        return;
                    }
                    if (mb.enabled && !mb._live && !mb._destroyed)
                    {
                        Enable(mb);
                    }
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                Activate(child._gameObject);
            }
        }

        // Called once the object is already inactive in the hierarchy.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go._components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb._live)
                    {
                        Disable(mb);
                    }
                    EngineLoop.StopCoroutines(mb, null, null);
                }
            }
            foreach (Transform child in go._transform._children.ToArray())
            {
                if (child._gameObject._activeSelf)
                {
                    Deactivate(child._gameObject);
                }
            }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            mb._awoken = true;
            Messages.Send(mb, Messages.Kind.Awake);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            mb._live = true;
            Messages.Send(mb, Messages.Kind.OnEnable);
        }

        internal static void Disable(MonoBehaviour mb)
        {
            mb._live = false;
            Messages.Send(mb, Messages.Kind.OnDisable);
        }
    }

    // Finds the message methods once per type, public or private, declared anywhere below the stand-in base classes.
    internal static class Messages
    {
        internal enum Kind
        {
            Awake,
            OnEnable,
            Start,
            FixedUpdate,
            Update,
            LateUpdate,
            OnDisable,
            OnDestroy,
            OnTriggerEnter,
            OnTriggerStay,
            OnTriggerExit
        }

        private static readonly string[] _names = Enum.GetNames(typeof(Kind));
        private static readonly Dictionary<Type, MethodInfo[]> _cache = new Dictionary<Type, MethodInfo[]>();

        internal static bool Has(Object target, Kind kind) => Methods(target.GetType())[(int)kind] is not null;

        internal static void Send(Object target, Kind kind, object argument = null)
        {
            MethodInfo method = Methods(target.GetType())[(int)kind];
            if (method is null)
            {
                return;
            }
            try
            {
                object result = method.Invoke(target, argument is null ? null : new[] { argument });
                // Any message method that returns an IEnumerator is started as a coroutine here.
                // Unity does this for Start and for event messages such as OnTriggerEnter, but it
                // reports an error for Awake, Update, FixedUpdate or LateUpdate written as
                // coroutines.
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    mb.StartCoroutine(routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        private static MethodInfo[] Methods(Type type)
        {
            lock (_cache)
            {
                if (_cache.TryGetValue(type, out MethodInfo[] found))
                {
                    return found;
                }
                found = new MethodInfo[_names.Length];
                for (int i = 0; i < _names.Length; i++)
                {
                    int parameters = i >= (int)Kind.OnTriggerEnter ? 1 : 0;
                    for (Type t = type; t is not null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    {
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            if (m.Name == _names[i] && m.GetParameters().Length == parameters && !m.ContainsGenericParameters &&
                                (parameters == 0 || m.GetParameters()[0].ParameterType.IsAssignableFrom(typeof(Collider))))
                            {
                                found[i] = m;
                                break;
                            }
                        }
                        if (found[i] is not null)
                        {
                            break;
                        }
                    }
                }
                _cache[type] = found;
                return found;
            }
        }
    }
}
