// Stand-in for the Wwise Unity integration (AK.Wwise): posting an event or setting a switch prints a line to standard output.
using System;
using UnityEngine;

namespace AK.Wwise
{
    [Serializable]
    public abstract class BaseType
    {
        [SerializeField] private string _name;

        protected BaseType()
        {
        }

        protected BaseType(string name) => _name = name;

        public string Name => _name;

        public bool IsValid() => !string.IsNullOrEmpty(_name);

        protected static string NameOf(GameObject gameObject) => gameObject != null ? gameObject.name : "null";
    }

    [Serializable]
    public class Event : BaseType
    {
        private static uint _lastPlayingId;

        public Event()
        {
        }

        public Event(string name) : base(name)
        {
        }

        /// <summary>Prints "[Wwise] Post NAME on OBJECT" and returns a new playing id; an event with no name posts nothing and returns 0.</summary>
        public uint Post(GameObject gameObject)
        {
            if (!IsValid())
            {
                return 0;
            }
            Console.Out.WriteLine($"[Wwise] Post {Name} on {NameOf(gameObject)}");
            return ++_lastPlayingId;
        }
    }

    [Serializable]
    public class Switch : BaseType
    {
        public Switch(string name) : base(name)
        {
        }

        /// <summary>Prints "[Wwise] Switch NAME on OBJECT"; a switch with no name does nothing.</summary>
        public void SetValue(GameObject gameObject)
        {
            if (IsValid())
            {
                Console.Out.WriteLine($"[Wwise] Switch {Name} on {NameOf(gameObject)}");
            }
        }
    }
}
