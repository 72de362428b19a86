using System;
using ElleLia.Core.Architecture.Data;

namespace ElleLia.VF.Items.Data
{
    /// <summary>
    /// Item asset of the items database; creates the item instances.
    /// </summary>
    public abstract class ItemSchemeSO : DatabaseElementSO
    {
        public abstract ItemData Data { get; }

        public Item CreateEntityInstance(ISceneContainer p_scene) => CreateItem(Guid.NewGuid());

        internal Item CreateItem(Guid p_guid) => CreateItem(new UlongID(ElementID.Value), p_guid);

        protected abstract Item CreateItem(UlongID p_id, Guid p_guid);
    }
}
