/*
 * Scheme asset that owns a ToolData and builds ToolItem instances from it. As an equippable and
 * durable item scheme, it exposes the tool data, its equippable data and the stat modifiers, all
 * read from that one ToolData.
 */
using System;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Statistics.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using UnityEngine;

namespace ElleLia.VF.Construction.Data
{
    [CreateAssetMenu(
        menuName = "Schemes/Items/Tool Item Scheme")]
    public class ToolSchemeSO : ItemSchemeSO, IEquippableItemScheme, IDurableItemScheme
    {
        #region VARIABLES

        public override ItemData Data => _data;

        public StatModifiersReference[] StatModifiers => _data.StatModifiers;

        public ToolData ToolData => _data;

        public EquippableItemData EquippableData => _data.EquippableData;

        #endregion

        #region FIELDS

        [SerializeField]
        private ToolData _data = new ToolData();

        #endregion

        #region FUNCTIONS

        /// <summary>
        /// Every item created here receives the same ToolData instance.
        /// </summary>
        protected override Item CreateItem(UlongID p_id, Guid p_guid) => new ToolItem(p_id, p_guid, _data);

        #endregion
    }
}
