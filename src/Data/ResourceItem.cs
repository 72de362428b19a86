/*
 * Runtime item for a resource, built from ResourceData. Its save and load overrides are empty, so
 * it adds nothing of its own to the save data.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Items.Data;

namespace ElleLia.VF.Construction.Data
{
    public class ResourceItem : Item
    {
        #region CONSTRUCTORS

        public ResourceItem(UlongID p_id, Guid p_guid, ResourceData p_data) : base(p_id, p_guid, p_data)
        {
        }

        #endregion

        #region OVERRIDES

        protected override void OnSave(ISaveRegisterController p_register)
        {
        }

        protected override void OnLoad(ILoadRegisterController p_register)
        {
        }

        #endregion
    }
}
