/*
 * Pairs one statistic id with the modifiers applied to it, serialized by Unity, and lets modifiers
 * be appended one at a time.
 */
using System;
using ElleLia.Core.Architecture.Data;
using UnityEngine;

namespace ElleLia.Core.Statistics.Data
{
    /// <summary>
    /// The modifiers an item gives to one statistic.
    /// </summary>
    [Serializable]
    public class StatModifiersReference
    {
        [SerializeField]
        private UintID _statID;

        [SerializeField]
        private StatisticModifier[] _modifiers = Array.Empty<StatisticModifier>();

        public StatModifiersReference(UintID p_statID, StatisticModifier[] p_modifiers)
        {
            _statID = p_statID;
            _modifiers = p_modifiers;
        }

        public UintID StatID => _statID;
        public StatisticModifier[] Modifiers => _modifiers;

        public void AddModifier(StatisticModifier p_modifier)
        {
            // Array.Resize allocates a new array one longer and copies the old items, so each add
            // costs the current length. Modifiers returns the new array afterwards.
            Array.Resize(ref _modifiers, _modifiers.Length + 1);
            _modifiers[^1] = p_modifier;
        }
    }
}
