// Stand-in for the Unity engine (UnityEngine): the object model, nothing is rendered.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextInstanceId;

        private readonly int _instanceId = ++_nextInstanceId;
        internal string _name;
        internal bool _destroyed;

        public string name
        {
            // Unity throws MissingReferenceException when name is read on a destroyed object, but
            // this stub still returns the stored name.
            get => this is Component c && c._gameObject is not null ? c._gameObject._name : _name ?? "";
            set
            {
                if (this is Component c && c._gameObject is not null)
                {
                    c._gameObject._name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        public int GetInstanceID() => _instanceId;

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (obj is not null && !obj._destroyed)
            {
                EngineLoop.ScheduleDestroy(obj, Time.time + MathF.Max(0f, t));
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj is not null && !obj._destroyed)
            {
                EngineLoop.DestroyNow(obj);
            }
        }

        /// <summary>
        /// Unity also warns and does nothing when the target is not a root GameObject or a
        /// component on one; no such check is made here.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            // There is only one scene, so nothing is unloaded.
        }

        public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Cloner.Instantiate(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            Cloner.Instantiate(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)Instantiate((Object)original, position, rotation, parent);

        public static T FindObjectOfType<T>() where T : Object => FindObjectOfType<T>(false);
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            T[] all = FindObjectsOfType<T>(includeInactive);
            return all.Length > 0 ? all[0] : null;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in EngineLoop.LiveObjects(includeInactive))
            {
                if (o is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        internal static bool IsAlive(Object o) => o is not null && !o._destroyed;

        private static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = !IsAlive(a);
            bool bNull = !IsAlive(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b) => CompareBaseObjects(a, b);
        public static bool operator !=(Object a, Object b) => !CompareBaseObjects(a, b);
        public static implicit operator bool(Object exists) => IsAlive(exists);

        public override bool Equals(object other)
        {
            if (other is null)
            {
                return !IsAlive(this);
            }
            return other is Object o && CompareBaseObjects(this, o);
        }

        public override int GetHashCode() => _instanceId;
        public override string ToString() => $"{name} ({GetType().FullName})";
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.Wake();
            return so;
        }

        internal void Wake()
        {
            Messages.Send(this, Messages.Kind.Awake);
            Messages.Send(this, Messages.Kind.OnEnable);
        }
    }
}
