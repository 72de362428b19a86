using ElleLia.VF.Items.Data;

namespace ElleLia.VF.Items.Inventory.Equipment.Data
{
    /// <summary>
    /// One equipment slot and the inventory stack equipped in it, or null.
    /// </summary>
    public class EquipmentSlot
    {
        public EquipmentSlot(EquipmentSlotDefinitionSO p_definition)
        {
            Definition = p_definition;
        }

        public EquipmentSlotDefinitionSO Definition { get; }
        public ItemStack ItemStack { get; internal set; }
    }
}
