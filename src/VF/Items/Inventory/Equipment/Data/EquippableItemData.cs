using System;
using ElleLia.Core.Statistics.Data;
using UnityEngine;
using UnityEngine.Analytics;

namespace ElleLia.VF.Items.Inventory.Equipment.Data
{
    /// <summary>
    /// What an equippable item shows in hand and the statistics it modifies.
    /// </summary>
    [Serializable]
    public class EquippableItemData
    {
        [SerializeField]
        private GameObject _prefab;

        [SerializeField]
        private StatModifiersReference[] _statModifiers = Array.Empty<StatModifiersReference>();

        public StatModifiersReference[] StatModifiers => _statModifiers;

        public GameObject GetPrefab(Gender p_gender, bool p_forPlayer) => _prefab;
    }
}
