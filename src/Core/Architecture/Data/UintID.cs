/*
 * Wraps numeric IDs in small serializable value types so that database elements are compared by
 * value. UintID converts implicitly from uint, so callers can pass a plain number where an ID is
 * expected. UlongID has no such conversion and must be constructed explicitly.
 */
using System;
using UnityEngine;

namespace ElleLia.Core.Architecture.Data
{
    /// <summary>
    /// Database element identifier.
    /// </summary>
    [Serializable]
    public struct UintID : IEquatable<UintID>
    {
        [SerializeField] private uint _value;

        public uint Value => _value;

        public UintID(uint p_value)
        {
            _value = p_value;
        }

        /// <summary>
        /// Lets a call such as GetElementByID(5) compile without writing new UintID(5).
        /// </summary>
        public static implicit operator UintID(uint p_value) => new UintID(p_value);

        public static bool operator ==(UintID p_a, UintID p_b) => p_a._value == p_b._value;
        public static bool operator !=(UintID p_a, UintID p_b) => p_a._value != p_b._value;

        public bool Equals(UintID p_other) => _value == p_other._value;
        public override bool Equals(object p_obj) => p_obj is UintID other && Equals(other);
        /// <summary>
        /// Hashing and equality both use only the wrapped number, so an ID works as a dictionary or
        /// set key.
        /// </summary>
        public override int GetHashCode() => _value.GetHashCode();
        public override string ToString() => _value.ToString();
    }

    /// <summary>
    /// Item identifier, widened from the scheme's database ID.
    /// </summary>
    [Serializable]
    public struct UlongID : IEquatable<UlongID>
    {
        [SerializeField] private ulong _value;

        public ulong Value => _value;

        public UlongID(ulong p_value)
        {
            _value = p_value;
        }

        public static bool operator ==(UlongID p_a, UlongID p_b) => p_a._value == p_b._value;
        public static bool operator !=(UlongID p_a, UlongID p_b) => p_a._value != p_b._value;

        public bool Equals(UlongID p_other) => _value == p_other._value;
        public override bool Equals(object p_obj) => p_obj is UlongID other && Equals(other);
        public override int GetHashCode() => _value.GetHashCode();
        public override string ToString() => _value.ToString();
    }
}
