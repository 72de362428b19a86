using System;
using UnityEngine;

namespace ElleLia.VF.Items.Data
{
    /// <summary>
    /// An amount of one item scheme, as set in an asset.
    /// </summary>
    [Serializable]
    public class ItemReference
    {
        [SerializeField]
        private ItemSchemeSO _itemScheme;

        [SerializeField]
        private int _amount;

        public ItemSchemeSO ItemScheme => _itemScheme;

        public int GetAmount() => _amount;
    }

    /// <summary>
    /// A list of item amounts shown in the inspector.
    /// </summary>
    [Serializable]
    public class InspectorItems
    {
        [SerializeField]
        private ItemReference[] _itemsArray = Array.Empty<ItemReference>();

        public ItemReference[] ItemsArray => _itemsArray;
    }
}
