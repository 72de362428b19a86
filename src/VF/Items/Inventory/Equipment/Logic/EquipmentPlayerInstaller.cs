/*
 * Builds the player's equipment manager from the slot assets set in the inspector.
 */
using System;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using UnityEngine;

namespace ElleLia.VF.Items.Inventory.Equipment.Logic
{
    public class EquipmentPlayerInstaller : ObjectContainerInstaller
    {
        /// <summary>
        /// The first slot is the hand.
        /// </summary>
        [SerializeField]
        private EquipmentSlotDefinitionSO[] _slots = Array.Empty<EquipmentSlotDefinitionSO>();

        /// <summary>
        /// The array must hold at least one entry, because the manager reads index 0 as the hand.
        /// </summary>
        public override void Install() => new EquipmentPlayerManager(Container, _slots);
    }
}
