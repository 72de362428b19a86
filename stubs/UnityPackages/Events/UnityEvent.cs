// Stand-in for Unity's events (UnityEngine.Events): runtime listeners only, invoked in the order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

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
}
