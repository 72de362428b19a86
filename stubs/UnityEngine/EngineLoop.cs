// Stand-in for the Unity engine (UnityEngine): the frame loop, object registry, destruction and Time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    // stand-in only: the host drives the engine with RunFrame and clears it with Reset.
    public static class EngineLoop
    {
        private static readonly List<GameObject> _gameObjects = new List<GameObject>();
        private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly List<(Object target, double time)> _pendingDestroys = new List<(Object, double)>();
        private const int MaxFixedStepsPerFrame = 10;
        internal const float FrameSeconds = 0.02f;

        // stand-in only: runs one frame of 0.02 s (scaled by Time.timeScale).
        public static void RunFrame()
        {
            Time._frameCount++;
            // Time moves on by a fixed 0.02 s times timeScale each frame, unlike Unity, which
            // takes each frame's length from the real clock.
            Time._time += FrameSeconds * Time.timeScale;
            RunPendingStarts();
            // Catch-up is capped at 10 fixed steps per frame, unlike Unity, which bounds it
            // through Time.maximumDeltaTime.
            for (int step = 0; step < MaxFixedStepsPerFrame && Time._fixedTime + Time.fixedDeltaTime <= Time._time + 1e-6; step++)
            {
                Time._fixedTime += Time.fixedDeltaTime;
                Time._inFixedStep = true;
                try
                {
                    ForEachLive(Messages.Kind.FixedUpdate, true);
                    Physics.SimulateTriggers();
                }
                finally
                {
                    Time._inFixedStep = false;
                }
            }
            RunPendingStarts();
            ForEachLive(Messages.Kind.Update, true);
            ResumeCoroutines(Coroutine.Wait.NextFrame);
            ForEachLive(Messages.Kind.LateUpdate, false);
            ResumeCoroutines(Coroutine.Wait.EndOfFrame);
            RunPendingDestroys();
        }

        // stand-in only: destroys every GameObject and clears the loop, the time and the physics state.
        public static void Reset()
        {
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (!go._destroyed && go._transform._parent is null)
                {
                    DestroyNow(go);
                }
            }
            foreach (GameObject go in _gameObjects)
            {
                go._destroyed = true;
                go._components.ForEach(c => c._destroyed = true);
            }
            _gameObjects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            _pendingDestroys.Clear();
            Physics.ResetState();
            Time.ResetState();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        internal static void Register(GameObject go) => _gameObjects.Add(go);

        internal static void Register(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                _behaviours.Add(mb);
            }
        }

        // Live GameObjects and their components, in creation order.
        internal static IEnumerable<Object> LiveObjects(bool includeInactive)
        {
            foreach (GameObject go in _gameObjects.ToArray())
            {
                if (go._destroyed || (!includeInactive && !go.activeInHierarchy))
                {
                    continue;
                }
                yield return go;
                foreach (Component c in go._components.ToArray())
                {
                    yield return c;
                }
            }
        }

        internal static void ScheduleDestroy(Object target, double time) => _pendingDestroys.Add((target, time));

        internal static void DestroyNow(Object target)
        {
            if (target._destroyed)
            {
                return;
            }
            switch (target)
            {
                case GameObject go:
                    Lifecycle.Deactivate(go);
                    // OnDestroy still sees the object under its parent, as in Unity.
                    DestroyTree(go);
                    go._transform._parent?._children.Remove(go._transform);
                    go._transform._parent = null;
                    break;
                case Transform t:
                    Debug.LogError($"Can't destroy Transform component of '{t.name}'. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    c._gameObject._components.Remove(c);
                    break;
                default:
                    Messages.Send(target, Messages.Kind.OnDisable);
                    Messages.Send(target, Messages.Kind.OnDestroy);
                    target._destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go._transform._children.ToArray())
            {
                DestroyTree(child._gameObject);
            }
            foreach (Component c in go._components.ToArray())
            {
                DestroyComponent(c);
            }
            go._destroyed = true;
            _gameObjects.Remove(go);
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb._live)
                {
                    Lifecycle.Disable(mb);
                }
                StopCoroutines(mb, null, null);
                if (mb._awoken)
                {
                    Messages.Send(mb, Messages.Kind.OnDestroy);
                }
                _behaviours.Remove(mb);
            }
            c._destroyed = true;
        }

        private static void RunPendingDestroys()
        {
            List<(Object target, double time)> due = _pendingDestroys.FindAll(p => p.time <= Time._time + 1e-6);
            _pendingDestroys.RemoveAll(p => p.time <= Time._time + 1e-6);
            foreach ((Object target, double _) in due)
            {
                if (!target._destroyed)
                {
                    DestroyNow(target);
                }
            }
        }

        private static void RunPendingStarts()
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (!mb._started && mb._live && !mb._destroyed)
                {
                    Start(mb);
                }
            }
        }

        private static void Start(MonoBehaviour mb)
        {
            mb._started = true;
            Messages.Send(mb, Messages.Kind.Start);
        }

        private static void ForEachLive(Messages.Kind kind, bool startFirst)
        {
            foreach (MonoBehaviour mb in _behaviours.ToArray())
            {
                if (!mb._live || mb._destroyed || !Messages.Has(mb, kind))
                {
                    continue;
                }
                if (!mb._started)
                {
                    if (!startFirst)
                    {
                        continue;
                    }
                    Start(mb);
                    if (!mb._live || mb._destroyed)
                    {
                        continue;
                    }
                }
                Messages.Send(mb, kind);
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            _coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine coroutine, IEnumerator routine)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (ReferenceEquals(c._owner, owner) && (coroutine is null || ReferenceEquals(c, coroutine)) &&
                    (routine is null || ReferenceEquals(c._routine, routine)))
                {
                    c._done = true;
                    _coroutines.Remove(c);
                }
            }
        }

        private static void ResumeCoroutines(Coroutine.Wait phase)
        {
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c._done)
                {
                    continue;
                }
                bool due = c._wait switch
                {
                    Coroutine.Wait.NextFrame => phase == Coroutine.Wait.NextFrame && Time._frameCount >= c._resumeFrame,
                    Coroutine.Wait.Coroutine => phase == Coroutine.Wait.NextFrame && c._waitFor._done,
                    _ => c._wait == phase
                };
                if (due)
                {
                    Step(c);
                }
            }
        }

        // Runs the coroutine up to its next yield and records what it waits for.
        private static void Step(Coroutine c)
        {
            while (!c._done)
            {
                if (c._stack.Count == 0)
                {
                    Finish(c);
                    return;
                }
                IEnumerator top = c._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(c);
                    return;
                }
                if (c._done)
                {
                    return;
                }
                if (!moved)
                {
                    c._stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        c._stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other._done)
                        {
                            continue;
                        }
                        c._wait = Coroutine.Wait.Coroutine;
                        c._waitFor = other;
                        return;
                    case WaitForEndOfFrame:
                        c._wait = Coroutine.Wait.EndOfFrame;
                        return;
                    default:
                        c._wait = Coroutine.Wait.NextFrame;
                        c._resumeFrame = Time._frameCount + 1;
                        return;
                }
            }
        }

        private static void Finish(Coroutine c)
        {
            c._done = true;
            _coroutines.Remove(c);
        }
    }

    public static class Time
    {
        internal static double _time;
        internal static double _fixedTime;
        internal static int _frameCount;
        internal static bool _inFixedStep;
        private static float _fixedDeltaTime = 0.02f;

        public static float time => (float)(_inFixedStep ? _fixedTime : _time);
        public static float deltaTime => _inFixedStep ? fixedDeltaTime : _frameCount == 0 ? 0f : EngineLoop.FrameSeconds * timeScale;
        public static float timeScale { get; set; } = 1f;

        /// <summary>
        /// Read-only in this stub, unlike Unity, where fixedDeltaTime can be set to change the
        /// fixed step.
        /// </summary>
        public static float fixedDeltaTime
        {
            get => _fixedDeltaTime;
        }

        internal static void ResetState()
        {
            _time = 0d;
            _fixedTime = 0d;
            _frameCount = 0;
            _inFixedStep = false;
            _fixedDeltaTime = 0.02f;
            timeScale = 1f;
        }
    }
}
