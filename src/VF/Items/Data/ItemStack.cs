using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;

namespace ElleLia.VF.Items.Data
{
    /// <summary>
    /// An amount of one item instance.
    /// </summary>
    public class ItemStack
    {
        // Above the keys items use in OnSave.
        private const uint SCHEME_KEY = 100u;
        private const uint GUID_KEY = 101u;
        private const uint AMOUNT_KEY = 102u;

        public ItemStack(ISceneContainer p_scene, Item p_item, int p_amount)
        {
            Item = p_item;
            Amount = p_amount;
        }

        public Item Item { get; }
        public int Amount { get; set; }

        public void Save(ISaveRegisterController p_register, ItemsDatabaseSO p_database)
        {
            p_register.SetValue(SCHEME_KEY, (uint)Item.ID.Value);
            p_register.SetValue(GUID_KEY, Item.GUID);
            p_register.SetValue(AMOUNT_KEY, Amount);
            Item.Save(p_register);
        }

        /// <summary>
        /// Recreates the saved item from its scheme in the database, with its GUID and state.
        /// </summary>
        public static void CreateAndLoad(ILoadRegisterController p_register, ISceneContainer p_scene,
            ItemsDatabaseSO p_database, Action<ItemStack> p_onLoaded)
        {
            ItemSchemeSO scheme = p_database.GetElementByID(p_register.GetValue<uint>(SCHEME_KEY), true);
            Item item = scheme.CreateItem(p_register.GetValue<Guid>(GUID_KEY));
            item.Load(p_register);
            p_onLoaded(new ItemStack(p_scene, item, p_register.GetValue<int>(AMOUNT_KEY)));
        }
    }
}
