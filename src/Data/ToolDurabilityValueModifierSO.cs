/*
 * Scales an item's value by its tool's maximum durability, along an upward curve set by a
 * configurable power. Items and schemes that are not tools get a neutral 1. Two test fields feed a
 * private, rounded preview of the result.
 */
using ElleLia.VF.Items.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(menuName = "Definitions/Items/Value Calculation Modifiers/Tool Durability Modifier")]
    public class ToolDurabilityValueModifierSO : ItemValueModifierSO
    {
        [Range(0, 5)]
        [SerializeField]
        private float _power = 1.5f;

        [Range(0, 5)]
        [SerializeField]
        private float _valuePerDurability = 0.25f;

        [Space]
        [Min(0)]
        [SerializeField]
        private float _testDurability;

        [Min(0)]
        [SerializeField]
        private float _testItemValue;

        private float RoundedModifiedTestValue => GetModifiedValue(_testDurability, _testItemValue);

        public override float GetModifier(Item p_item) => p_item is ToolItem tool ? GetModifier(tool.MaxDurability) : 1f;

        public override float GetModifier(ItemSchemeSO p_scheme) =>
            p_scheme.Data is ToolData toolData ? GetModifier(toolData.MaxDurability) : 1f;

        public float GetModifier(float p_durability)
        {
            // With the defaults and durability 100: (100 × 0.25)^1.5 = 125, so the modifier is
            // (100 + 125) / 100 = 2.25.
            float durabilityValue = Mathf.Pow(p_durability * _valuePerDurability, _power);
            return (p_durability + durabilityValue) / p_durability;
        }

        private float GetModifiedValue(float p_durability, float p_itemValue)
        {
            // For example, a test item worth 40 at durability 100 gives round(40 × 2.25) = 90.
            return Mathf.Round(p_itemValue * GetModifier(p_durability));
        }

        public override bool IsValid => true;
    }
}
