/*
 * Keeps the player's equipment slots and moves inventory stacks in and out of the hand, raising
 * events around each change. Equip always unequips first, so when the hand was full, listeners see
 * OnBeforeUnequipped and OnUnequipped before OnEquipped.
 */
using System;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Items.Inventory.Logic;

namespace ElleLia.VF.Items.Inventory.Equipment.Logic
{
    /// <summary>
    /// The player's equipment slots; the first configured slot is the hand.
    /// </summary>
    public class EquipmentPlayerManager : LogicManager<IObjectContainer>, IEquipmentPlayerManager
    {
        private readonly EquipmentSlot[] _slots;

        public EquipmentPlayerManager(IObjectContainer p_container, EquipmentSlotDefinitionSO[] p_slots) : base(p_container)
        {
            // One runtime slot per definition, kept in the configured order so index 0 stays the
            // hand.
            _slots = p_slots.Select(x => new EquipmentSlot(x)).ToArray();
        }

        public event Action<EquipmentSlot> OnEquipped;
        public event Action<EquipmentSlot> OnBeforeUnequipped;
        public event Action<EquipmentSlot, Item> OnUnequipped;

        public IInventoryObjectManager Inventory => Container.GetElement<IInventoryObjectManager>();

        /// <summary>
        /// Throws when no slots are configured.
        /// </summary>
        private EquipmentSlot Hand => _slots[0];

        public T GetItemInHand<T>() where T : Item => Hand.ItemStack?.Item as T;

        public void Equip(ItemStack p_stack)
        {
            Unequip();
            Hand.ItemStack = p_stack;
            OnEquipped?.Invoke(Hand);
        }

        public void Unequip()
        {
            if (Hand.ItemStack == null)
            {
                return;
            }

            // Raised before the slot is cleared so handlers can still read the stack; the item is
            // saved first so it can be passed to OnUnequipped.
            OnBeforeUnequipped?.Invoke(Hand);
            Item item = Hand.ItemStack.Item;
            Hand.ItemStack = null;
            OnUnequipped?.Invoke(Hand, item);
        }
    }
}
