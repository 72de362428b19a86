/*
 * Empty asset type whose instances name the player's equipment slots.
 */
using UnityEngine;

namespace ElleLia.VF.Items.Inventory.Equipment.Data
{
    [CreateAssetMenu(menuName = "Definitions/Items/Equipment Slot")]
    public class EquipmentSlotDefinitionSO : ScriptableObject
    {
    }
}
