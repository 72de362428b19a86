/*
 * Scheme asset that owns a ResourceData instance, exposes it as its data, and builds ResourceItem
 * instances from it with the given ID and GUID.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.VF.Items.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(
        menuName = "Schemes/Items/Resource Item Scheme")]
    public class ResourceSchemeSO : ItemSchemeSO
    {
        #region VARIABLES

        public override ItemData Data => _resourceData;

        protected override Item CreateItem(UlongID p_id, Guid p_guid) => new ResourceItem(p_id, p_guid, _resourceData);

        [SerializeField]
        private ResourceData _resourceData = new ResourceData();

        #endregion
    }
}
