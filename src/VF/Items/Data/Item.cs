using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using UnityEngine;

namespace ElleLia.VF.Items.Data
{
    /// <summary>
    /// Runtime item. ID is its scheme's database ID, shared by all items of the scheme; GUID is
    /// this instance's.
    /// </summary>
    public abstract class Item
    {
        protected Item(UlongID p_id, Guid p_guid, ItemData p_data)
        {
            ID = p_id;
            GUID = p_guid;
            Data = p_data;
        }

        public UlongID ID { get; }
        public Guid GUID { get; }
        public ItemData Data { get; }

        public string Name => Data.Name;
        public Sprite Icon => Data.Icon;
        public ItemCategorySO ItemCategory => Data.Category;

        /// <summary>
        /// Items without durability are always whole.
        /// </summary>
        public virtual float GetDurabilityPercentage() => 100f;

        internal void Save(ISaveRegisterController p_register) => OnSave(p_register);
        internal void Load(ILoadRegisterController p_register) => OnLoad(p_register);

        protected abstract void OnSave(ISaveRegisterController p_register);
        protected abstract void OnLoad(ILoadRegisterController p_register);
    }
}
