using UnityEngine;

namespace ElleLia.VF.Items.Data
{
    /// <summary>
    /// Multiplier applied to an item's value.
    /// </summary>
    public abstract class ItemValueModifierSO : ScriptableObject
    {
        public abstract bool IsValid { get; }

        public abstract float GetModifier(Item p_item);
        public abstract float GetModifier(ItemSchemeSO p_scheme);
    }
}
