/*
 * Holds an object's items as stacks grouped by scheme ID and then by item GUID, with a separate
 * count of locked amounts per ID. Adding merges stackable items into the first stack of their ID
 * and gives other items a stack keyed by their own GUID. Removal and locking first check the free
 * amount, which is the summed stacks minus the locked count. Saving writes one runtime register
 * per stack, and loading clears the stacks and rebuilds each one through ItemStack.CreateAndLoad
 * and Add.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Logic;
using ElleLia.VF.Save.Logic;

namespace ElleLia.VF.Items.Inventory.Logic
{
    /// <summary>
    /// Items held by an object. Stackable items share one stack per ID; others get a stack each.
    /// </summary>
    public class InventoryObjectManager : LogicManager<IObjectContainer>, IInventoryObjectManager, ISavableObjectManager
    {
        /// <summary>
        /// Key under which Save creates one runtime register per stack.
        /// </summary>
        private const string STACK_REGISTER = "451e793c-5952-4aeb-a1de-0c97e9f911ef";

        private readonly Dictionary<UlongID, Dictionary<Guid, ItemStack>> _stacks = new Dictionary<UlongID, Dictionary<Guid, ItemStack>>();
        /// <summary>
        /// Locked amount per item ID; an entry stays at zero after a full unlock.
        /// </summary>
        private readonly Dictionary<UlongID, int> _locked = new Dictionary<UlongID, int>();

        public InventoryObjectManager(IObjectContainer p_container, ItemReference[] p_startingItems) : base(p_container)
        {
            foreach (ItemReference item in p_startingItems)
            {
                Add(item.ItemScheme, "", item.GetAmount());
            }
        }

        public IReadOnlyDictionary<UlongID, Dictionary<Guid, ItemStack>> ItemStacksLookup => _stacks;
        public string SaveRegisterID => "8a1d3c52-6f0e-4b7a-9c21-3e5f7d9b0a14";
        public bool CanSaveObject => true;
        private ItemsDatabaseSO Database => Container.Scene.Project.Databases.GetElement<ItemsDatabaseSO>(true);

        /// <summary>
        /// Only the stack's item and amount are used and the ItemStack object is not kept, so for a
        /// stackable item the amount merges into any existing stack.
        /// </summary>
        public void Add(ItemStack p_stack) => Add(p_stack.Item, p_stack.Amount);

        public void Add(ItemSchemeSO p_scheme, string p_source, int p_amount) =>
            Add(p_scheme.CreateEntityInstance(Container.Scene), p_amount);

        public void Add(Item p_item, int p_amount)
        {
            if (!_stacks.TryGetValue(p_item.ID, out Dictionary<Guid, ItemStack> stacks))
            {
                // The first item of a new ID gets an empty inner dictionary.
                _stacks[p_item.ID] = stacks = new Dictionary<Guid, ItemStack>();
            }

            // Example: adding 3 and then 2 of a stackable scheme gives one stack of 5, keyed by
            // the first item's GUID. A non-stackable item is found only by its own GUID, so
            // re-adding the same instance raises its amount, while a new instance opens a new
            // stack.
            ItemStack stack = p_item.Data.CanBeStacked ? stacks.Values.FirstOrDefault() : stacks.GetValueOrDefault(p_item.GUID);
            if (stack == null)
            {
                // New stacks start at 0 so that the following addition serves both the new and the
                // existing case.
                stacks[p_item.GUID] = stack = new ItemStack(Container.Scene, p_item, 0);
            }
            stack.Amount += p_amount;
        }

        public bool Remove(ItemReference[] p_items)
        {
            // Every reference is checked before any is taken, so nothing is removed when one falls
            // short.
            if (!HasItems(p_items))
            {
                return false;
            }

            foreach (ItemReference item in p_items)
            {
                Take(ToID(item), item.GetAmount());
            }
            return true;
        }

        public bool Remove(Item p_item, int p_amount)
        {
            // Counts the free amount of the whole ID, not just this instance's stack, and Take
            // then draws from the stacks in order.
            if (GetFreeAmount(p_item.ID) < p_amount)
            {
                return false;
            }

            Take(p_item.ID, p_amount);
            return true;
        }

        /// <summary>
        /// An empty array passes, since All is true when there are no elements.
        /// </summary>
        public bool HasItems(ItemReference[] p_items) => p_items.All(x => GetFreeAmount(ToID(x)) >= x.GetAmount());

        /// <summary>
        /// For a stackable scheme this is its single stack; for others it is the first in
        /// dictionary order.
        /// </summary>
        public ItemStack GetStack(UlongID p_itemID) =>
            _stacks.TryGetValue(p_itemID, out Dictionary<Guid, ItemStack> stacks) ? stacks.Values.FirstOrDefault() : null;

        public ItemStack GetStack(ItemReference p_item) => GetStack(ToID(p_item));

        public bool LockItem(UlongID p_itemID, int p_amount)
        {
            if (GetFreeAmount(p_itemID) < p_amount)
            {
                return false;
            }

            // Example: 5 held with 2 locked leaves 3 free, so locking 4 more fails while locking 3
            // succeeds.
            _locked[p_itemID] = _locked.GetValueOrDefault(p_itemID) + p_amount;
            return true;
        }

        public bool UnlockItem(UlongID p_itemID, int p_amount)
        {
            // Fails and changes nothing when asked for more than is locked.
            if (_locked.GetValueOrDefault(p_itemID) < p_amount)
            {
                return false;
            }

            _locked[p_itemID] -= p_amount;
            return true;
        }

        /// <summary>
        /// One runtime register per stack; loading replaces the held stacks with the saved ones.
        /// </summary>
        public void Save(ISaveRegisterController p_register)
        {
            // Clears the runtime registers of an earlier save so stacks since removed are not
            // written again.
            p_register.RemoveAllRuntimeElements();
            foreach (ItemStack stack in _stacks.Values.SelectMany(x => x.Values))
            {
                // Each iteration captures its own stack, which is written when that register's
                // save callback runs.
                p_register.SubscribeRuntimeRegisterSaveCallback(p_register.CreateRuntimeRegister(STACK_REGISTER), x => stack.Save(x, Database));
            }
        }

        /// <summary>
        /// The hand is emptied first: its stack is not among the loaded ones.
        /// </summary>
        public void Load(ILoadRegisterController p_register)
        {
            // The equipment manager may be absent, hence false; the hand's stack object is not
            // among the ones rebuilt below.
            Container.GetElement<IEquipmentPlayerManager>(false)?.Unequip();
            _stacks.Clear();
            // Each saved register rebuilds an item and passes its stack to Add(ItemStack), so
            // stackable items merge again.
            p_register.SubscribeRuntimeRegisterLoadCallback(x => ItemStack.CreateAndLoad(x, Container.Scene, Database, Add));
        }

        private static UlongID ToID(ItemReference p_item) => new UlongID(p_item.ItemScheme.ElementID.Value);

        /// <summary>
        /// Example: stacks of 4 and 3 with 2 locked give 5; an unknown ID gives 0 minus any locked
        /// amount.
        /// </summary>
        private int GetFreeAmount(UlongID p_itemID) =>
            (_stacks.TryGetValue(p_itemID, out Dictionary<Guid, ItemStack> stacks) ? stacks.Values.Sum(x => x.Amount) : 0)
            - _locked.GetValueOrDefault(p_itemID);

        /// <summary>
        /// Takes from the stacks in order and drops the emptied ones.
        /// </summary>
        private void Take(UlongID p_itemID, int p_amount)
        {
            // Nothing to take for an ID that has never been added.
            if (!_stacks.TryGetValue(p_itemID, out Dictionary<Guid, ItemStack> stacks))
            {
                return;
            }

            // Iterates a copy because emptied stacks are removed from the dictionary inside the
            // loop.
            foreach (KeyValuePair<Guid, ItemStack> pair in stacks.ToArray())
            {
                // Example: taking 5 from stacks of 3 and 4 empties and drops the first and leaves
                // 2 in the second; once the amount reaches 0, later stacks give 0.
                int taken = Math.Min(pair.Value.Amount, p_amount);
                pair.Value.Amount -= taken;
                p_amount -= taken;
                if (pair.Value.Amount == 0)
                {
                    stacks.Remove(pair.Key);
                }
            }
        }
    }
}
