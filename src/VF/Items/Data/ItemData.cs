/*
 * Inspector-set fields for one item scheme, exposed read-only; runtime items forward the name,
 * icon and category from here.
 */
using System;
using UnityEngine;

namespace ElleLia.VF.Items.Data
{
    /// <summary>
    /// Static item definition held by an item scheme.
    /// </summary>
    [Serializable]
    public abstract class ItemData
    {
        [SerializeField]
        private string _name;

        [SerializeField]
        private Sprite _icon;

        [SerializeField]
        private ItemCategorySO _category;

        [SerializeField]
        private bool _canBeStacked;

        public string Name => _name;
        public Sprite Icon => _icon;
        public ItemCategorySO Category => _category;
        /// <summary>
        /// Read by the inventory's Add: when true, every instance of the scheme joins one shared
        /// stack.
        /// </summary>
        public bool CanBeStacked => _canBeStacked;
    }
}
