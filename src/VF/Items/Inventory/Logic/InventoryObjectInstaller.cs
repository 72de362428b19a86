/*
 * Creates the object's inventory manager, seeded with the starting items set in the inspector.
 */
using System;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Items.Data;
using UnityEngine;

namespace ElleLia.VF.Items.Inventory.Logic
{
    public class InventoryObjectInstaller : ObjectContainerInstaller
    {
        [SerializeField]
        private ItemReference[] _startingItems = Array.Empty<ItemReference>();

        /// <summary>
        /// Starting items are added when the manager is built; loading a save clears them and puts
        /// the saved stacks in their place.
        /// </summary>
        public override void Install() => new InventoryObjectManager(Container, _startingItems);
    }
}
