using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Items.Inventory.Logic;

namespace ElleLia.VF.Items.Inventory.Equipment.Logic
{
    public interface IEquipmentObjectManager : ILogicManager<IObjectContainer>
    {
        /// <summary>
        /// The inventory of the same object, whose stacks the slots hold.
        /// </summary>
        IInventoryObjectManager Inventory { get; }

        /// <summary>
        /// The item in the hand slot if it is a T, else null.
        /// </summary>
        T GetItemInHand<T>() where T : Item;
    }

    public interface IEquipmentPlayerManager : IEquipmentObjectManager
    {
        event Action<EquipmentSlot> OnEquipped;
        /// <summary>
        /// Raised while the slot still holds the stack that leaves.
        /// </summary>
        event Action<EquipmentSlot> OnBeforeUnequipped;
        event Action<EquipmentSlot, Item> OnUnequipped;

        /// <summary>
        /// Puts an inventory stack in the hand slot, as a hotbar does; what was there is unequipped
        /// first.
        /// </summary>
        void Equip(ItemStack p_stack);

        /// <summary>
        /// Empties the hand slot; nothing happens when it is empty.
        /// </summary>
        void Unequip();
    }
}
