// Stand-in for Unity's events (UnityEngine.Events): runtime listeners only, invoked in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        // Runtime listeners are not serialized, so a cloned component starts without them, as in Unity.
        [NonSerialized] private List<UnityAction> _listeners;

        public void AddListener(UnityAction call) => (_listeners ??= new List<UnityAction>()).Add(call);

        public void RemoveAllListeners() => _listeners?.Clear();

        public void Invoke()
        {
            if (_listeners == null)
            {
                return;
            }
            foreach (UnityAction listener in _listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] private List<UnityAction<T0>> _listeners;

        public void Invoke(T0 arg0)
        {
            if (_listeners == null)
            {
                return;
            }
            foreach (UnityAction<T0> listener in _listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
