using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Items.Data;

namespace ElleLia.VF.Items.Inventory.Logic
{
    public interface IInventoryObjectManager : ILogicManager<IObjectContainer>
    {
        /// <summary>
        /// Stacks by item ID, then by the GUID of the stack's item.
        /// </summary>
        IReadOnlyDictionary<UlongID, Dictionary<Guid, ItemStack>> ItemStacksLookup { get; }

        void Add(ItemStack p_stack);
        void Add(Item p_item, int p_amount);
        void Add(ItemSchemeSO p_scheme, string p_source, int p_amount);

        /// <summary>
        /// Removes all or nothing; locked amounts cannot be removed.
        /// </summary>
        bool Remove(ItemReference[] p_items);
        bool Remove(Item p_item, int p_amount);

        bool HasItems(ItemReference[] p_items);

        ItemStack GetStack(UlongID p_itemID);
        ItemStack GetStack(ItemReference p_item);

        /// <summary>
        /// Reserves an amount until it is unlocked; fails when not enough unlocked items are held.
        /// </summary>
        bool LockItem(UlongID p_itemID, int p_amount);
        bool UnlockItem(UlongID p_itemID, int p_amount);
    }
}
