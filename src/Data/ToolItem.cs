/*
 * Runtime tool item that tracks durability and a temporary sharpening bonus, and exposes the
 * equip, aim and stat data taken from its ToolData at construction. TakeDurability wears the tool
 * and also spends sharpening uses. When those run out, RemoveSharpening restores the base maximum
 * durability and the efficiency modifier. Sharpen raises both once per sharpened period and keeps
 * the originals in _maxDurability and _maxEfficiency so they can be restored. Events report wear,
 * repair and reaching zero durability, and OnSave and OnLoad persist the sharpening and durability
 * state under fixed keys.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.Core.Statistics.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using UnityEngine;
using Event = AK.Wwise.Event;

namespace ElleLia.VF.Construction.Data
{
    public class ToolItem : Item, IDurableItem, ISharpenableItem, IUpgradeableItem, IEquippableItem
    {
        public ItemUpgradesController UpgradesController { get; } = new ItemUpgradesController();
        public Item Item => this;

        #region VARIABLES

        public event Action<IDurableItem> OnDurabilityTaken;
        public event Action<IDurableItem> OnDurabilityRepaired;
        public event Action<IDurableItem> OnDestroy;

        /// <summary>
        /// The current maximum, which includes any sharpening bonus. OriginDurability keeps the
        /// base value from the data.
        /// </summary>
        public ushort MaxDurability { get; protected set; }
        public float Durability { get; protected set; }
        public bool IsSharpened { get; private set; }

        private readonly ushort _maxDurability;

        /// <summary>
        /// The efficiency modifier value from before sharpening, restored when sharpening ends.
        /// </summary>
        private float _maxEfficiency;
        /// <summary>
        /// Sharpening uses left. TakeDurability lowers this by the same amount as durability.
        /// </summary>
        private float _sharpenedUsesAmount;
        private float _maxSharpenedUsesAmount;

        #endregion

        #region PROPERTIES

        public ushort OriginDurability => _maxDurability;

        public DurabilityType DurabilityType { get; }
        
        /// <summary>
        /// Remaining sharpening as a percentage of the last Sharpen amount; for example, 15 of 60
        /// uses gives 25.
        /// </summary>
        public float SharpenedPercentage => _sharpenedUsesAmount / _maxSharpenedUsesAmount * 100;
        
        public bool CanAim { get; }

        public ToolData.Tier Tier { get; }
        public AimType AimType { get; }
        public ItemCategorySO ProjectileCategory { get; }

        public EquippableItemData EquippableData { get; }
        public StatModifiersReference[] StatModifiers { get; }

        public Event SurfaceHitEvent { get; }

        #endregion

        #region CONSTRUCTORS

        public ToolItem(UlongID p_id, Guid p_guid, ToolData p_data) : base(p_id, p_guid, p_data)
        {
            _maxDurability = p_data.MaxDurability;

            Tier = p_data.ToolTier;

            DurabilityType = p_data.DurabilityType;
            EquippableData = p_data.EquippableData;

            MaxDurability = _maxDurability;
            Durability = _maxDurability;

            CanAim = p_data.CanAim;
            AimType = p_data.AimType;
            ProjectileCategory = p_data.ProjectileItemCategory;
            SurfaceHitEvent = p_data.SurfaceHitEvent;

            StatModifiers = ItemsUtils.CopyStatModifiers(EquippableData.StatModifiers);
        }

        #endregion

        #region FUNCTIONS
        
        public void AddStatisticModifierValue(UintID p_statisticID, StatisticModifier p_modifier)
        {
            // Does nothing when no reference exists for that statistic.
            GetStatisticModifiersReference(p_statisticID)?.AddModifier(p_modifier);
        }
        
        public StatModifiersReference GetStatisticModifiersReference(UintID p_statisticID)
        {
            foreach (StatModifiersReference modifiersReference in StatModifiers)
            {
                if (modifiersReference.StatID.Equals(p_statisticID))
                {
                    return modifiersReference;
                }
            }

            return null;
        }

        public void Sharpen(int p_usesAmount, int p_maxDurabilityBonus, int p_efficiencyBonus)
        {
            // The use counters are reset on every call, so sharpening an already sharpened tool
            // refreshes its uses without stacking the bonuses.
            _sharpenedUsesAmount = p_usesAmount;
            _maxSharpenedUsesAmount = p_usesAmount;

            if (IsSharpened)
            {
                return;
            }
            
            IsSharpened = true;

            // Scales the base maximum rather than the current one and rounds up: base 100 with a
            // bonus of 20 gives ceil(100 × 1.2) = 120. Current durability is not raised.
            MaxDurability = (ushort)Mathf.CeilToInt(_maxDurability * ((100 + p_maxDurabilityBonus) / 100f));

            var efficiencyModifier = GetEfficiencyModifier();

            if (efficiencyModifier == null)
            {
                return;
            }
            
            // The original value is saved before it is boosted. For example, a value of 10 with a
            // bonus of 15 becomes ceil(11.5) = 12.
            _maxEfficiency = efficiencyModifier.Value;
            efficiencyModifier.Value =
                Mathf.CeilToInt(efficiencyModifier.Value * (100 + p_efficiencyBonus) / 100f);
        }
        
        protected void RemoveSharpening()
        {
            IsSharpened = false;

            // Current durability is not changed here.
            MaxDurability = _maxDurability;

            var efficiencyModifier = GetEfficiencyModifier();
            if (efficiencyModifier == null)
            {
                return;
            }
            
            efficiencyModifier.Value = _maxEfficiency;
        }

        private StatisticModifier GetEfficiencyModifier()
        {
            foreach (var statModifiersReference in StatModifiers)
            {
                // Only the first reference for the efficiency statistic is checked, and only its
                // first modifier is used. An empty modifier list yields null.
                if (statModifiersReference.StatID != ISharpenableItem.EfficiencyStatisticID)
                {
                    continue;
                }

                if (statModifiersReference.Modifiers.Length == 0)
                {
                    break;
                }

                return statModifiersReference.Modifiers[0];
            }

            return null;
        }

        #endregion

        #region METHODS

        public virtual void TakeDurability(float p_durability)
        {
            Durability -= p_durability;

            if (IsSharpened)
            {
                // Sharpening uses are spent one-for-one with durability, so the bonus ends after
                // that much wear.
                _sharpenedUsesAmount -= p_durability;

                if (_sharpenedUsesAmount <= 0)
                {
                    RemoveSharpening();
                }
            }

            // Wear is reported before destruction. OnDestroy fires on every call made while
            // durability is at or below zero.
            OnDurabilityTaken?.Invoke(this);

            if (Durability <= 0)
            {
                OnDestroy?.Invoke(this);
            }
        }

        public void RepairDurability(float p_durability)
        {
            // Clamped to the current maximum, which may include the sharpening bonus.
            Durability = Mathf.Min(Durability + p_durability, MaxDurability);

            OnDurabilityRepaired?.Invoke(this);
        }

        /// <summary>
        /// Floored to a whole percent: 45.7 of 120 is 38.08, reported as 38.
        /// </summary>
        public override float GetDurabilityPercentage() => Mathf.FloorToInt((Durability / MaxDurability) * 100);

        /// <summary>
        /// Both setters assign their value directly, with no clamping against each other and no
        /// events.
        /// </summary>
        public void SetMaxDurability(ushort p_maxDurability)
        {
            MaxDurability = p_maxDurability;
        }

        public void SetDurability(float p_durability)
        {
            Durability = p_durability;
        }

        #endregion

        /// <summary>
        /// Keys 0 to 6 must match OnLoad; changing a key breaks existing saves.
        /// </summary>
        protected override void OnSave(ISaveRegisterController p_register)
        {
            // Key 0 holds the pre-sharpening efficiency. Key 6 holds the current, possibly
            // boosted, value, or 0 when there is no efficiency modifier.
            p_register.SetValue(0u, _maxEfficiency, true);
            
            p_register.SetValue(1u, _sharpenedUsesAmount, true);
            p_register.SetValue(2u, _maxSharpenedUsesAmount, true);
            
            p_register.SetValue(3u, MaxDurability, true);
            p_register.SetValue(4u, Durability, true);
            p_register.SetValue(5u, IsSharpened, true);
            p_register.SetValue(6u, GetEfficiencyModifier()?.Value ?? 0f, true);
        }

        /// <summary>
        /// Restores state directly without reapplying bonuses: the saved max and, while sharpened,
        /// the saved efficiency modifier value already include them.
        /// </summary>
        protected override void OnLoad(ILoadRegisterController p_register)
        {
            _maxEfficiency = p_register.GetValue<float>(0u, true);
            
            _sharpenedUsesAmount = p_register.GetValue<float>(1u, true);
            _maxSharpenedUsesAmount = p_register.GetValue<float>(2u, true);
            
            MaxDurability = p_register.GetValue<ushort>(3u, true);
            Durability = p_register.GetValue<float>(4u, true);
            // IsSharpened must be read before the check below. When the tool is not sharpened, the
            // modifier keeps the value it had at construction.
            IsSharpened = p_register.GetValue<bool>(5u, true);

            var efficiencyModifier = GetEfficiencyModifier();
            if (IsSharpened && efficiencyModifier != null)
            {
                efficiencyModifier.Value = p_register.GetValue<float>(6u, true);
            }
        }

        /// <summary>
        /// These explicit interface members forward to the base item's ID, GUID and icon.
        /// </summary>
        UlongID IDurableItem.ID => ID;
        Guid IDurableItem.GUID => GUID;
        Sprite IEquippableItem.Icon => Icon;
    }
}
