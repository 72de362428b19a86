/*
 * Contracts for equippable items and for schemes that carry their equip data.
 */
using UnityEngine;

namespace ElleLia.VF.Items.Inventory.Equipment.Data
{
    public interface IEquippableItem
    {
        Sprite Icon { get; }
    }

    public interface IEquippableItemScheme
    {
        EquippableItemData EquippableData { get; }
    }
}
