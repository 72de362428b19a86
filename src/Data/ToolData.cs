/*
 * Serialized settings for a tool item: tier, durability type and maximum, equippable data, aiming
 * setup, projectile category and a Wwise hit sound. Stat modifiers and prefabs come from the
 * equippable data rather than from fields of their own.
 */
using System;
using ElleLia.Core.Statistics.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using UnityEngine;
using UnityEngine.Analytics;
using Event = AK.Wwise.Event;

namespace ElleLia.VF.Construction.Data
{
    [Serializable]
    public class ToolData : ItemData, IPrefabItemData
    {
        #region PROPERTIES

        public Tier ToolTier => _toolTier;

        public DurabilityType DurabilityType => _durabilityType;

        public ushort MaxDurability => _maxDurability;

        public StatModifiersReference[] StatModifiers => _equippableData.StatModifiers;

        public EquippableItemData EquippableData => _equippableData;

        public bool CanAim => _canAim;

        /// <summary>
        /// ShowProjectile takes this into account only when CanAim is true.
        /// </summary>
        public AimType AimType => _aimType;

        public ItemCategorySO ProjectileItemCategory => _projectileItemCategory;

        public Event SurfaceHitEvent => _surfaceHitEvent;

        /// <summary>
        /// A stackable tool never counts as durable, whatever its durability type.
        /// </summary>
        public bool IsDurable => !CanBeStacked && _durabilityType != DurabilityType.None;

        private bool ShowProjectile => _canAim && _aimType == AimType.Shoot;

        #endregion

        #region FIELDS

        [SerializeField]
        private Tier _toolTier;

        [Space]
        [SerializeField]
        private DurabilityType _durabilityType = DurabilityType.Full;

        /// <summary>
        /// Min(0) keeps the inspector value non-negative, and the ushort type caps it at 65535.
        /// </summary>
        [Min(0)]
        [SerializeField]
        private ushort _maxDurability = 100;

        [SerializeField]
        private EquippableItemData _equippableData;

        [SerializeField]
        private bool _canAim;

        [SerializeField]
        private AimType _aimType;
        
        [SerializeField]
        private ItemCategorySO _projectileItemCategory;

        [SerializeField]
        private Event _surfaceHitEvent;

        #endregion

        #region FUNCTIONS

        public GameObject GetPrefab(Gender p_gender, bool p_forPlayer)
        {
            return _equippableData.GetPrefab(p_gender, p_forPlayer);
        }

        #endregion

        #region ENUMS

        /// <summary>
        /// Values rise from STONE at 0 to STEEL at 4.
        /// </summary>
        public enum Tier
        {
            STONE = 0,
            COPPER = 1,
            BRONZE = 2,
            IRON = 3,
            STEEL = 4,
        }

        #endregion
    }
}
